using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Properties;

#region Using Directives
#endregion

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// This class contains information to deactivate the specified input.
    /// </summary>
    public sealed class DeactivateInstruction : InstructionBase
    {
        #region Properties
        /// <summary>
        /// Gets the input number.
        /// </summary>
        /// <value>The input number.</value>
        public byte InputNumber
        {
            get;
            private set;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="DeactivateInstruction"/> class.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <param name="inputNumber">The input number.</param>
        public DeactivateInstruction(byte deviceId, byte inputNumber)
        {
            // The device ID is checked before any field is assigned. Only 0x0E and 0x0B are accepted.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }
            DeviceId = deviceId;

            // The input number is not range-checked and is sent unchanged.
            InputNumber = inputNumber;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns this instruction as a byte array.
        /// </summary>
        /// <returns>A byte array of bytes representing this instruction.</returns>
        public override Collection<byte> Bytes()
        {
            // The message is length, device ID, command ID, input number. That is 4 bytes,
            // matching Length.
            return new Collection<byte> { Length, DeviceId, CommandId, InputNumber };
        }

        /// <summary>
        /// Creates a deep copy of this instruction.
        /// </summary>
        /// <returns>A deep copy of this instruction.</returns>
        public override object Clone()
        {
            // The copy is built through the constructor, which re-runs the device ID check.
            return new DeactivateInstruction(DeviceId, InputNumber);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public override byte CommandId
        {
            // This command ID pairs with 0x83 for Activate. The two messages differ only in this
            // byte.
            get { return 0x87; }
        }

        /// <summary>
        /// Gets the device ids that are eligible to use this instruction.
        /// </summary>
        /// <value>The eligible device ids.</value>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                // A fresh collection is returned on every call.
                return new Collection<byte> { 0x0B, 0x0E };
            }
        }

        /// <summary>
        /// Gets the number of bytes this instruction is supposed to have.
        /// </summary>
        /// <value>The length.</value>
        public override byte Length
        {
            // The message is a 3-byte header plus 1 input byte.
            get { return 4; }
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
            // For example, input 3 prints as "[Deactivate] Input:0x03".
            return string.Format(CultureInfo.InvariantCulture, "[Deactivate] Input:0x{0}", InputNumber.ToString("X2", CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
