namespace Alrano.IO.Enums
{
    /// <summary>
    /// USB product ids of the ARM board (0x15: the generation 2 board).
    /// </summary>
    public enum ArmDeviceId : byte
    {
        GuiVcc = 0x15
    }
}
