/*
 * Wire colors, each carrying a Description that holds its short label, such as BLK/WHT, or N/A for
 * None.
 */
using System.ComponentModel;

namespace Alrano.Utilities.Enums {
    /// <summary>
    /// Values follow declaration order, so inserting a member shifts every later value. The members
    /// from Black onward come after Yellow out of alphabetical order, and adding new ones at the
    /// end keeps the earlier values stable.
    /// </summary>
    public enum WireColors {
        [Description("BLK/WHT")] BlackAndWhite,
        [Description("BLU")] Blue,
        [Description("BRN")] Brown,
        [Description("GRY")] Gray,
        [Description("GRN")] Green,
        [Description("N/A")] None,
        [Description("ORG")] Orange,
        [Description("RED")] Red,
        [Description("RED/WHT")] RedAndWhite,
        [Description("VIO")] Violet,
        [Description("WHT")] White,
        [Description("WHT/BLK")] WhiteAndBlack,
        [Description("WHT/BLU")] WhiteAndBlue,
        [Description("WHT/BRN")] WhiteAndBrown,
        [Description("WHT/GRY")] WhiteAndGray,
        [Description("WHT/GRN")] WhiteAndGreen,
        [Description("WHT/ORG")] WhiteAndOrange,
        [Description("WHT/RED")] WhiteAndRed,
        [Description("WHT/VIO")] WhiteAndViolet,
        [Description("WHT/YEL")] WhiteAndYellow,
        [Description("YLW")] Yellow,
        [Description("BLK")] Black,
        [Description("CIT")] Citation,
        [Description("LT BLU")] LightBlue,
        [Description("LT GRN")] LightGreen,
        [Description("LIME")] Lime,
        [Description("R/O GRN")] ROGreen,
        [Description("RUBY")] Ruby,
        [Description("STB AMB")] StrobeAmber,
        [Description("STB WHT")] StrobeWhite,
    }
}
