using System.ComponentModel;

namespace Alrano.Cantrol.Enums
{
    /// <summary>
    /// Each Description attribute supplies the display label, so renaming a member keeps its
    /// visible text.
    /// </summary>
    public enum IntensityType
    {
        [Description("Backlight Intensity")]
        Backlight,
        [Description("Cruise Intensity")]
        Cruise,
        [Description("Indicator Intensity")]
        Indicator,
    }
}
