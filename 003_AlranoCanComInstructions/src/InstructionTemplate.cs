/*
 * Describes one operator byte with its name and expected number of operands, and keeps an operand
 * list that starts empty.
 */
using Alrano.Utilities.Fields;
using System.Collections.ObjectModel;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CanCom.Instructions
{
    public class InstructionTemplate
    {
        public InstructionTemplate(byte instructionOperator, string operatorName, int numberOfOperands)
        {
            this.InstructionOperator = instructionOperator;
            this.NumberOfOperands = numberOfOperands;
            this.OperatorName = operatorName;
            // The list is created only here because its setter is private, and callers fill it.
            // Its count is not checked against NumberOfOperands.
            this.Operands = new Collection<byte>();
        }
        public byte InstructionOperator { get; set; }
        public int NumberOfOperands { get; set; }
        public Collection<byte> Operands { get; private set; }
        public string OperatorName { get; set; }
    }
}
