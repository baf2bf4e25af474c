using System.ComponentModel;
namespace Alrano.IO.Enums
{
    /// <summary>
    /// Enumeration of the available I2C wire color
    /// </summary>
    public enum WireColor
    {
        /// <summary>
        /// Black with white stripe
        /// </summary>
        [Description("BLK/WHT")]
        BlackAndWhite,

        /// <summary>
        /// Blue
        /// </summary>
        [Description("BLU")]
        Blue,

        /// <summary>
        /// Brown
        /// </summary>
        [Description("BRN")]
        Brown,

        /// <summary>
        /// Gray
        /// </summary>
        [Description("GRY")]
        Gray,

        /// <summary>
        /// Green
        /// </summary>
        [Description("GRN")]
        Green,

        /// <summary>
        /// Sentinel value
        /// </summary>
        [Description("N/A")]
        None,

        /// <summary>
        /// Orange
        /// </summary>
        [Description("ORG")]
        Orange,

        /// <summary>
        /// Red
        /// </summary>
        [Description("RED")]
        Red,

        /// <summary>
        /// Red with brown stripe
        /// </summary>
        [Description("RED/BRN")]
        RedOrBrown,

        /// <summary>
        /// Red with white stripe
        /// </summary>
        [Description("RED/WHT")]
        RedAndWhite,

        /// <summary>
        /// Violet/Purple
        /// </summary>
        [Description("VIO")]
        Violet,

        /// <summary>
        /// White
        /// </summary>
        [Description("WHT")]
        White,

        /// <summary>
        /// White with black stripe
        /// </summary>
        [Description("WHT/BLK")]
        WhiteAndBlack,

        /// <summary>
        /// White with blue stripe
        /// </summary>
        [Description("WHT/BLU")]
        WhiteAndBlue,

        /// <summary>
        /// White with brown stripe
        /// </summary>
        [Description("WHT/BRN")]
        WhiteAndBrown,

        /// <summary>
        /// White with gray stripe
        /// </summary>
        [Description("WHT/GRY")]
        WhiteAndGray,

        /// <summary>
        /// White with green stripe
        /// </summary>
        [Description("WHT/GRN")]
        WhiteAndGreen,

        /// <summary>
        /// White with orange stripe
        /// </summary>
        [Description("WHT/ORG")]
        WhiteAndOrange,

        /// <summary>
        /// White with red stripe
        /// </summary>
        [Description("WHT/RED")]
        WhiteAndRed,

        /// <summary>
        /// White with violet stripe
        /// </summary>
        [Description("WHT/VIO")]
        WhiteAndViolet,

        /// <summary>
        /// White with yellow stripe
        /// </summary>
        [Description("WHT/YEL")]
        WhiteAndYellow,

        /// <summary>
        /// Yellow
        /// </summary>
        [Description("YLW")]
        Yellow,
        [Description("AQU")]
        Aqua = 22,
        [Description("AZR")]
        Azure = 23,
        [Description("DK GRN")]
        DarkGreen = 24,
        [Description("DK ORG")]
        DarkOrange = 25,
        [Description("FST GRN")]
        ForestGreen = 26,
        [Description("MRN")]
        Maroon = 27,
        [Description("OLV")]
        OliveDrab = 28,
        [Description("PNK")]
        Pink = 29,
        [Description("PLM")]
        Plum = 30,
        [Description("PUR")]
        Purple = 31,
        [Description("TAN")]
        Tan = 32,
        [Description("TEL")]
        Teal = 33,
        [Description("WHT/BLU STR")]
        White_BlueStripe = 34
    } // end WireColor
} // end Alrano.IO.Enums namespace
