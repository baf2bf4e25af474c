/*
 * Numbers the inputs from 0 to 71 with no gap and no shared value, and pairs each with display
 * text through its Description attribute. The member name and the description differ in form, so
 * text from ToString and text read from the attribute are not the same; BUS_V, for example, reads
 * as Bus Voltage.
 */
using System.ComponentModel;

namespace Alrano.IO.Enums
{
    /// <summary>
    /// Input abbreviations (the member name) and input names (the description) the controller loaders give to inputs.
    /// </summary>
    public enum Abbreviation
    {
        /// <summary>
        /// Values are given explicitly, so reordering the members keeps each number, but changing a
        /// number changes which member any integer cast to Abbreviation reads as.
        /// </summary>
        [Description("AirHorn Override")]
        AirHornOverride = 0,
        [Description("Bus Voltage")]
        BUS_V = 1,
        [Description("Backlight")]
        Backlight = 2,
        [Description("Backlight Ovrd")]
        BacklightOverride = 3,
        [Description("Identifier Zero")]
        IdentifierZero = 4,
        [Description("LEDS 5")]
        Leds5 = 5,
        [Description("Lyric Override")]
        LyricOverride = 6,
        [Description("Lyric String")]
        LyricString = 7,
        /// <summary>
        /// Short and underscored names such as SFTY or T3_O stay as written; only the Description
        /// carries the spaced text.
        /// </summary>
        [Description("Safety")]
        SFTY = 8,
        [Description("Slide Buffer")]
        SlideBuff = 9,
        [Description("Slide Switch 1")]
        SlideSwitchOne = 10,
        [Description("Slide Switch 2")]
        SlideSwitchTwo = 11,
        [Description("Slide Switch 3")]
        SlideSwitchThree = 12,
        [Description("Slide Switch Buf")]
        SlideSwitch_Buffer = 13,
        [Description("Slo Buffer")]
        SloBuffer = 14,
        [Description("T3 Override")]
        T3_O = 15,
        [Description("Until Release")]
        UntilRelease = 16,
        [Description("Wail Override")]
        Wail_O = 17,
        [Description("Yelp Override")]
        Yelp_O = 18,
        /// <summary>
        /// Switch1 to Switch25 take 19 to 43, so Switch n is n + 18; for example Switch10 is 28.
        /// </summary>
        [Description("Switch 1")]
        Switch1 = 19,
        [Description("Switch 2")]
        Switch2 = 20,
        [Description("Switch 3")]
        Switch3 = 21,
        [Description("Switch 4")]
        Switch4 = 22,
        [Description("Switch 5")]
        Switch5 = 23,
        [Description("Switch 6")]
        Switch6 = 24,
        [Description("Switch 7")]
        Switch7 = 25,
        [Description("Switch 8")]
        Switch8 = 26,
        [Description("Switch 9")]
        Switch9 = 27,
        [Description("Switch 10")]
        Switch10 = 28,
        [Description("Switch 11")]
        Switch11 = 29,
        [Description("Switch 12")]
        Switch12 = 30,
        [Description("Switch 13")]
        Switch13 = 31,
        [Description("Switch 14")]
        Switch14 = 32,
        [Description("Switch 15")]
        Switch15 = 33,
        [Description("Switch 16")]
        Switch16 = 34,
        [Description("Switch 17")]
        Switch17 = 35,
        [Description("Switch 18")]
        Switch18 = 36,
        [Description("Switch 19")]
        Switch19 = 37,
        [Description("Switch 20")]
        Switch20 = 38,
        [Description("Switch 21")]
        Switch21 = 39,
        [Description("Switch 22")]
        Switch22 = 40,
        [Description("Switch 23")]
        Switch23 = 41,
        [Description("Switch 24")]
        Switch24 = 42,
        [Description("Switch 25")]
        Switch25 = 43,
        /// <summary>
        /// Switch01 to Switch09 are members of their own at 44 to 52, not aliases of Switch1 to
        /// Switch9, so Switch 01 and Switch 1 are two inputs with two descriptions; Switch0n is n +
        /// 43, so Switch05 is 48.
        /// </summary>
        [Description("Switch 01")]
        Switch01 = 44,
        [Description("Switch 02")]
        Switch02 = 45,
        [Description("Switch 03")]
        Switch03 = 46,
        [Description("Switch 04")]
        Switch04 = 47,
        [Description("Switch 05")]
        Switch05 = 48,
        [Description("Switch 06")]
        Switch06 = 49,
        [Description("Switch 07")]
        Switch07 = 50,
        [Description("Switch 08")]
        Switch08 = 51,
        [Description("Switch 09")]
        Switch09 = 52,
        /// <summary>
        /// Outputs begin at 9, with no members for 1 to 8; Output n is n + 44, so Output9 is 53 and
        /// Output20 is 64.
        /// </summary>
        [Description("Output 9")]
        Output9 = 53,
        [Description("Output 10")]
        Output10 = 54,
        [Description("Output 11")]
        Output11 = 55,
        [Description("Output 12")]
        Output12 = 56,
        [Description("Output 13")]
        Output13 = 57,
        [Description("Output 14")]
        Output14 = 58,
        [Description("Output 15")]
        Output15 = 59,
        [Description("Output 16")]
        Output16 = 60,
        [Description("Output 17")]
        Output17 = 61,
        [Description("Output 18")]
        Output18 = 62,
        [Description("Output 19")]
        Output19 = 63,
        [Description("Output 20")]
        Output20 = 64,
        [Description("Output 21")]
        Output21 = 65,
        [Description("Output 22")]
        Output22 = 66,
        [Description("Output 23")]
        Output23 = 67,
        [Description("Output 24")]
        Output24 = 68,
        [Description("Output 25")]
        Output25 = 69,
        [Description("Output 26")]
        Output26 = 70,
        /// <summary>
        /// Output27 at 71 closes the list with 72 members in all; an integer above 71 cast to
        /// Abbreviation has no name and no description.
        /// </summary>
        [Description("Output 27")]
        Output27 = 71
    }
}
