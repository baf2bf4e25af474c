using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Properties;

#region Using Directives
#endregion

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// This class contains instructions that are conditionally sent to threat assessment modules.
    /// If the specified input in 'TestInput' is inactive, then the instructions specified in 'InstructionsTrue'
    /// are run.
    /// If not, the instructions specified in 'InstructionsFalse' are run.
    /// </summary>
    public sealed class IfNotInstruction : InstructionBase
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

        /// <summary>
        /// Gets the state number.
        /// </summary>
        /// <value>The state number.</value>
        public byte StateNumber
        {
            get;
            private set;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="IfNotInstruction"/> class.
        /// </summary>
        /// <param name="inputNumber">The input number.</param>
        /// <param name="stateNumber">The state number.</param>
        public IfNotInstruction(byte inputNumber, byte stateNumber)
        {
            // The device ID is fixed at 0x0E, so callers cannot choose one, unlike in
            // IfInstruction.
            DeviceId = 0x0E;

            InputNumber = inputNumber;
            // Neither operand is range-checked. Both are sent as given.
            StateNumber = stateNumber;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns this instruction as a byte array.
        /// </summary>
        /// <returns>A byte array of bytes representing this instruction.</returns>
        public override Collection<byte> Bytes()
        {
            // The message has the same 5-byte layout as If. Only the command ID differs.
            return new Collection<byte> { Length, DeviceId, CommandId, InputNumber, StateNumber };
        }

        /// <summary>
        /// Creates a deep copy of this instruction.
        /// </summary>
        /// <returns>A deep copy of this instruction.</returns>
        public override object Clone()
        {
            // Only the operands are passed, because the constructor sets the device ID again.
            return new IfNotInstruction(InputNumber, StateNumber);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public override byte CommandId
        {
            // The command ID identifies the negated conditional message type on the device.
            get { return 0x85; }
        }

        /// <summary>
        /// Gets the device ids that are eligible to use this instruction.
        /// </summary>
        /// <value>The eligible device ids.</value>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                return new Collection<byte> { 0x0B, 0x0E };
            }
        }

        /// <summary>
        /// Gets the number of bytes this instruction is supposed to have.
        /// </summary>
        /// <value>The length.</value>
        public override byte Length
        {
            // The message is a 3-byte header plus the input byte and the state byte.
            get { return 5; }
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
            // For example, input 2 and state 0 print as "[IfNot] Input:0x02 State:0x00".
            return string.Format(CultureInfo.InvariantCulture, "[IfNot] Input:0x{0} State:0x{1}", InputNumber.ToString("X2", CultureInfo.InvariantCulture), StateNumber.ToString("X2", CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
