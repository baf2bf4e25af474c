using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Alrano.IO.Interfaces;
using Alrano.IO.Properties;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

#region Using Directives
#endregion

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// This class contains information to indicate when lampheads should turn on during the cruise state.
    /// </summary>
    public sealed class CruiseOnInstruction : InstructionBase, ICruiseInstruction
    {
        #region Properties
        /// <summary>
        /// Gets the bitmap which is normally 2 sets of 32 bits (8 bytes).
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
        /// Creates a new instance of the <see cref="CruiseOnInstruction" /> class.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <param name="bitmap">The bitmap.</param>
        public CruiseOnInstruction(byte deviceId, Collection<byte> bitmap)
        {
            // The checks run in order: device ID, then null, then length. Each one throws before
            // anything is assigned.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }
            if (bitmap == null)
            {
                throw new ArgumentNullException(Strings.BitmapParameter);
            }
            // Exactly 8 bytes are required, which is 64 lamp bits. The header plus the bitmap
            // gives the 11 bytes in Length.
            if (bitmap.Count != 8)
            {
                throw new ArgumentException(Strings.InvalidBitmapLengthMessage);
            }
            DeviceId = deviceId;

            // The caller's collection is stored by reference, so changes the caller makes later
            // still affect the message.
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
            // The layout is length, device ID, command ID, followed by the 8 bitmap bytes in their
            // stored order.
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
            // The bitmap is cloned so that the copy and the original can be edited independently.
            return new CruiseOnInstruction(DeviceId, Bitmap.Clone() as Collection<byte>);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public override byte CommandId
        {
            // The command ID identifies the cruise-on message type on the device.
            get { return 0x05; }
        }

        /// <summary>
        /// Gets the device ids that are eligible to use this instruction.
        /// </summary>
        /// <value>The eligible device ids.</value>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                // Unlike CruiseOff and HighPower, this list does not include the lightbar range.
                // Only these five IDs pass.
                return new Collection<byte> { 0x0B, 0x0E, 0x10, 0x12, 0x18, 0x19 };
            }
        }

        /// <summary>
        /// Gets the number of bytes this instruction is supposed to have.
        /// </summary>
        /// <value>The length.</value>
        public override byte Length
        {
            // The message is a 3-byte header plus 8 bitmap bytes, 11 bytes in total.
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
            // The collection is copied into an array for the hex formatter, which takes a byte
            // array.
            var bitmapAsBytes = new byte[Bitmap.Count];
            Bitmap.CopyTo(bitmapAsBytes, 0);
            return string.Format(CultureInfo.InvariantCulture, "[CruiseOn] Bitmap: {0}", GlobalMethods.ByteArrayToHexString(bitmapAsBytes, true));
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
            // Bits are numbered from the low bit of byte 0 upward. For example, index 8 is bit 0
            // of byte 1.
            var bitmap = new BitArray(Bitmap.ToArray());
            // With 8 bytes, valid indexes run from 0 to 63. Anything higher throws.
            return bitmap.Get(bitmapIndex);
        }

        /// <summary>
        /// Checks to see if only one bit is on.
        /// </summary>
        /// <returns>True if only one bit is on; False if otherwise.</returns>
        public bool IsOnlyOneBitHigh()
        {
            var bitmap = new BitArray(Bitmap.ToArray());
            // Set bits are counted across the whole bitmap. The method returns true only when
            // exactly one is set.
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
            // The bit is changed on a temporary BitArray. The stored collection is replaced
            // afterwards rather than edited in place.
            var bitmap = new BitArray(Bitmap.ToArray());
            bitmap.Set(bitmapIndex, value);
            // A new collection is assigned, so any earlier reference a caller holds does not see
            // the change.
            Bitmap = new Collection<byte>(bitmap.ToByteArray());
        }

        /// <summary>
        /// Sets the entire bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public void SetBitmap(Collection<byte> bitmap)
        {
            // This assignment skips the null and 8-byte checks that the constructor makes.
            Bitmap = bitmap;
        }
        #endregion
    }
}
