namespace Alrano.IO.Enums
{
    /// <summary>
    /// Instruction identifiers used by the view models.
    /// </summary>
    public enum InstructionIds : byte
    {
        GuiHelperInstruction = 0x08
    }
}
