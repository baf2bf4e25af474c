using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Alrano.IO.Enums;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.IO.Properties;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// Builds the low-power command, which is 11 bytes long: a 3-byte header followed by the 8-byte
    /// output bitmap.
    /// </summary>
    public sealed class LowPowerInstruction : InstructionBase, IPowerInstruction
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LowPowerInstruction" /> class.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// Must be between id 48-62.
        /// </param>
        /// <param name="bitmap">
        /// The low power bitmap.
        /// Must be 8 bytes long.
        /// </param>
        public LowPowerInstruction(byte deviceId, Collection<byte> bitmap)
        {
            // Validate parameters.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                // The accepted ids are the lightbar range plus 14, 24 and 25, so the id range in
                // the parameter doc is not the whole rule.
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }

            if (bitmap == null)
            {
                throw new ArgumentNullException(Strings.BitmapParameter);
            }

            // The bitmap must be exactly 8 bytes, because the declared Length of 11 counts 3
            // header bytes plus 8 bitmap bytes.
            if (bitmap.Count != 8)
            {
                throw new ArgumentException(Strings.InvalidBitmapLengthMessage);
            }

            this.DeviceId = deviceId;

            // The caller's collection is stored as it is, so later changes the caller makes to it
            // show up in Bytes().
            this.Bitmap = bitmap;
        }

        #endregion

        #region InstructionBase Overrides

        /// <summary>
        /// Bytes this instance.
        /// </summary>
        /// <returns>The instruction bytes.</returns>
        public override Collection<byte> Bytes()
        {
            // Wire order is length, device id, command id, then the bitmap bytes.
            var bytes = new Collection<byte>
            {
                this.Length,
                this.DeviceId,
                this.CommandId,
            };
            bytes.AddRange(this.Bitmap);
            return bytes;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public override object Clone()
        {
            return new LowPowerInstruction(this.DeviceId, this.Bitmap.Clone() as Collection<byte>);
        }

        /// <summary>
        /// Gets the command id.
        /// </summary>
        public override byte CommandId
        {
            get
            {
                // Command id 2 marks low power; Off uses 0 and On uses 1 with the same layout.
                return 2;
            }
        }

        /// <summary>
        /// Gets the eligible device ids.
        /// </summary>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                // A new collection is built on every get, so each constructor call rebuilds this
                // list.
                return new Collection<byte>(Lightbar.LightbarDeviceIdRange)
                {
                    0x0B, 14, 
                    24, 
                    25,
                };
            }
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        public override byte Length
        {
            get
            {
                // 3 header bytes + 8 bitmap bytes = 11.
                return 11;
            }
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>The low power instruction string.</returns>
        public override string ToString()
        {
                var bytes = new Byte[Bitmap.Count];
                Bitmap.CopyTo(bytes, 0);

            return string.Format(CultureInfo.InvariantCulture, "[LowPower] Bitmap: {0}", GlobalMethods.ByteArrayToHexString(bytes, true));
        }

        #endregion

        /// <summary>
        /// Gets the bitmap.
        /// </summary>
        public Collection<byte> Bitmap { get; private set; }

        /// <summary>
        /// Determines if the specified bit high.
        /// </summary>
        /// <param name="bitmapIndex">Index of the bitmap.</param>
        /// <returns>True if the bitmap bit is high, false otherwise.</returns>
        public bool IsBitHigh(byte bitmapIndex)
        {
            // BitArray numbers bits from bit 0 of byte 0 upward, so index 9 is bit 1 of the second
            // byte. Valid indexes are 0 to 63; a higher index makes BitArray throw.
            var bitmap = new BitArray(Bitmap.ToArray());

            return bitmap.Get(bitmapIndex);
        }

        /// <summary>
        /// Determines if only one bit high.
        /// </summary>
        /// <returns>
        /// True if only one bit is high, false otherwise.
        /// </returns>
        public bool IsOnlyOneBitHigh()
        {
            var bitmap = new BitArray(Bitmap.ToArray());

            // Counts the set bits across all 64 positions. For example, bytes 0x01 and 0x80 with
            // the rest zero give 2, so the result is false.
            int numberOfBitsHigh = bitmap.Cast<bool>().Count(b => b);

            return numberOfBitsHigh == 1;
        }

        /// <summary>
        /// Sets the bit.
        /// </summary>
        /// <param name="bitmapIndex">Index of the bitmap.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetBit(byte bitmapIndex, bool value)
        {
            var bitmap = new BitArray(Bitmap.ToArray());

            bitmap.Set(bitmapIndex, value);

            // Replaces Bitmap with a new collection instead of changing it in place, so a
            // collection the caller handed in is left untouched.
            Bitmap = new Collection<byte>(bitmap.ToByteArray());
        }

        /// <summary>
        /// Sets the bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public void SetBitmap(Collection<byte> bitmap)
        {
            // No length or null check is made here, unlike the constructor; the value is sent
            // exactly as given.
            Bitmap = bitmap;
        }
    }
}
