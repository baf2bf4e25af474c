using System.ComponentModel;

namespace Alrano.IO.Enums
{
    /// <summary>
    /// The dual-port members share display text with their single-port counterparts. The text alone
    /// therefore cannot recover the member, so map by value.
    /// </summary>
    public enum LightType
    {
        [Description("None")]
        None = 0,
        [Description("Accessory")]
        Accessory = 1,
        [Description("Area")]
        Area = 2,
        [Description("Warning")]
        Warning = 3,
        [Description("Traffic Advisor")]
        TrafficAdvisor = 4,
        [Description("Warning")]
        DualPortWarning = 5,
        [Description("Traffic Advisor")]
        DualPortTrafficAdvisor = 6,
        [Description("Area")]
        DualPortArea = 7
    }
}
