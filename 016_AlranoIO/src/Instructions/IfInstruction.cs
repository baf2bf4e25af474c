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
    /// If the specified input in 'TestInput' is active, then the instructions specified in 'InstructionsTrue'
    /// are run.
    /// If not, the instructions specified in 'InstructionsFalse' are run.
    /// </summary>
    public sealed class IfInstruction : InstructionBase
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
        /// Creates a new instance of the <see cref="IfInstruction"/> class.
        /// </summary>
        /// <param name="inputNumber">The input number.</param>
        /// <param name="stateNumber">The state number.</param>
        /// <param name="deviceId">The device ID.</param>
        public IfInstruction(byte inputNumber, byte stateNumber, byte deviceId)
        {
            // Unlike most other instructions here, this constructor does not check the device ID
            // against EligibleDeviceIds. Any ID given is stored.
            DeviceId = deviceId;

            // Note the parameter order: input number, state number, then device ID. Clone has to
            // keep this order.
            InputNumber = inputNumber;
            StateNumber = stateNumber;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the parameters.
        /// </summary>
        /// <param name="inputNumber">The input number.</param>
        /// <param name="stateNumber">The state number.</param>
        public void SetParameters(byte inputNumber, byte stateNumber)
        {
            // The device ID is left as it is. Only the condition operands change.
            InputNumber = inputNumber;
            StateNumber = stateNumber;
        }
        
        /// <summary>
        /// Returns this instruction as a byte array.
        /// </summary>
        /// <returns>A byte array of bytes representing this instruction.</returns>
        public override Collection<byte> Bytes()
        {
            // The message is length, device ID, command ID, input number, state number. That is 5
            // bytes, matching Length.
            return new Collection<byte> { Length, DeviceId, CommandId, InputNumber, StateNumber };
        }

        /// <summary>
        /// Creates a deep copy of this instruction.
        /// </summary>
        /// <returns>A deep copy of this instruction.</returns>
        public override object Clone()
        {
            // The arguments are passed in constructor order, with the device ID last.
            return new IfInstruction(InputNumber, StateNumber, DeviceId);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public override byte CommandId
        {
            // This command ID pairs with 0x85 for IfNot. The two messages differ only in this
            // byte.
            get { return 0x84; }
        }

        /// <summary>
        /// Gets the device ids that are eligible to use this instruction.
        /// </summary>
        /// <value>The eligible device ids.</value>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                // This list is reported through the interface, but the constructor does not
                // consult it.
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
            // For example, input 2 and state 1 print as "[If] Input:0x02 State:0x01".
            return string.Format(CultureInfo.InvariantCulture, "[If] Input:0x{0} State:0x{1}", InputNumber.ToString("X2", CultureInfo.InvariantCulture), StateNumber.ToString("X2", CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
