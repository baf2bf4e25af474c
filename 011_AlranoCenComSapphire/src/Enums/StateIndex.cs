namespace Alrano.CenCom.Sapphire.Enums
{
    /// <summary>
    /// Device bytes of on and off instructions. LighthouseControl addresses the CenCom
    /// controller's own outputs (its controller id, 0x0B).
    /// </summary>
    public enum StateIndex : byte
    {
        LighthouseControl = 0x0B,
    }
}
