namespace Alrano.Utilities.Decompiler
{
    /// <summary>
    /// The length, device and command bytes that identify an instruction (LDC).
    /// </summary>
    public class LengthDeviceCommand<T>
    {
    }
}
