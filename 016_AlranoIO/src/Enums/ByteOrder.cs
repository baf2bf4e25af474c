namespace Alrano.IO.Enums
{
    /// <summary>
    /// Byte order of a configuration table.
    /// </summary>
    public enum ByteOrder
    {
        LittleEndian = 0,
        Little = LittleEndian,
        IntelMsb0 = LittleEndian,
        MsbFirst = LittleEndian,
        BigEndian = 1,
        Hmi = BigEndian
    }
}
