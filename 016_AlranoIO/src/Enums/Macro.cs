/*
 * Maps each macro to an int ID and a short display code in DescriptionAttribute. Primary IDs run
 * without gaps from 0x00 to 0x7B. A block of aliases, declared after 0x23, reuses earlier IDs and
 * repeats each target's code, so no two distinct IDs share a code. Two members also carry a
 * CategoryAttribute, which groups them for code that reads it.
 */
using System.ComponentModel;

namespace Alrano.IO.Enums
{
    /// <summary>
    /// default(Macro) is 0, which is AirHorn (also Airhorn) and not EmptyInput or its Default and
    /// Blank aliases.
    /// </summary>
    public enum Macro
    {
        [Description("AH")]
        AirHorn = 0x00,
        [Description("AUX1")]
        Aux1 = 0x01,
        [Description("AUX2")]
        Aux2 = 0x02,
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
        /// SlideSwitchOff to SlideSwitch3 are 0x10 plus the digit in the name, with Off counting as
        /// 0, so SlideSwitch2 is 0x12; the SlideSwitch0 to SlideSwitchThree aliases keep that
        /// mapping.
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
        /// <summary>
        /// Some display codes contain a space ("ALL L", "ALL R", "DIR L", "DIR R"), so splitting a
        /// string of codes on spaces would break these apart.
        /// </summary>
        [Description("ALL L")]
        AlleyLeft = 0x1E,
        [Description("ALL R")]
        AlleyRight = 0x1F,
        [Description("TD")]
        TakeDown = 0x20,
        [Description("CRUI")]
        Cruise = 0x21,
        /// <summary>
        /// Only TaDirectionLeft and TaDirectionRight carry a Category, so filtering by
        /// CategoryAttribute finds these two and not TaDirection (0x15), its aliases, or the other
        /// direction IDs.
        /// </summary>
        [Description("DIR L")]
        [Category("TrafficAdvisor")]
        TaDirectionLeft = 0x22,
        [Description("DIR R")]
        [Category("TrafficAdvisor")]
        TaDirectionRight = 0x23,
        // Names the other programs use for the macros above.
        [Description("AUX1")]
        AuxOne = Aux1,
        /// <summary>
        /// Aliases share a constant with their target. A switch therefore cannot have case labels
        /// for both AuxTwo and Aux2, and ToString on 0x02 may return either name.
        /// </summary>
        [Description("AUX2")]
        AuxTwo = Aux2,
        [Description("AH")]
        Airhorn = AirHorn,
        [Description("HF")]
        Handsfree = HandsFree,
        [Description("LP")]
        LowPowerLightning = LowPower,
        [Description("RAD")]
        RadioSwitch = Radio,
        [Description("STBY")]
        StandbySwitch = Standby,
        [Description("DIR")]
        TA_Direction = TaDirection,
        [Description("DIR")]
        TrafficAdvisor = TaDirection,
        [Description("DIR")]
        Traffic = TaDirection,
        [Description("FLSH")]
        TA_Flash = TaFlash,
        [Description("FLSH")]
        TrafficFlash = TaFlash,
        [Description("MANM")]
        ManualSirenActivation = ManualMode,
        [Description("T2")]
        KnobSlideSwitchT2 = T2,
        [Description("T3")]
        KnobSlideSwitchT3 = T3,
        [Description("T3")]
        Tone3 = T3,
        [Description("SL1")]
        SlideSwitchOne = SlideSwitch1,
        [Description("SL2")]
        SlideSwitchTwo = SlideSwitch2,
        [Description("SL3")]
        SlideSwitchThree = SlideSwitch3,
        [Description("Off")]
        SlideSwitch0 = SlideSwitchOff,
        [Description("PAM")]
        PaMode = PAMode,
        [Description("GPRES")]
        PressGunlockArm = GunlockPress,
        /// <summary>
        /// Default and Blank are further names for EmptyInput (0x03, "SW"); the member name Default
        /// does not make 0x03 the enum's default value.
        /// </summary>
        [Description("SW")]
        Default = EmptyInput,
        [Description("SW")]
        Blank = EmptyInput,
        // Macros of their own.
        [Description("INV")]
        Invalid = 0x24,
        /// <summary>
        /// The macros' own IDs resume at 0x24, right after TaDirectionRight (0x23), and continue
        /// one by one to 0x7B, so the first free ID is 0x7C.
        /// </summary>
        [Description("KATC")]
        KnobAncillaryToneControl = 0x25,
        [Description("LYRIC")]
        LyricString = 0x26,
        [Description("MAH")]
        ManAirhorn = 0x27,
        [Description("RI1")]
        RemoteInput1 = 0x28,
        [Description("RI2")]
        RemoteInput2 = 0x29,
        [Description("SRAH")]
        SirenRotaryAirHornStep = 0x2A,
        [Description("SRMS")]
        SirenRotaryManualStep = 0x2B,
        [Description("SLBUF")]
        SloBuffer = 0x2C,
        [Description("BLI")]
        BackLightIntensitySwitch = 0x2D,
        [Description("BL")]
        BacklightSwitch = 0x2E,
        [Description("CHLR")]
        ChevronLeftRight = 0x2F,
        [Description("CHON")]
        ChevronOn = 0x30,
        [Description("TFEC")]
        Common10InputTaFlashEdgeControl = 0x31,
        [Description("DS")]
        DelayedShutdown = 0x32,
        [Description("DRFO")]
        DriverRearFlashOnly = 0x33,
        [Description("FLASH")]
        Flash = 0x34,
        [Description("GA1")]
        GroupA1 = 0x35,
        [Description("GA2")]
        GroupA2 = 0x36,
        [Description("GB1")]
        GroupB1 = 0x37,
        [Description("GB2")]
        GroupB2 = 0x38,
        [Description("GB3")]
        GroupB3 = 0x39,
        [Description("GCOLT")]
        GunlockColt = 0x3A,
        [Description("GL10")]
        GunlockLeft10 = 0x3B,
        [Description("GL20")]
        GunlockLeft20 = 0x3C,
        [Description("GR20")]
        GunlockRight20 = 0x3D,
        [Description("HRP")]
        HornRingPulse = 0x3E,
        /// <summary>
        /// "PA" here is PrimaryA (0x3F), separate from "PAM" (PAMode, 0x1C); a prefix match on "PA"
        /// would hit both.
        /// </summary>
        [Description("PA")]
        PrimaryA = 0x3F,
        [Description("PB")]
        PrimaryB = 0x40,
        [Description("PC")]
        PrimaryC = 0x41,
        [Description("PD")]
        PrimaryD = 0x42,
        [Description("PTT")]
        PushToTalk = 0x43,
        [Description("RTSPL")]
        RotaryBarTASplitOnly = 0x44,
        [Description("RTDF")]
        RotarySwitchTADriverFront = 0x45,
        [Description("RTDR")]
        RotarySwitchTADriverRear = 0x46,
        [Description("SCN1")]
        Scene1 = 0x47,
        [Description("SCN2")]
        Scene2 = 0x48,
        [Description("SCN3")]
        Scene3 = 0x49,
        [Description("STBYM")]
        StandbyMute = 0x4A,
        [Description("STDY")]
        Steady = 0x4B,
        [Description("DIRA")]
        TaDirectionArrow = 0x4C,
        [Description("DIRR")]
        TaDirectionR = 0x4D,
        [Description("DIRRA")]
        TaDirectionRa = 0x4E,
        [Description("TAL")]
        TaLeft = 0x4F,
        [Description("TALR")]
        TaLeftRight = 0x50,
        [Description("TAR")]
        TaRight = 0x51,
        [Description("SPLT")]
        TaSplit = 0x52,
        /// <summary>
        /// TASplit differs from TaSplit only in letter case and holds the same 0x52. A
        /// case-sensitive Enum.Parse accepts either spelling, and a case-insensitive parse of
        /// "tasplit" still gives 0x52.
        /// </summary>
        [Description("SPLT")]
        TASplit = TaSplit,
        [Description("SPLTS")]
        TaSplitSwitch = 0x53,
        [Description("TN1")]
        Tone1 = 0x54,
        [Description("TN2")]
        Tone2 = 0x55,
        [Description("TA1")]
        TrafficAdvisor1 = 0x56,
        [Description("TA2")]
        TrafficAdvisor2 = 0x57,
        [Description("TAAR")]
        TrafficAdvisorArmRear = 0x58,
        /// <summary>
        /// Direction macros are spread over 0x15, 0x22, 0x23, 0x4C to 0x4E and 0x59 to 0x5B, so a
        /// check for them must list each ID rather than test one range.
        /// </summary>
        [Description("TADIR")]
        TrafficAdvisorDirection = 0x59,
        [Description("TADL")]
        TrafficAdvisorDirectionLeft = 0x5A,
        [Description("TADR")]
        TrafficAdvisorDirectionRight = 0x5B,
        [Description("TAFL")]
        TrafficAdvisorFlash = 0x5C,
        [Description("TAFVF")]
        TrafficAdvisorFlashVisableFront = 0x5D,
        [Description("VS1")]
        VirtualSlideOne = 0x5E,
        [Description("VS2")]
        VirtualSlideTwo = 0x5F,
        [Description("VS3")]
        VirtualSlideThree = 0x60,
        [Description("PK")]
        ParkKill = 0x61,
        [Description("ASC")]
        Ascending = 0x62,
        [Description("DESC")]
        Descending = 0x63,
        [Description("CMSG")]
        ControlMessaging = 0x64,
        [Description("4TC")]
        FourToneCycle = 0x65,
        [Description("4TS")]
        FourToneSecure = 0x66,
        [Description("GL2")]
        Gunlock2 = 0x67,
        [Description("GL3")]
        Gunlock3 = 0x68,
        [Description("GL4")]
        Gunlock4 = 0x69,
        [Description("IMP")]
        Impulse = 0x6A,
        [Description("SINA")]
        SirenInactive = 0x6B,
        [Description("SSEL")]
        SirenSelect = 0x6C,
        [Description("CVMAX")]
        CV_MaxAssocChannel = 0x6D,
        [Description("IMMAX")]
        IM_MaxAssocChannel = 0x6E,
        [Description("NMMAX")]
        NM_MaxAssocChannel = 0x6F,
        [Description("PTMAX")]
        PTT_MaxAssocChannel = 0x70,
        [Description("CCPC")]
        CenterConsolePhotocell = 0x71,
        [Description("ELPC")]
        ExteriorLightsPhotocell = 0x72,
        [Description("FTAS")]
        Front_TrafficAdvisor_Sequence = 0x73,
        [Description("RTAS")]
        Rear_TrafficAdvisor_Sequence = 0x74,
        [Description("K09")]
        K_09_Left_Horizontal_Analog_Switch = 0x75,
        [Description("K10")]
        K_10_Right_Horizontal_Analog_Switch = 0x76,
        [Description("K11")]
        K_11_Right_Vertical_Analog_Switch = 0x77,
        [Description("SSINC")]
        SlideSwitchInc = 0x78,
        [Description("SSDEC")]
        SlideSwitchDec = 0x79,
        [Description("LSINC")]
        LeftSlideSwitchInc = 0x7A,
        /// <summary>
        /// LeftSlideSwitchDec is the highest ID, 0x7B or 123, which gives 124 distinct macro values
        /// counting from 0.
        /// </summary>
        [Description("LSDEC")]
        LeftSlideSwitchDec = 0x7B
    }
}
