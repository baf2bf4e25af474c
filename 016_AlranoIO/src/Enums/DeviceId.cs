/*
 * Names the one-byte bus ids, with most ids under several alias names. An id printed with ToString
 * may show any of its aliases.
 */
namespace Alrano.IO.Enums
{
    /// <summary>
    /// Bus identifiers of the devices a configuration addresses.
    /// </summary>
    public enum DeviceId : byte
    {
        /// <summary>
        /// None, Null and Controller are all id zero.
        /// </summary>
        None = 0x00,
        Null = None,
        Controller = None,
        CoreDeviceId = 0x01,
        SecondDevice = 0x02,
        ThirdDevice = 0x03,
        SixthDevice = 0x06,
        CenCom = 0x0B,
        /// <summary>
        /// The value 0x0E is also SpecialDeviceId.Ta.
        /// </summary>
        ArmGui = 0x0E,
        CoreModule = ArmGui,
        ExpansionModuleOne = 0x18,
        HeaderInnerEdgeExpansionModuleOne = ExpansionModuleOne,
        First_AFL = ExpansionModuleOne,
        Accessory1 = ExpansionModuleOne,
        /// <summary>
        /// All seven names from here to Logical_Module2 are 0x19, just as the four names above are
        /// 0x18.
        /// </summary>
        ExpansionModuleTwo = 0x19,
        HeaderInnerEdgeExpansionModuleTwo = ExpansionModuleTwo,
        Second_AFL = ExpansionModuleTwo,
        Accessory2 = ExpansionModuleTwo,
        Accessory0x19 = ExpansionModuleTwo,
        Group2 = ExpansionModuleTwo,
        Logical_Module2 = ExpansionModuleTwo,
        Siren = 0x30
    }
}
