/*
 * Compares instruction identifiers by value so equal command id and length pairs match as keys in
 * hashed collections, and a null argument to either method throws instead of being compared.
 */
using System;
using System.Collections.Generic;
using Alrano.IO.Properties;

namespace Alrano.IO.Instructions
{
    class InstructionEqualityComparer:IEqualityComparer<InstructionIdentifier>
    {
        public bool Equals(InstructionIdentifier x, InstructionIdentifier y)
        {
            if (x == null) throw new ArgumentNullException(Strings.XParameter, Strings.InstructionEqualityComparerEqualsErrorMessage);
            if (y == null) throw new ArgumentNullException(Strings.YParameter, Strings.InstructionEqualityComparerEqualsErrorMessage);
            if (x.Length != y.Length || x.CommandId != y.CommandId) return false;
            else return true;
        }

        public int GetHashCode(InstructionIdentifier instruction)
        {
            if (instruction == null) throw new ArgumentNullException(Strings.InstructionParameter);
            // Both bytes are promoted to int before the XOR, so Length 2 with CommandId 7 gives 2
            // ^ 7 = 5, and identifiers that Equals matches always produce the same hash.
            return (instruction.Length ^ instruction.CommandId).GetHashCode();
        }
    }
}
