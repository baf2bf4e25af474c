using System.ComponentModel;
namespace Alrano.IO.Enums
{
    /// <summary>
    /// Enumeration for interacting with device maps that are stored in the mapping table
    /// </summary>
    public enum PortMappingTableKey
    {
        /// <summary>
        /// Sentinel value
        /// </summary>
        None = 0,
        /// <summary>
        /// LED flasher w/o Transient Absorber or Timing Module 50" length
        /// </summary>
        F260 = 1,
        /// <summary>
        /// LED flasher w/ Transient Absorber 45" length
        /// </summary>
        F255 = 2,
        /// <summary>
        /// LED flasher w/o Transient Absorber 45" length
        /// </summary>
        F250 = 3,
        /// <summary>
        /// LED flasher w/ Timing Module 38" length
        /// </summary>
        F244 = 4,
        /// <summary>
        /// LED flasher w/o Transient Absorber or Timing Module 38" length
        /// </summary>
        F239 = 5,

        /// <summary>
        /// LED flasher with no TA or TM, 50" length
        /// </summary>
        LFWC55 = 6,
        /// <summary>
        /// LED flasher with no TA or TM, 45" length
        /// </summary>
        LFWC50 = 7,
        /// <summary>
        /// LED flasher with TM, 38" length
        /// </summary>
        LFWC44 = 8,
        /// <summary>
        /// LED flasher with no TA or TM, 38" length
        /// </summary>
        LFWC39 = 9,

        /// <summary>
        /// Microburst Strobe 60" length
        /// </summary>
        J172 = 10,
        /// <summary>
        /// Microburst Strobe 50" length
        /// </summary>
        J162 = 11,
        /// <summary>
        /// Microburst Strobe 55" length
        /// </summary>
        J155 = 12,
        /// <summary>
        /// Microburst Strobe 50" length
        /// </summary>
        J150A = 13,
        /// <summary>
        /// Microburst Strobe 50" length
        /// </summary>
        J150B = 14,
        /// <summary>
        /// H-Gen3 Microburst Strobe 44" length
        /// </summary>
        J144 = 15,
        /// <summary>
        /// Dual Microburst 30" length
        /// </summary>
        J130A = 16,
        /// <summary>
        /// Dual Microburst 30" length
        /// </summary>
        J130B = 17,
        /// <summary>
        /// LED flasher with no TA or TM, 53" length
        /// </summary>
        LT55 = 18,
        /// <summary>
        /// LED flasher with no TA or TM
        /// </summary>
        LT50 = 19,
        /// <summary>
        /// LED flasher with no TA or TM
        /// </summary>
        LT44 = 20,
        /// <summary>
        /// H-Gen3 Microburst Strobe
        /// </summary>
        J156 = 21,

        /// <summary>
        /// LED flasher 59" length
        /// </summary>
        Legacy59 = 22,
        /// <summary>
        /// LED flasher 54" length
        /// </summary>
        Legacy54 = 23,
        /// <summary>
        /// LED flasher 48" length
        /// </summary>
        Legacy48 = 24,
        /// <summary>
        /// LED flasher 44" length
        /// </summary>
        Legacy44 = 25,
        /// <summary>
        /// LED flasher 39" length
        /// </summary>
        Legacy39 = 26,

        /// <summary>
        /// LED flasher 84" length
        /// </summary>
        Delta84 = 30,
        /// <summary>
        /// LED flasher 72" length
        /// </summary>
        Delta72 = 31,
        /// <summary>
        /// LED flasher 67" length
        /// </summary>
        Delta67 = 32,
        /// <summary>
        /// LED flasher 62" length
        /// </summary>
        Delta62 = 33,
        /// <summary>
        /// LED flasher 56" length
        /// </summary>
        Delta56 = 34,
        /// <summary>
        /// LED flasher 50" length
        /// </summary>
        Delta50 = 35,
        /// <summary>
        /// LED flasher 44" length
        /// </summary>
        Delta44 = 36,
        /// <summary>
        /// LED flasher 38" length
        /// </summary>
        Delta38 = 37,

