namespace Alrano.IO.Enums
{
    /// <summary>
    /// Device identifiers on the ARM board.
    /// </summary>
    public enum ArmDeviceId : byte
    {
        GuiVcc = 0x0E
    }
}
