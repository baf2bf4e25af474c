using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Properties;

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// Builds a 5-byte command that sets an input to a state: length, device id, command id 130,
    /// input number, state number.
    /// </summary>
    public sealed class SetInstruction : InstructionBase
    {
        /// <summary>
        /// Gets the input number.
        /// </summary>
        public byte InputNumber { get; private set; }

        /// <summary>
        /// Gets the state number.
        /// </summary>
        public byte StateNumber { get; private set; }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SetInstruction" /> class.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// Must be 14.
        /// </param>
        /// <param name="inputNumber">
        /// The input number.
        /// </param>
        /// <param name="stateNumber">
        /// The state number.
        /// </param>
        public SetInstruction(byte deviceId, byte inputNumber, byte stateNumber)
        {
            // Validate parameters.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                // Only device id 14 is accepted here.
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }

            this.DeviceId = deviceId;

            this.InputNumber = inputNumber;

            this.StateNumber = stateNumber;
        }

        #endregion

        /// <summary>
        /// Sets the parameters.
        /// </summary>
        /// <param name="inputNumber">The input number.</param>
        /// <param name="stateNumber">The state number.</param>
        public void SetParameters(byte inputNumber, byte stateNumber)
        {
            // Neither value is validated; both are sent as given.
            InputNumber = inputNumber;

            StateNumber = stateNumber;
        }

        #region InstructionBase Overrides

        /// <summary>
        /// Bytes this instance.
        /// </summary>
        /// <returns>The instruction bytes.</returns>
        public override Collection<byte> Bytes()
        {
            return new Collection<byte>
            {
                this.Length,
                this.DeviceId,
                this.CommandId,
                this.InputNumber,
                this.StateNumber,
            };
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public override object Clone()
        {
            return new SetInstruction(this.DeviceId, this.InputNumber, this.StateNumber);
        }

        /// <summary>
        /// Gets the command id.
        /// </summary>
        public override byte CommandId
        {
            get
            {
                // 130 is above 127, unlike the lightbar command ids used in this code.
                return 130;
            }
        }

        /// <summary>
        /// Gets the eligible device ids.
        /// </summary>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                // The only eligible device is 14.
                return new Collection<byte>
                {
                    0x0B, 14,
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
                // 3 header bytes + input + state = 5.
                return 5;
            }
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>The set instruction string.</returns>
        public override string ToString()
        {
            return string.Format(
                    CultureInfo.InvariantCulture,
                    "[Set] Input:0x{0} State:0x{1}",
                    this.InputNumber.ToString("X2", CultureInfo.InvariantCulture),
                    this.StateNumber.ToString("X2", CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
