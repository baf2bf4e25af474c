namespace Alrano.IO.Siren
{
    /// <summary>
    /// Provides a way to configure program and wait instructions using the Siren Sequence Editor.
    /// </summary>
    public class SirenSequenceInstruction : SirenTone
    {
        /// <summary>
        /// The operand of this instruction.
        /// </summary>
        public int Operand { get; set; }

        /// <summary>
        /// The operation of this instruction.
        /// </summary>
        public int Operation { get; set; }

        /// <summary>
        /// Initializes a new instance of the Alrano.IO.Siren.SirenSequenceInstruction class.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <param name="operand">The operand.</param>
        public SirenSequenceInstruction(int operation, int operand)
        {
            // Both values are truncated to a signed byte, so 200 is stored as -56.
            this.Operand = (sbyte)operand;
            this.Operation = (sbyte)operation;
        }
    }
}
