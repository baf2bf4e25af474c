/*
 * A siren tone entry that also carries an operation and an operand, each narrowed to a signed byte
 * on construction.
 */
namespace Alrano.CanCom.Siren
{
    public class SirenSequenceInstruction : SirenTone
    {
        #region Public Properties

        public int Operation { get; set; }

        public int Operand { get; set; }

        #endregion

        #region Public Methods

        public SirenSequenceInstruction(int operation, int operand)
        {
            // In the default unchecked context the casts keep only the low 8 bits as signed, so
            // 200 is stored as -56.
            Operand = (sbyte) operand;
            Operation = (sbyte) operation;
        }

        #endregion
    }
}
