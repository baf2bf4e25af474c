namespace Alrano.Core
{
    /// <summary>
    /// USB product ids of the ARM devices.
    /// </summary>
    public enum ArmDeviceId
    {
        GuiVcc = 21
    }
}
