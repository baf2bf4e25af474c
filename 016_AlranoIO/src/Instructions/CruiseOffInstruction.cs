using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.IO.Properties;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

#region Using Directives
#endregion

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// This class contains information to indicate when lampheads should turn off during the active state.
    /// This active state can be either Cruise or Flash mode.
    /// </summary>
    public sealed class CruiseOffInstruction  : InstructionBase, ICruiseInstruction
    {
        #region Properties
        /// <summary>
        /// Gets the bitmap.
        /// </summary>
        /// <value>The bitmap.</value>
        public Collection<byte> Bitmap
        {
            get;
            private set;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="CruiseOffInstruction" /> class.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <param name="bitmap">The bitmap.</param>
        public CruiseOffInstruction(byte deviceId, Collection<byte> bitmap)
        {
            // The checks run in order: device ID, then null, then length. An invalid device ID is
            // reported even when the bitmap is also null.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }
            if (bitmap == null)
            {
                throw new ArgumentNullException(Strings.BitmapParameter);
            }
            // Exactly 8 bitmap bytes are required. This gives 64 bits, and together with the
            // 3-byte header it makes the 0x0B (11) bytes in Length.
            if (bitmap.Count != 8)
            {
                throw new ArgumentException(Strings.InvalidBitmapLengthMessage);
            }
            DeviceId = deviceId;

            // The caller's collection is kept by reference rather than copied, so later changes to
            // it show up in Bytes.
            Bitmap = bitmap;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns this instruction as a byte array.
        /// </summary>
        /// <returns>A byte array of bytes representing this instruction.</returns>
        public override Collection<byte> Bytes()
        {
            // The header comes first, and the 8 bitmap bytes are appended after it in their stored
            // order.
            var list = new Collection<byte> { Length, DeviceId, CommandId };
            list.AddRange(Bitmap);
            return list;
        }

        /// <summary>
        /// Creates a deep copy of this instruction.
        /// </summary>
        /// <returns>A deep copy of this instruction.</returns>
        public override object Clone()
        {
            // The bitmap is cloned so that the copy does not share its collection with this
            // instance.
            return new CruiseOffInstruction(DeviceId, Bitmap.Clone() as Collection<byte>);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public override byte CommandId
        {
            // The command ID identifies the cruise-off message type on the device.
            get { return 0x04; }
        }

        /// <summary>
        /// Gets the device ids that are eligible to use this instruction.
        /// </summary>
        /// <value>The eligible device ids.</value>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                // The eligible IDs are the lightbar ID range plus 0x0E, 0x18 and 0x19. They are
                // rebuilt on every call.
                return new Collection<byte>(Lightbar.LightbarDeviceIdRange) { 0x0B, 0x0E, 0x18, 0x19 };
            }
        }

        /// <summary>
        /// Gets the number of bytes this instruction is supposed to have.
        /// </summary>
        /// <value>The length.</value>
        public override byte Length
        {
            // The message is a 3-byte header plus the 8 bitmap bytes, 11 bytes in total.
            get { return 0x0B; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The collection is copied into an array because the hex formatter takes a byte array.
            var bitmapAsBytes = new byte[Bitmap.Count];
            Bitmap.CopyTo(bitmapAsBytes, 0);
            return string.Format(CultureInfo.InvariantCulture, "[CruiseOff] Bitmap: {0}", GlobalMethods.ByteArrayToHexString(bitmapAsBytes, true));
        }
        #endregion

        #region ICruiseInstruction Implementations
        /// <summary>
        /// Gets the bit as a Boolean value.
        /// </summary>
        /// <param name="bitmapIndex">The index of the bit to retrieve.</param>
        /// <returns>The bit as a Boolean value.</returns>
        public bool IsBitHigh(byte bitmapIndex)
        {
            // BitArray numbers bits from the least significant bit of the first byte. So index 0
            // is bit 0 of byte 0, and index 9 is bit 1 of byte 1.
            var bitmap = new BitArray(Bitmap.ToArray());
            // Indexes from 0 to 63 are valid for an 8-byte bitmap. Higher indexes throw
            // ArgumentOutOfRangeException.
            return bitmap.Get(bitmapIndex);
        }

        /// <summary>
        /// Checks to see if only one bit is on.
        /// </summary>
        /// <returns>True if only one bit is on; False if otherwise.</returns>
        public bool IsOnlyOneBitHigh()
        {
            var bitmap = new BitArray(Bitmap.ToArray());
            // Every bit across all bytes is counted. An all-zero bitmap gives 0 and returns false.
            var count = bitmap.Cast<bool>().Count(b => b);
            return count == 1;
        }

        /// <summary>
        /// Sets an individual bit in the bitmap.
        /// </summary>
        /// <param name="bitmapIndex">The index of the bit to be set.</param>
        /// <param name="value">True to turn the bit on; False to turn the bit off.</param>
        public void SetBit(byte bitmapIndex, bool value)
        {
            // The bit is changed on a temporary BitArray, and the result is then stored as a new
            // collection.
            var bitmap = new BitArray(Bitmap.ToArray());
            bitmap.Set(bitmapIndex, value);
            // The Bitmap reference is replaced, so any collection a caller still holds from
            // earlier is left unchanged.
            Bitmap = new Collection<byte>(bitmap.ToByteArray());
        }

        /// <summary>
        /// Sets the entire bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public void SetBitmap(Collection<byte> bitmap)
        {
            // The new bitmap is stored without the null and 8-byte checks that the constructor
            // makes. Its count flows straight into Bytes.
            Bitmap = bitmap;
        }
        #endregion
    }
}
