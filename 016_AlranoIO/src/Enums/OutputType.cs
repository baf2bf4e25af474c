/*
 * Output types numbered 0x00 to 0x0C without gaps; aliases share their target's value and repeat
 * its display text.
 */
using System.ComponentModel;

namespace Alrano.IO.Enums
{
    public enum OutputType
    {
        [Description("LED")]
        Led = 0x00,
        [Description("Pioneer")]
        Pioneer = 0x01,
        [Description("Halogen")]
        Halogen = 0x02,
        [Description("External Flasher")]
        ExternalFlasher = 0x03,
        [Description("Relay")]
        Relay = 0x04,
        /// <summary>
        /// None is 0x05, not 0, so default(OutputType) is Led (also LED and Low); NotPresent and
        /// Undefined are further names for 0x05.
        /// </summary>
        [Description("None")]
        None = 0x05,
        [Description("LED")]
        LED = Led,
        [Description("LED")]
        Low = Led,
        [Description("None")]
        NotPresent = None,
        [Description("None")]
        Undefined = None,
        [Description("External Flasher")]
        ExteriorFlashtube = ExternalFlasher,
        /// <summary>
        /// High begins the values declared after the aliases, continuing from 0x06 up to Output at
        /// 0x0C.
        /// </summary>
        [Description("High")]
        High = 0x06,
        [Description("High")]
        StanardPhase = High,
        [Description("Flash")]
        Flash = 0x07,
        [Description("Flash")]
        FPOutput = Flash,
        [Description("Full")]
        Full = 0x08,
        [Description("High Side Driver")]
        HighSideDriver = 0x09,
        [Description("Lightbar")]
        Lightbar = 0x0A,
        [Description("Off")]
        Off = 0x0B,
        [Description("Output")]
        Output = 0x0C
    }
}
