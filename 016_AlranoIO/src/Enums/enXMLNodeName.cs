namespace Alrano.IO.Enums
{
    /// <summary>
    /// Element and attribute names of the lightbar and inner edge layout XML (read through ToString).
    /// </summary>
    public enum enXMLNodeName
    {
        Angle = 0,
        Color = 1,
        Corner = 2,
        Delay = 3,
        DeviceId = 4,
        DualPortIndex = 5,
        Duo = 6,
        EceLowPowerDutyCycle = 7,
        FlashingMaximumDutyCycle = 8,
        LampMapping = 9,
        LightType = 10,
        LowPowerDutyCycle = 11,
        Output = 12,
        OutputInfo = 13,
        Outputs = 14,
        Phase = 15,
        PortMappingTableKey = 16,
        Rectangle = 17,
        SequenceInformation = 18,
        SteadyMaximumDutyCycle = 19,
        TALight = 20,
        Length = 21,
        AutoHighLow = 22,
        DriversSideCable = 23
    }
}
