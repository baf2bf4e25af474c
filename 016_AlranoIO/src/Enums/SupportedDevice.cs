namespace Alrano.IO.Enums
{
    /// <summary>
    /// Device types listed in a configuration's module table.
    /// </summary>
    public enum SupportedDevice : byte
    {
        Lightbar = 0x10
    }
}
