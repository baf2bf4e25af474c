using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Properties;
using Alrano.WPF;

#region Using Directives
#endregion

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// This class contains information to activate the specified input.
    /// </summary>
    public sealed class ActivateInstruction : InstructionBase
    {
        #region Properties
        /// <summary>
        /// Gets the input number that should appear in the Activate instruction.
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
        /// Creates a new instance of the <see cref="ActivateInstruction"/> class.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <param name="inputNumber">The input number.</param>
        public ActivateInstruction(byte deviceId, byte inputNumber)
        {
            // The device ID is checked before anything is stored, so a rejected ID throws and no
            // partly built instance escapes. Only 0x0E and 0x0B pass here.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }
            DeviceId = deviceId;

            // The input number is not range-checked. Any byte value goes into the message
            // unchanged.
            InputNumber = inputNumber;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the parameters.
        /// </summary>
        /// <param name="inputNumber">The input number.</param>
        public void SetParameters(byte inputNumber)
        {
            // Only the input number changes. The device ID is fixed once the constructor has run.
            InputNumber = inputNumber;
        }

        /// <summary>
        /// Returns this instruction as a byte array.
        /// </summary>
        /// <returns>A byte array of bytes representing this instruction.</returns>
        public override Collection<byte> Bytes()
        {
            // The wire layout is length, device ID, command ID, then the input number. That is 4
            // bytes, which matches Length.
            return new Collection<byte> { Length, DeviceId, CommandId, InputNumber };
        }

        /// <summary>
        /// Creates a deep copy of this instruction.
        /// </summary>
        /// <returns>A deep copy of this instruction.</returns>
        public override object Clone()
        {
            // The copy goes back through the constructor, so it is checked against the eligible
            // device IDs again. Because the ID was already accepted once, this cannot throw.
            return new ActivateInstruction(DeviceId, InputNumber);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public override byte CommandId
        {
            // The command ID identifies this message type on the device. It must stay distinct
            // from the other instructions, for example 0x87 for Deactivate.
            get { return 0x83; }
        }

        /// <summary>
        /// Gets the device ids that are eligible to use this instruction.
        /// </summary>
        /// <value>The eligible device ids.</value>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                // A new collection is built on every call. Callers can change what they get back
                // without affecting later eligibility checks.
                return new Collection<byte> { 0x0B, 0x0E };
            }
        }

        /// <summary>
        /// Gets the number of bytes this instruction is supposed to have.
        /// </summary>
        /// <value>The length.</value>
        public override byte Length
        {
            // This is the total byte count of the message, including the length byte itself. It
            // must match the number of items Bytes returns.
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
            // The invariant culture keeps the text identical on every machine. For example, input
            // 10 prints as "[Activate] Input:0x0A".
            return string.Format(CultureInfo.InvariantCulture, "[Activate] Input:0x{0}", InputNumber.ToString("X2", CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