        /// <summary>
        /// LED flasher Legacy Solo 59" length
        /// </summary>
        LegacySolo59 = 40,
        /// <summary>
        /// LED flasher Legacy Solo 54" length
        /// </summary>
        LegacySolo54 = 41,
        /// <summary>
        /// LED flasher Legacy Solo 48" length
        /// </summary>
        LegacySolo48 = 42,
        /// <summary>
        /// LED flasher Legacy Solo 44" length
        /// </summary>
        LegacySolo44 = 43,
        /// <summary>
        /// LED flasher Legacy Solo 39" length
        /// </summary>
        LegacySolo39 = 44,

        /// <summary>
        /// LED flasher Liberty II WC 59" length
        /// </summary>
        LibertyIIWC59 = 50,
        /// <summary>
        /// LED flasher Liberty II WC 54" length
        /// </summary>
        LibertyIIWC54 = 51,
        /// <summary>
        /// LED flasher Liberty II WC 48" length
        /// </summary>
        LibertyIIWC48 = 52,
        /// <summary>
        /// LED flasher Liberty II WC 44" length
        /// </summary>
        LibertyIIWC44 = 53,
        /// <summary>
        /// LED flasher Liberty II WC 39" length
        /// </summary>
        LibertyIIWC39 = 54,

        /// <summary>
        /// LED flasher Liberty II WC Dyad 59" length
        /// </summary>
        LibertyIIWCDyad59 = 60,
        /// <summary>
        /// LED flasher Liberty II WC Dyad 54" length
        /// </summary>
        LibertyIIWCDyad54 = 61,
        /// <summary>
        /// LED flasher Liberty II WC Dyad 48" length
        /// </summary>
        LibertyIIWCDyad48 = 62,
        /// <summary>
        /// LED flasher Liberty II WC Dyad 44" length
        /// </summary>
        LibertyIIWCDyad44 = 63,
        /// <summary>
        /// LED flasher Liberty II WC Dyad 39" length
        /// </summary>
        LibertyIIWCDyad39 = 64,

        /// <summary>
        /// LED flasher 59" length
        /// </summary>
        Legacy59Dsc = 70,
        /// <summary>
        /// LED flasher 54" length
        /// </summary>
        Legacy54Dsc = 71,
        /// <summary>
        /// LED flasher 48" length
        /// </summary>
        Legacy48Dsc = 72,
        /// <summary>
        /// LED flasher 44" length
        /// </summary>
        Legacy44Dsc = 73,
        /// <summary>
        /// LED flasher 39" length
        /// </summary>
        Legacy39Dsc = 74,

        /// <summary>
        /// LED flasher Legacy Solo 59" length
        /// </summary>
        LegacySolo59Dsc = 80,
        /// <summary>
        /// LED flasher Legacy Solo 54" length
        /// </summary>
        LegacySolo54Dsc = 81,
        /// <summary>
        /// LED flasher Legacy Solo 48" length
        /// </summary>
        LegacySolo48Dsc = 82,
        /// <summary>
        /// LED flasher Legacy Solo 44" length
        /// </summary>
        LegacySolo44Dsc = 83,
        /// <summary>
        /// LED flasher Legacy Solo 39" length
        /// </summary>
        LegacySolo39Dsc = 84,

        /// <summary>
        /// LED flasher Liberty II WC 59" length
        /// </summary>
        LibertyIIWC59Dsc = 90,
        /// <summary>
        /// LED flasher Liberty II WC 54" length
        /// </summary>
        LibertyIIWC54Dsc = 91,
        /// <summary>
        /// LED flasher Liberty II WC 48" length
        /// </summary>
        LibertyIIWC48Dsc = 92,
        /// <summary>
        /// LED flasher Liberty II WC 44" length
        /// </summary>
        LibertyIIWC44Dsc = 93,
        /// <summary>
        /// LED flasher Liberty II WC 39" length
        /// </summary>
        LibertyIIWC39Dsc = 94,
        /// <summary>
        /// LED flasher Liberty II WC 54" length, center
        /// </summary>
        LibertyIIWC54DscC = 95,
        /// <summary>
        /// LED flasher Liberty II WC 48" length, center
        /// </summary>
        LibertyIIWC48DscC = 96,

