/*
 * Builds a fixed three-byte instruction that always serializes to 3, 0, 0: the length, the device
 * id and the command id. It has no parameters, so serializing it and cloning it need no input.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Alrano.IO.Instructions
{
    [SuppressMessage(
        "Microsoft.Maintainability", 
        "CA1506:AvoidExcessiveClassCoupling", 
        Justification = "Design cannot be redefined.")]
    public sealed class TerminatorInstruction : InstructionBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TerminatorInstruction" /> class.
        /// </summary>
        public TerminatorInstruction()
        {
            this.DeviceId = 0x00;
        }

        #endregion

        #region InstructionBase Overrides

        /// <summary>
        /// Bytes this instance.
        /// </summary>
        /// <returns>The instruction bytes.</returns>
        public override Collection<byte> Bytes()
        {
            // Length goes first, in the same order of length, device id and command id as the
            // other instructions. The Length of 3 counts exactly these three bytes.
            return new Collection<byte>
            {
                this.Length,
                this.DeviceId,
                this.CommandId,
            };
        }

        public override object Clone()
        {
            // Only the fixed device id is set, so a fresh instance serves as an exact copy.
            return new TerminatorInstruction();
        }

        public override byte CommandId
        {
            get
            {
                return 0;
            }
        }

        public override byte Length
        {
            get
            {
                return 3;
            }
        }

        #endregion
    }
}
