/*
 * Makes two CoreInstruction values equal when their length, device id and command id bytes all
 * match.
 */
using System.Collections.Generic;

namespace Alrano.CanCom.Instructions
{
    public class CoreInstructionEqualityComparer : IEqualityComparer<CoreInstruction>
    {
        public bool Equals(CoreInstruction cmd1, CoreInstruction cmd2)
        {
            if (cmd1.Length == cmd2.Length && cmd1.DeviceId == cmd2.DeviceId && cmd1.CommandId == cmd2.CommandId)
                return true;
            else
                return false;
        }

        public int GetHashCode(CoreInstruction coreInstruction)
        {
            // The XOR of three bytes stays within 0–255, so different triples can collide. ArmOff
            // (0x0b^0x0b^0x00) and Terminator000 both hash to 0, and Equals then separates them.
            var value1Xor2 = coreInstruction.Length ^ coreInstruction.DeviceId ^ coreInstruction.CommandId;
            return value1Xor2.GetHashCode();
        }
    }
}
