using System.ComponentModel;

namespace Alrano.IO.Enums
{
    /// <summary>
    /// The values run 0x00 to 0x23 with no gaps. Several Descriptions are short codes and should be
    /// kept unique, because the display text is the only user-visible distinction.
    /// </summary>
    public enum Macro
    {
        [Description("AH")]
        AirHorn = 0x00,
        [Description("AUX1")]
        Aux1 = 0x01,
        [Description("AUX2")]
        Aux2 = 0x02,
        /// <summary>
        /// The display text "SW" does not echo the member name.
        /// </summary>
        [Description("SW")]
        EmptyInput = 0x03,
        [Description("GL")]
        Gunlock = 0x04,
        [Description("GARM")]
        GunlockArm = 0x05,
        [Description("GPRES")]
        GunlockPress = 0x06,
        [Description("GHOLD")]
        GunlockHold = 0x07,
        [Description("HF")]
        HandsFree = 0x08,
        [Description("HR")]
        HornRing = 0x09,
        [Description("LP")]
        LowPower = 0x0A,
        [Description("IN1")]
        Input1 = 0x0B,
        [Description("IN2")]
        Input2 = 0x0C,
        [Description("MAN")]
        Manual = 0x0D,
        [Description("RAD")]
        Radio = 0x0E,
        [Description("INT")]
        SirenInterrupt = 0x0F,
        /// <summary>
        /// The display text for SlideSwitchOff is "Off", so the name and its text differ.
        /// </summary>
        [Description("Off")]
        SlideSwitchOff = 0x10,
        [Description("SL1")]
        SlideSwitch1 = 0x11,
        [Description("SL2")]
        SlideSwitch2 = 0x12,
        [Description("SL3")]
        SlideSwitch3 = 0x13,
        [Description("STBY")]
        Standby = 0x14,
        [Description("DIR")]
        TaDirection = 0x15,
        [Description("FLSH")]
        TaFlash = 0x16,
        [Description("T1")]
        T1 = 0x17,
        [Description("T2")]
        T2 = 0x18,
        [Description("T3")]
        T3 = 0x19,
        [Description("WAIL")]
        Wail = 0x1A,
        [Description("YELP")]
        Yelp = 0x1B,
        [Description("PAM")]
        PAMode = 0x1C,
        [Description("MANM")]
        ManualMode = 0x1D,
        [Description("ALL L")]
        AlleyLeft = 0x1E,
        [Description("ALL R")]
        AlleyRight = 0x1F,
        [Description("TD")]
        TakeDown = 0x20,
        [Description("CRUI")]
        Cruise = 0x21,
        /// <summary>
        /// Only the two direction members carry the TrafficAdvisor category; all other members have
        /// none, so filtering by this category yields just these two.
        /// </summary>
        [Description("DIR L")]
        [Category("TrafficAdvisor")]
        TaDirectionLeft = 0x22,
        [Description("DIR R")]
        [Category("TrafficAdvisor")]
        TaDirectionRight = 0x23
    }
}
