/*
 * Builds a parameterless instruction that serializes to three zero bytes, since its length, device
 * id and command id are all 0. It differs from TerminatorInstruction only in reporting a Length of
 * 0 instead of 3.
 */
using System.Collections.ObjectModel;

namespace Alrano.IO.Instructions
{
    public sealed class TerminatorOldInstruction : InstructionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TerminatorOldInstruction" /> class.
        /// </summary>
        public TerminatorOldInstruction()
        {
            this.DeviceId = 0x00;
        }

        #region InstructionBase Overrides

        /// <summary>
        /// Bytes this instance.
        /// </summary>
        /// <returns>The instruction bytes.</returns>
        public override Collection<byte> Bytes()
        {
            // Uses the same field order as every other instruction shown, so the result is 0, 0,
            // 0.
            return new Collection<byte>
            {
                this.Length,
                this.DeviceId,
                this.CommandId,
            };
        }

        public override object Clone()
        {
            return new TerminatorOldInstruction();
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
                return 0;
            }
        }

        #endregion
    }
}
