/*
 * Light types numbered 0 to 22 without gaps, each with display text in DescriptionAttribute; the
 * Talon names alias the dual-port color values.
 */
using System.ComponentModel;

namespace Alrano.IO.Enums
{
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
        /// <summary>
        /// The dual-port types reuse the single-port text. Warning (3) and DualPortWarning (5) both
        /// show "Warning", and the same holds for Traffic Advisor and Area, so mapping display text
        /// back to a value cannot tell them apart.
        /// </summary>
        [Description("Warning")]
        DualPortWarning = 5,
        [Description("Traffic Advisor")]
        DualPortTrafficAdvisor = 6,
        [Description("Area")]
        DualPortArea = 7,
        [Description("Color Change")]
        DualPortColorChange = 8,
        [Description("Color Change")]
        TalonII = DualPortColorChange,
        [Description("Dual Color")]
        DualPortDualColor = 9,
        [Description("Dual Color")]
        TalonIIS = DualPortDualColor,
        [Description("Primary Color")]
        DualPortPrimaryColor = 10,
        [Description("Primary Color")]
        TalonX = DualPortPrimaryColor,
        [Description("Brake")]
        Brake = 11,
        [Description("Auxiliary")]
        Auxiliary = 12,
        [Description("Flood")]
        Flood = 13,
        [Description("Speaker")]
        Speaker = 14,
        [Description("Standard")]
        Standard = 15,
        [Description("Takedown")]
        Takedown = 16,
        [Description("Talon R")]
        TalonR = 17,
        [Description("Unknown")]
        Unknown = 18,
        /// <summary>
        /// LightBarScene and LightBarSpot show only "Scene" and "Spot", without the prefix in their
        /// names.
        /// </summary>
        [Description("Scene")]
        LightBarScene = 19,
        [Description("Spot")]
        LightBarSpot = 20,
        [Description("Mirror Alley")]
        MirrorAlley = 21,
        [Description("Traffic Advisor Arm")]
        ModTAA = 22
    }
}