        /// <summary>
        /// LED flasher Liberty II WC Dyad 59" length
        /// </summary>
        LibertyIIWCDyad59Dsc = 100,
        /// <summary>
        /// LED flasher Liberty II WC Dyad 54" length
        /// </summary>
        LibertyIIWCDyad54Dsc = 101,
        /// <summary>
        /// LED flasher Liberty II WC Dyad 48" length
        /// </summary>
        LibertyIIWCDyad48Dsc = 102,
        /// <summary>
        /// LED flasher Liberty II WC Dyad 44" length
        /// </summary>
        LibertyIIWCDyad44Dsc = 103,
        /// <summary>
        /// LED flasher Liberty II WC Dyad 39" length
        /// </summary>
        LibertyIIWCDyad39Dsc = 104,

        /// <summary>
        /// LED flasher Freedom IV WC 60" length
        /// </summary>
        FreedomIVWC60 = 110,
        /// <summary>
        /// LED flasher Freedom IV WC 55" length
        /// </summary>
        FreedomIVWC55 = 111,
        /// <summary>
        /// LED flasher Freedom IV WC 49" length
        /// </summary>
        FreedomIVWC49 = 112,
        /// <summary>
        /// LED flasher Freedom IV WC 44" length
        /// </summary>
        FreedomIVWC44 = 113,
        /// <summary>
        /// LED flasher Freedom IV WC 39" length
        /// </summary>
        FreedomIVWC39 = 114,
        /// <summary>
        /// LED flasher Freedom IV WC 60" length
        /// </summary>
        FreedomIVWC60Dsc = 120,
        /// <summary>
        /// LED flasher Freedom IV WC 55" length
        /// </summary>
        FreedomIVWC55Dsc = 121,
        /// <summary>
        /// LED flasher Freedom IV WC 49" length
        /// </summary>
        FreedomIVWC49Dsc = 122,
        /// <summary>
        /// LED flasher Freedom IV WC 44" length
        /// </summary>
        FreedomIVWC44Dsc = 123,
        /// <summary>
        /// LED flasher Freedom IV WC 39" length
        /// </summary>
        FreedomIVWC39Dsc = 124,

        /// <summary>
        /// Unique compound mapping for LIWC 54" Center. Configuration of 4 front & 2 rear, 0-23-47
        /// </summary>
        [Description("Config 1: Center section with 4 front and 2 rear lights")]
        LibertyIIWC54CConfig4F2R = 130,
        /// <summary>
        /// Unique compound mapping for LIWC 54" Center. Configuration of 1 front & 2 rear, 0-23-47
        /// </summary>
        [Description("Config 2: Center section with 1 front and 2 rear lights")]
        LibertyIIWC54CConfig1F2R = 131,
        /// <summary>
        /// Unique compound mapping for LIWC 54" Center. Configuration of 4 front & 1 rear, 0-23-47
        /// </summary>
        [Description("Config 3: Center section with 4 front and 1 rear lights")]
        LibertyIIWC54CConfig4F1R = 132,
        /// <summary>
        /// Unique compound mapping for LIWC 54" Center. Configuration of 1 front & 1 rear, 0-23-47
        /// </summary>
        [Description("Config 4: Center section with 1 front and 1 rear light")]
        LibertyIIWC54CConfig1F1R = 133,
        /// <summary>
        /// Unique compound mapping for LIWC 48" Center. Configuration of 4 front & 2 rear, 0-23-47
        /// </summary>
        [Description("Config 1: Center section with 4 front and 2 rear lights")]
        LibertyIIWC48CConfig4F2R = 135,
        /// <summary>
        /// Unique compound mapping for LIWC 48" Center. Configuration of 1 front & 2 rear, 0-23-47
        /// </summary>
        [Description("Config 2: Center section with 1 front and 2 rear lights")]
        LibertyIIWC48CConfig1F2R = 136,
        /// <summary>
        /// Unique compound mapping for LIWC 48" Center. Configuration of 4 front & 1 rear, 0-23-47
        /// </summary>
        [Description("Config 3: Center section with 4 front and 1 rear lights")]
        LibertyIIWC48CConfig4F1R = 137,
        /// <summary>
        /// Unique compound mapping for LIWC 48" Center. Configuration of 1 front & 1 rear, 0-23-47
        /// </summary>
        [Description("Config 4: Center section with 1 front and 1 rear light")]
        LibertyIIWC48CConfig1F1R = 138,

