namespace Alrano.CenCom.Sapphire.Enums
{
    /// <summary>
    /// The first byte of an If instruction, written in its device slot. EqualTo is the CenCom's
    /// If (device 0x0B): true while the input is in the given state.
    /// </summary>
    public enum IfCondition : byte
    {
        EqualTo = 0x0B,
    }
}
