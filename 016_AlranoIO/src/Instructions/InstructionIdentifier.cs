/*
 * Holds a command id and length set by the constructor; the equality comparer matches identifiers
 * on both bytes.
 */
namespace Alrano.IO.Instructions
{
    public class InstructionIdentifier
    {
        public byte CommandId { get; private set; }
        public byte Length { get; private set; }

        public InstructionIdentifier(byte commandId, byte length)
        {
            CommandId = commandId;
            Length = length;
        }
    }
}
