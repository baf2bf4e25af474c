/*
 * Pairs an InstructionTypes value with a list of bytes, and shows the type's name as text.
 */
using System.Collections.Generic;

namespace Alrano.CanCom.Instructions
{
    public class InstructionMaster
    {
        public InstructionTypes InstructionType { get; set; }
        /// <summary>
        /// Bytes stays null until assigned, because the constructor sets neither property.
        /// </summary>
        public List<byte> Bytes { get; set; }

        public InstructionMaster() { }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(InstructionType.ToString()))
                return InstructionType.ToString();
            else
                return base.ToString();
        }
    }
}
