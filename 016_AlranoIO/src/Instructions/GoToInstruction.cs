using System;
using System.Collections.ObjectModel;
using System.Globalization;

#region Using Directives
#endregion

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// This class creates a page that jumps to another location.
    /// </summary>
    public sealed class GoToInstruction : InstructionBase
    {
        #region Properties
        /// <summary>
        /// Gets the address offset to specify where to jump to.
        /// </summary>
        /// <value>The address offset.</value>
        public byte AddressOffset
        { 
            get; 
            private set;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="GoToInstruction"/> class.
        /// </summary>
        /// <param name="addressOffset">The address offset (i.e. the page to jump to)</param>
        public GoToInstruction(byte addressOffset)
        {
            // The device ID is fixed at 0x0E, an eligible ID, so no check is needed here.
            DeviceId = 0x0E;
            // The offset is not range-checked. The whole byte range can be sent.
            AddressOffset = addressOffset;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns this instruction as a byte array.
        /// </summary>
        /// <returns>A byte array of bytes representing this instruction.</returns>
        public override Collection<byte> Bytes()
        {
            // The message is length, device ID, command ID, address offset. That is 4 bytes.
            return new Collection<byte>{Length, DeviceId, CommandId, AddressOffset};
        }

        /// <summary>
        /// Creates a deep copy of this instruction.
        /// </summary>
        /// <returns>A deep copy of this instruction.</returns>
        public override object Clone()
        {
            // Only the offset is passed, because the constructor sets the device ID again.
            return new GoToInstruction(AddressOffset);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public override byte CommandId
        {
            // The command ID identifies the jump message type on the device.
            get { return 0x86; }
        }

        /// <summary>
        /// Gets the device ids that are eligible to use this instruction.
        /// </summary>
        /// <value>The eligible device ids.</value>
        public override Collection<byte> EligibleDeviceIds
        {
            get { return new Collection<byte> { 0x0B, 0x0E }; }
        }

        /// <summary>
        /// Gets the number of bytes this instruction is supposed to have.
        /// </summary>
        /// <value>The length.</value>
        public override byte Length
        {
            // The message is a 3-byte header plus 1 offset byte.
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
            // For example, offset 16 prints as "[GoTo] AddressOffset:0x10".
            return string.Format(CultureInfo.InvariantCulture, "[GoTo] AddressOffset:0x{0}", AddressOffset.ToString("X2", CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
