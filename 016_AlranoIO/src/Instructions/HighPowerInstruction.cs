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
    /// This class specifies which lampheads/flyswatters should be at highpower during the cruise state.
    /// </summary>
    public sealed class HighPowerInstruction : InstructionBase, IPowerInstruction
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
        /// Creates a new instance of the <see cref="HighPowerInstruction" /> class.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <param name="bitmap">The bitmap.</param>
        public HighPowerInstruction(byte deviceId, Collection<byte> bitmap)
        {
            // The checks run in order: device ID, then null, then length. The first one that fails
            // throws.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }
            if (bitmap == null)
            {
                throw new ArgumentNullException(Strings.BitmapParameter);
            }
            // Exactly 8 bytes are required, giving 64 lamp bits. The header plus the bitmap makes
            // the 11 bytes in Length.
            if (bitmap.Count != 8)
            {
                throw new ArgumentException(Strings.InvalidBitmapLengthMessage);
            }
            DeviceId = deviceId;

            // The caller's collection is stored by reference, not copied.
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
            // The bitmap is cloned so that the copy does not share storage with this instance.
            return new HighPowerInstruction(DeviceId, Bitmap.Clone() as Collection<byte>);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public override byte CommandId
        {
            // The command ID identifies the high-power bitmap message type on the device.
            get { return 0x03; }
        }

        /// <summary>
        /// Gets the device ids that are eligible to use this instruction.
        /// </summary>
        /// <value>The eligible device ids.</value>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                // The eligible IDs are the lightbar ID range plus 0x0E, 0x18 and 0x19, the same
                // list as CruiseOff.
                return new Collection<byte>(Lightbar.LightbarDeviceIdRange) { 0x0B, 0x0E, 0x18, 0x19 };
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
            // The collection is copied into an array because the formatter takes a byte array.
            var bitmapAsBytes = new byte[Bitmap.Count];
            Bitmap.CopyTo(bitmapAsBytes, 0);
            return string.Format(CultureInfo.InvariantCulture, "[HighPower] Bitmap: {0}", GlobalMethods.ByteArrayToHexString(bitmapAsBytes, true));
        }
        #endregion

        #region IPowerInstruction Implementations
        /// <summary>
        /// Gets the bit as a Boolean value.
        /// </summary>
        /// <param name="bitmapIndex">The index of the bit to retrieve.</param>
        /// <returns>The bit as a Boolean value.</returns>
        public bool IsBitHigh(byte bitmapIndex)
        {
            // Index 0 is the least significant bit of byte 0, and index 15 is the most significant
            // bit of byte 1.
            var bitmap = new BitArray(Bitmap.ToArray());
            // Indexes above 63 throw for an 8-byte bitmap.
            return bitmap.Get(bitmapIndex);
        }

        /// <summary>
        /// Checks to see if only one bit is on.
        /// </summary>
        /// <returns>True if only one bit is on; False if otherwise.</returns>
        public bool IsOnlyOneBitHigh()
        {
            var bitmap = new BitArray(Bitmap.ToArray());
            // An all-zero bitmap gives a count of 0, so the method returns false.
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
            // The bit is changed on a temporary BitArray, and the stored collection is then
            // replaced.
            var bitmap = new BitArray(Bitmap.ToArray());
            bitmap.Set(bitmapIndex, value);
            // Bitmap now refers to a new collection. References obtained earlier keep the old
            // bits.
            Bitmap = new Collection<byte>(bitmap.ToByteArray());
        }

        /// <summary>
        /// Sets the entire bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public void SetBitmap(Collection<byte> bitmap)
        {
            // This assignment does not repeat the null and 8-byte checks that the constructor
            // makes.
            Bitmap = bitmap;
        }
        #endregion
    }
}
