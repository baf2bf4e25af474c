namespace Alrano.IO.Enums
{
    /// <summary>
    /// Device identifiers with a fixed meaning.
    /// </summary>
    public enum SpecialDeviceId : byte
    {
        Ta = 0x0E
    }
}
