namespace Alrano.CenCom.Sapphire.Enums
{
    /// <summary>
    /// Macros of the CenCom macro set that are read as Alrano.IO Macro values. TrafficAdvisor is
    /// the Macro TaDirection number; the others have no Macro member and keep numbers of their own.
    /// </summary>
    public enum CenCom48Macro : byte
    {
        TrafficAdvisor = 0x15,
        MasterActivate = 0x80,
        MasterDeactivate = 0x81,
        MasterToggle = 0x82,
        FourWireTrafficAdvisor = 0x83,
    }
}