        /// <summary>
        /// Unique compound mapping for LIWC DSC 54" Center. Configuration of 4 front & 2 rear, 0-23-47
        /// </summary>
        [Description("Config 1: Center section with 4 front and 2 rear lights")]
        LibertyIIWC54DscCConfig4F2R = 140,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 54" Center. Configuration of 1 front & 2 rear, 0-23-47
        /// </summary>
        [Description("Config 2: Center section with 1 front and 2 rear lights")]
        LibertyIIWC54DscCConfig1F2R = 141,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 54" Center. Configuration of 4 front & 1 rear, 0-23-47
        /// </summary>
        [Description("Config 3: Center section with 4 front and 1 rear lights")]
        LibertyIIWC54DscCConfig4F1R = 142,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 54" Center. Configuration of 1 front & 1 rear, 0-23-47
        /// </summary>
        [Description("Config 4: Center section with 1 front and 1 rear light")]
        LibertyIIWC54DscCConfig1F1R = 143,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 48" Center. Configuration of 4 front & 2 rear, 0-23-47
        /// </summary>
        [Description("Config 1: Center section with 4 front and 2 rear lights")]
        LibertyIIWC48DscCConfig4F2R = 145,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 48" Center. Configuration of 1 front & 2 rear, 0-23-47
        /// </summary>
        [Description("Config 2: Center section with 1 front and 2 rear lights")]
        LibertyIIWC48DscCConfig1F2R = 146,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 48" Center. Configuration of 4 front & 1 rear, 0-23-47
        /// </summary>
        [Description("Config 3: Center section with 4 front and 1 rear lights")]
        LibertyIIWC48DscCConfig4F1R = 147,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 48" Center. Configuration of 1 front & 1 rear, 0-23-47
        /// </summary>
        [Description("Config 4: Center section with 1 front and 1 rear light")]
        LibertyIIWC48DscCConfig1F1R = 148,

        /// <summary>
        /// Unique compound mapping for LIWC 54" Trio.
        /// </summary>
        LibertyIIWCTrio54 = 150,
        /// <summary>
        /// Unique compound mapping for LIWC 48" Trio.
        /// </summary>
        LibertyIIWCTrio48 = 151,
        /// <summary>
        /// Unique compound mapping for LIWC 44" Trio.
        /// </summary>
        LibertyIIWCTrio44 = 152,

        /// <summary>
        /// Unique compound mapping for LIWC 54" DSC Trio.
        /// </summary>
        LibertyIIWCTrio54Dsc = 155,
        /// <summary>
        /// Unique compound mapping for LIWC 48" DSC Trio.
        /// </summary>
        LibertyIIWCTrio48Dsc = 156,
        /// <summary>
        /// Unique compound mapping for LIWC 44" DSC Trio.
        /// </summary>
        LibertyIIWCTrio44Dsc = 157,


        /// <summary>
        /// Unique compound mapping for LIWC 54" Trio Center. Configuration of 4 front & 2 rear, 20-31-41
        /// </summary>
        [Description("Config 1: Center section with 4 front and 2 rear lights")]
        LibertyIIWCTrio54CConfig4F2R = 160,
        /// <summary>
        /// Unique compound mapping for LIWC 54" Trio Center. Configuration of 1 front & 2 rear, 20-31-41
        /// </summary>
        [Description("Config 2: Center section with 1 front and 2 rear lights")]
        LibertyIIWCTrio54CConfig1F2R = 161,
        /// <summary>
        /// Unique compound mapping for LIWC 54" Trio Center. Configuration of 4 front & 1 rear, 20-31-41
        /// </summary>
        [Description("Config 3: Center section with 4 front and 1 rear lights")]
        LibertyIIWCTrio54CConfig4F1R = 162,
        /// <summary>
        /// Unique compound mapping for LIWC 54" Trio Center. Configuration of 1 front & 1 rear, 20-31-41
        /// </summary>
        [Description("Config 4: Center section with 1 front and 1 rear light")]
        LibertyIIWCTrio54CConfig1F1R = 163,
        /// <summary>
        /// Unique compound mapping for LIWC 48" Trio Center. Configuration of 4 front & 2 rear, 20-31-41
        /// </summary>
        [Description("Config 1: Center section with 4 front and 2 rear lights")]
        LibertyIIWCTrio48CConfig4F2R = 164,
        /// <summary>
        /// Unique compound mapping for LIWC 48" Trio Center. Configuration of 1 front & 2 rear, 20-31-41
        /// </summary>
        [Description("Config 2: Center section with 1 front and 2 rear lights")]
        LibertyIIWCTrio48CConfig1F2R = 165,
        /// <summary>
        /// Unique compound mapping for LIWC 48" Trio Center. Configuration of 4 front & 1 rear, 20-31-41
        /// </summary>
        [Description("Config 3: Center section with 4 front and 1 rear lights")]
        LibertyIIWCTrio48CConfig4F1R = 166,
        /// <summary>
        /// Unique compound mapping for LIWC 48" Trio Center. Configuration of 1 front & 1 rear, 20-31-41
        /// </summary>
        [Description("Config 4: Center section with 1 front and 1 rear light")]
        LibertyIIWCTrio48CConfig1F1R = 167,

