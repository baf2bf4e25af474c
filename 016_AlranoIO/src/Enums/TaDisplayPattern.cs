namespace Alrano.IO.Enums
{
    /// <summary>
    /// Patterns of the control head traffic advisor display instruction (UpdateControlHead: the update-display pattern, FlashPatternId.UpdateTaDisplay).
    /// </summary>
    public enum TaDisplayPattern : byte
    {
        UpdateControlHead = 0x40
    }
}
