namespace Alrano.IO.Enums
{
    /// <summary>
    /// Patterns shown on the control head's traffic advisor display.
    /// </summary>
    public enum TaDisplayPattern : byte
    {
        UpdateControlHead = 0xFE
    }
}