        /// <summary>
        /// Unique compound mapping for LIWC DSC 54" Trio Center. Configuration of 4 front & 2 rear, 20-31-41
        /// </summary>
        [Description("Config 1: Center section with 4 front and 2 rear lights")]
        LibertyIIWCTrio54DscCConfig4F2R = 170,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 54" Trio Center. Configuration of 1 front & 2 rear, 20-31-41
        /// </summary>
        [Description("Config 2: Center section with 1 front and 2 rear lights")]
        LibertyIIWCTrio54DscCConfig1F2R = 171,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 54" Trio Center. Configuration of 4 front & 1 rear, 20-31-41
        /// </summary>
        [Description("Config 3: Center section with 4 front and 1 rear lights")]
        LibertyIIWCTrio54DscCConfig4F1R = 172,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 54" Trio Center. Configuration of 1 front & 1 rear, 20-31-41
        /// </summary>
        [Description("Config 4: Center section with 1 front and 1 rear light")]
        LibertyIIWCTrio54DscCConfig1F1R = 173,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 48" Trio Center. Configuration of 4 front & 2 rear, 20-31-41
        /// </summary>
        [Description("Config 1: Center section with 4 front and 2 rear lights")]
        LibertyIIWCTrio48DscCConfig4F2R = 174,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 48" Trio Center. Configuration of 1 front & 2 rear, 20-31-41
        /// </summary>
        [Description("Config 2: Center section with 1 front and 2 rear lights")]
        LibertyIIWCTrio48DscCConfig1F2R = 175,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 48" Trio Center. Configuration of 4 front & 1 rear, 20-31-41
        /// </summary>
        [Description("Config 3: Center section with 4 front and 1 rear lights")]
        LibertyIIWCTrio48DscCConfig4F1R = 176,
        /// <summary>
        /// Unique compound mapping for LIWC DSC 48" Trio Center. Configuration of 1 front & 1 rear, 20-31-41
        /// </summary>
        [Description("Config 4: Center section with 1 front and 1 rear light")]
        LibertyIIWCTrio48DscCConfig1F1R = 177,

        /// <summary>
        /// LED flasher with no TA or TM, 55" length
        /// </summary>
        InnerEdgeTen = 200,
        /// <summary>
        /// LED flasher with no TA or TM, 49" length
        /// </summary>
        InnerEdgeDuo = 201,

        /// <summary>
        /// Dynamic Port-based device map
        /// </summary>
        BxrMappedSequence = 254,
        /// <summary>
        /// Fallback type used to interact with device maps used by the XCiteComm Explorer
        /// </summary>
        defaultMapping = 255,
        Unknown = defaultMapping,
        UserDefined = BxrMappedSequence,
        InnerEdge = InnerEdgeTen,
        Lb16 = 202,
        BarMapping2 = 210,
        BarMapping4 = 211,
        BarMapping6 = 212,
        BarTrioUpperPorts = BarMapping2,
        BarTrioMiddlePorts = BarMapping4,
        BarTrioLowerPorts = BarMapping6
    } // end PortMappingTableKey
} // end Alrano.IO.Enums namespace
