using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Output;
using Alrano.IO.Properties;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// Builds the off command (command id 0): a 3-byte header followed by the 8-byte bitmap, 11
    /// bytes in all.
    /// </summary>
    public sealed class OffInstruction : InstructionBase
    {
        /// <summary>
        /// Gets the bitmap.
        /// </summary>
        /// <value>The bitmap.</value>
        public Collection<byte> Bitmap { get; private set; }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OffInstruction" /> class.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// Must be between id 48-62.
        /// </param>
        /// <param name="bitmap">
        /// The off bitmap.
        /// Must be 8 bytes long.
        /// </param>
        public OffInstruction(byte deviceId, Collection<byte> bitmap)
        {
            // Validate parameters.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                // Accepted ids are the lightbar range plus 14, 24 and 25.
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }

            if (bitmap == null)
            {
                throw new ArgumentNullException(Strings.BitmapParameter);
            }

            // Exactly 8 bitmap bytes are required, to match the Length of 11.
            if (bitmap.Count != 8)
            {
                throw new ArgumentException(Strings.InvalidBitmapLengthMessage);
            }

            this.DeviceId = deviceId;

            this.Bitmap = bitmap;
        }

        #endregion

        /// <summary>
        /// Sets the bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public void SetBitmap(Collection<byte> bitmap)
        {
            // Skips the constructor's null and length checks; the bitmap is used as given.
            Bitmap = bitmap;
        }

        #region InstructionBase Overrides

        /// <summary>
        /// Bytes this instance.
        /// </summary>
        /// <returns>The instruction bytes.</returns>
        public override Collection<byte> Bytes()
        {
            // New collection with the id and fields
            var bytes = new Collection<byte>
            {
                this.Length,
                this.DeviceId,
                this.CommandId,
            };
            // The bitmap bytes follow the header in order, byte 0 first.
            bytes.AddRange(this.Bitmap); // Add the bitmap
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
            return new OffInstruction(this.DeviceId, this.Bitmap.Clone() as Collection<byte>);
        }

        /// <summary>
        /// Gets the command id.
        /// </summary>
        public override byte CommandId
        {
            get
            {
                // Command id 0 is shared with the terminators; the device id and length tell them
                // apart on the wire.
                return 0;
            }
        }

        /// <summary>
        /// Gets the eligible device ids.
        /// </summary>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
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
        /// <returns>The off instruction string.</returns>
        public override string ToString()
        {
            var bytes = new Byte[Bitmap.Count];
            Bitmap.CopyTo(bytes, 0);

            return string.Format(CultureInfo.InvariantCulture, "[Off] Bitmap: {0}", GlobalMethods.ByteArrayToHexString(bytes, true));
        }

        #endregion
    }
}
