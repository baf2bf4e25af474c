/*
 * Numbers the accessories from 0 to 111 as a byte and gives each number one display text through
 * its Description attribute. Values 0 to 21 each carry several member names that all repeat the
 * same description, while 22 to 111 have a single name each. Aliases are equal values, so code
 * that compares, parses or casts sees one accessory whichever alias it uses. Each description text
 * belongs to just one value.
 */
using System.ComponentModel;

namespace Alrano.IO.Enums
{
    /// <summary>
    /// Accessories a controller can carry; the number is stored as the first byte of an accessory's data. Names the programs use for one accessory are aliases of one value.
    /// </summary>
    public enum AccessoryId : byte
    {
        /// <summary>
        /// None is 0, the default of the enum and of a byte, so a zero first data byte reads as
        /// None and equally as Empty.
        /// </summary>
        [Description("None")]
        None = 0,
        /// <summary>
        /// Empty == None is true; because the two share a value, case labels for both in one switch
        /// will not compile, and turning the value into a name gives only one of them.
        /// </summary>
        [Description("None")]
        Empty = None,
        // Expansion modules (ExpansionModule takes only these two).
        [Description("Expansion Module 8 Outputs")]
        ExpansionModuleEightOutputs = 1,
        /// <summary>
        /// Seven names share value 1 and seven share value 2; parsing any of these names yields the
        /// same number, and Enum.GetNames still lists every alias.
        /// </summary>
        [Description("Expansion Module 8 Outputs")]
        DualInputModuleClosed = ExpansionModuleEightOutputs,
        [Description("Expansion Module 8 Outputs")]
        FourFiftySignal = ExpansionModuleEightOutputs,
        [Description("Expansion Module 8 Outputs")]
        FourPosition = ExpansionModuleEightOutputs,
        /// <summary>
        /// Output_2 is value 1 and Output_3 is value 2, so the digit in these names is not the
        /// value.
        /// </summary>
        [Description("Expansion Module 8 Outputs")]
        Output_2 = ExpansionModuleEightOutputs,
        [Description("Expansion Module 8 Outputs")]
        Interface = ExpansionModuleEightOutputs,
        /// <summary>
        /// IntegratedFlasherModuleComposite7Channel is 1, the 8Channel name is 2 and
        /// IntegratedFlasherModule15Channel is 4; these flasher names follow their group's value,
        /// not their channel count.
        /// </summary>
        [Description("Expansion Module 8 Outputs")]
        IntegratedFlasherModuleComposite7Channel = ExpansionModuleEightOutputs,
        [Description("Expansion Module 16 Outputs")]
        ExpansionModuleSixteenOutputs = 2,
        [Description("Expansion Module 16 Outputs")]
        DualInputModuleOpen = ExpansionModuleSixteenOutputs,
        /// <summary>
        /// ExpansionModule, the general-looking name, is value 2, the 16-output module, not value
        /// 1.
        /// </summary>
        [Description("Expansion Module 16 Outputs")]
        ExpansionModule = ExpansionModuleSixteenOutputs,
        [Description("Expansion Module 16 Outputs")]
        SixteenPosition = ExpansionModuleSixteenOutputs,
        [Description("Expansion Module 16 Outputs")]
        Output_3 = ExpansionModuleSixteenOutputs,
        [Description("Expansion Module 16 Outputs")]
        Interconnect = ExpansionModuleSixteenOutputs,
        [Description("Expansion Module 16 Outputs")]
        IntegratedFlasherModuleComposite8Channel = ExpansionModuleSixteenOutputs,
        // Inner edge layouts (InnerEdge takes only these nineteen).
        [Description("Inner Edge Forward Low Profile")]
        InnerEdgeForwardLowProfileThreeLed = 3,
        /// <summary>
        /// InnerEdge and ArrowLight are 3, but ArrowLightFirmwareOnly is 5; a name with
        /// FirmwareOnly added is a separate value, e.g. DataPort is 4 and DataPortFirmwareOnly is
        /// 6.
        /// </summary>
        [Description("Inner Edge Forward Low Profile")]
        InnerEdge = InnerEdgeForwardLowProfileThreeLed,
        [Description("Inner Edge Forward Low Profile")]
        ArrowLight = InnerEdgeForwardLowProfileThreeLed,
        [Description("Inner Edge Forward Low Profile")]
        IonEdge = InnerEdgeForwardLowProfileThreeLed,
        [Description("Inner Edge Forward Low Profile")]
        Zx5 = InnerEdgeForwardLowProfileThreeLed,
        /// <summary>
        /// Value 4 has four names, values 3, 5 and 6 have five, and 7 to 15 have four each, every
        /// set sharing one description.
        /// </summary>
        [Description("Inner Edge Forward Ten Lamp TIR3")]
        InnerEdgeForwardTenLampTirThree = 4,
        [Description("Inner Edge Forward Ten Lamp TIR3")]
        DataPort = InnerEdgeForwardTenLampTirThree,
        [Description("Inner Edge Forward Ten Lamp TIR3")]
        IntegratedFlasherModule15Channel = InnerEdgeForwardTenLampTirThree,
        [Description("Inner Edge Forward Ten Lamp TIR3")]
        XlpSolo = InnerEdgeForwardTenLampTirThree,
        [Description("Inner Edge XLP Duo 12")]
        InnerEdgeXLPDuoLed = 5,
        [Description("Inner Edge XLP Duo 12")]
        XLP_DUO_12 = InnerEdgeXLPDuoLed,
        [Description("Inner Edge XLP Duo 12")]
        XlpDuoSedanUpper = InnerEdgeXLPDuoLed,
        [Description("Inner Edge XLP Duo 12")]
        ArrowLightFirmwareOnly = InnerEdgeXLPDuoLed,
        /// <summary>
        /// Broadcaster is 5 and BroadcasterLite is 6: two values with two descriptions.
        /// </summary>
        [Description("Inner Edge XLP Duo 12")]
        Broadcaster = InnerEdgeXLPDuoLed,
        [Description("Inner Edge XLP Duo 6P")]
        InnerEdgeXLPDuoLedDriver = 6,
        [Description("Inner Edge XLP Duo 6P")]
        XLP_DUO_6P = InnerEdgeXLPDuoLedDriver,
        [Description("Inner Edge XLP Duo 6P")]
        XlpDuoSuv = InnerEdgeXLPDuoLedDriver,
        [Description("Inner Edge XLP Duo 6P")]
        DataPortFirmwareOnly = InnerEdgeXLPDuoLedDriver,
        [Description("Inner Edge XLP Duo 6P")]
        BroadcasterLite = InnerEdgeXLPDuoLedDriver,
        [Description("Inner Edge XLP Duo 6P Low Beam")]
        InnerEdgeXLPDuoLedPassenger = 7,
        [Description("Inner Edge XLP Duo 6P Low Beam")]
        XLP_DUO_6P_Low_Beam = InnerEdgeXLPDuoLedPassenger,
        /// <summary>
        /// NoSpeakerModel is 7, an inner edge value, while SpeakerModel is 22 with its own
        /// description; the two names are not tied by value.
        /// </summary>
        [Description("Inner Edge XLP Duo 6P Low Beam")]
        NoSpeakerModel = InnerEdgeXLPDuoLedPassenger,
        [Description("Inner Edge XLP Duo 6P Low Beam")]
        Lancer = InnerEdgeXLPDuoLedPassenger,
        [Description("RTX Solo 10 Lower")]
        RTXInnerEdgeSoloLed10Lower = 8,
        [Description("RTX Solo 10 Lower")]
        RtxSoloUpperSuv10 = RTXInnerEdgeSoloLed10Lower,
        [Description("RTX Solo 10 Lower")]
        RTX_SOLO_10_Sedan_Lower = RTXInnerEdgeSoloLed10Lower,
        /// <summary>
        /// From 8 to 15 the fourth name of each value runs FourInputDataPort at 8, its FirmwareOnly
        /// form at 9, FourInputNonDataPort at 10 and its FirmwareOnly form at 11, then the same for
        /// FiveInput at 12 to 15, so each FirmwareOnly name is one above its plain form.
        /// </summary>
        [Description("RTX Solo 10 Lower")]
        FourInputDataPort = RTXInnerEdgeSoloLed10Lower,
        [Description("RTX Solo 8 Upper")]
        RTXInnerEdgeSoloLed8aUpper = 9,
        [Description("RTX Solo 8 Upper")]
        RtxSoloUpperSedan8 = RTXInnerEdgeSoloLed8aUpper,
        [Description("RTX Solo 8 Upper")]
        RTX_SOLO_8_8_SUV_Upper = RTXInnerEdgeSoloLed8aUpper,
        [Description("RTX Solo 8 Upper")]
        FourInputDataPortFirmwareOnly = RTXInnerEdgeSoloLed8aUpper,
        /// <summary>
        /// The 8a members (9, 10) carry the RTX Solo 8 descriptions and the 8b members (11, 12) the
        /// RTX Solo 8/6 ones, so the letter, not the digit, tells them apart.
        /// </summary>
        [Description("RTX Solo 8 Lower")]
        RTXInnerEdgeSoloLed8aLower = 10,
        [Description("RTX Solo 8 Lower")]
        RtxSoloLowerSuv8 = RTXInnerEdgeSoloLed8aLower,
        [Description("RTX Solo 8 Lower")]
        RTX_SOLO_8_8_Sedan_Lower = RTXInnerEdgeSoloLed8aLower,
        [Description("RTX Solo 8 Lower")]
        FourInputNonDataPort = RTXInnerEdgeSoloLed8aLower,
        [Description("RTX Solo 8/6 Upper")]
        RTXInnerEdgeSoloLed8bUpper = 11,
        [Description("RTX Solo 8/6 Upper")]
        RtxSoloUpperSedan86 = RTXInnerEdgeSoloLed8bUpper,
        [Description("RTX Solo 8/6 Upper")]
        RTX_SOLO_8_6_SUV_Upper = RTXInnerEdgeSoloLed8bUpper,
        [Description("RTX Solo 8/6 Upper")]
        FourInputNonDataPortFirmwareOnly = RTXInnerEdgeSoloLed8bUpper,
        [Description("RTX Solo 8/6 Lower")]
        RTXInnerEdgeSoloLed8bLower = 12,
        [Description("RTX Solo 8/6 Lower")]
        RtxSoloLowerSuv86 = RTXInnerEdgeSoloLed8bLower,
        [Description("RTX Solo 8/6 Lower")]
        RTX_SOLO_8_6_Sedan_Lower = RTXInnerEdgeSoloLed8bLower,
        [Description("RTX Solo 8/6 Lower")]
        FiveInputDataPort = RTXInnerEdgeSoloLed8bLower,
        [Description("RTX Solo 6 Upper")]
        RTXInnerEdgeSoloLed6Upper = 13,
        [Description("RTX Solo 6 Upper")]
        RtxSoloUpperSedan6 = RTXInnerEdgeSoloLed6Upper,
        [Description("RTX Solo 6 Upper")]
        RTX_SOLO_6_6_SUV_Upper = RTXInnerEdgeSoloLed6Upper,
        [Description("RTX Solo 6 Upper")]
        FiveInputDataPortFirmwareOnly = RTXInnerEdgeSoloLed6Upper,
        [Description("RTX Solo 6 Lower")]
        RTXInnerEdgeSoloLed6Lower = 14,
        [Description("RTX Solo 6 Lower")]
        RtxSoloLowerSuv6 = RTXInnerEdgeSoloLed6Lower,
        [Description("RTX Solo 6 Lower")]
        RTX_SOLO_6_6_Sedan_Lower = RTXInnerEdgeSoloLed6Lower,
        [Description("RTX Solo 6 Lower")]
        FiveInputNonDataPort = RTXInnerEdgeSoloLed6Lower,
        /// <summary>
        /// Duo values mirror the Solo run at an offset of seven: Solo 10 Lower is 8 and Duo 10
        /// Lower is 15; Solo 6 Lower is 14 and Duo 6 Lower is 21.
        /// </summary>
        [Description("RTX Duo 10 Lower")]
        RTXInnerEdgeDuoLed10Lower = 15,
        [Description("RTX Duo 10 Lower")]
        RtxDuoUpperSuv10 = RTXInnerEdgeDuoLed10Lower,
        [Description("RTX Duo 10 Lower")]
        RTX_DUO_10_Sedan_Lower = RTXInnerEdgeDuoLed10Lower,
        [Description("RTX Duo 10 Lower")]
        FiveInputNonDataPortFirmwareOnly = RTXInnerEdgeDuoLed10Lower,
        /// <summary>
        /// From 16 to 21 each value has three names, with no DataPort-style fourth name.
        /// </summary>
        [Description("RTX Duo 8 Upper")]
        RTXInnerEdgeDuoLed8aUpper = 16,
        [Description("RTX Duo 8 Upper")]
        RtxDuoUpperSedan8 = RTXInnerEdgeDuoLed8aUpper,
        [Description("RTX Duo 8 Upper")]
        RTX_DUO_8_8_SUV_Upper = RTXInnerEdgeDuoLed8aUpper,
        [Description("RTX Duo 8 Lower")]
        RTXInnerEdgeDuoLed8aLower = 17,
        [Description("RTX Duo 8 Lower")]
        RtxDuoLowerSuv8 = RTXInnerEdgeDuoLed8aLower,
        [Description("RTX Duo 8 Lower")]
        RTX_DUO_8_8_Sedan_Lower = RTXInnerEdgeDuoLed8aLower,
        [Description("RTX Duo 8/6 Upper")]
        RTXInnerEdgeDuoLed8bUpper = 18,
        [Description("RTX Duo 8/6 Upper")]
        RtxDuoUpperSedan86 = RTXInnerEdgeDuoLed8bUpper,
        [Description("RTX Duo 8/6 Upper")]
        RTX_DUO_8_6_SUV_Upper = RTXInnerEdgeDuoLed8bUpper,
        [Description("RTX Duo 8/6 Lower")]
        RTXInnerEdgeDuoLed8bLower = 19,
        [Description("RTX Duo 8/6 Lower")]
        RtxDuoLowerSuv86 = RTXInnerEdgeDuoLed8bLower,
        [Description("RTX Duo 8/6 Lower")]
        RTX_DUO_8_6_Sedan_Lower = RTXInnerEdgeDuoLed8bLower,
        [Description("RTX Duo 6 Upper")]
        RTXInnerEdgeDuoLed6Upper = 20,
        [Description("RTX Duo 6 Upper")]
        RtxDuoUpperSedan6 = RTXInnerEdgeDuoLed6Upper,
        [Description("RTX Duo 6 Upper")]
        RTX_DUO_6_6_SUV_Upper = RTXInnerEdgeDuoLed6Upper,
        /// <summary>
        /// RTXInnerEdgeDuoLed6Lower at 21 closes the inner edge values 3 to 21, so a range test of
        /// 3 &lt;= value &lt;= 21 matches every inner edge alias and nothing else.
        /// </summary>
        [Description("RTX Duo 6 Lower")]
        RTXInnerEdgeDuoLed6Lower = 21,
        [Description("RTX Duo 6 Lower")]
        RtxDuoLowerSuv6 = RTXInnerEdgeDuoLed6Lower,
        [Description("RTX Duo 6 Lower")]
        RTX_DUO_6_6_Sedan_Lower = RTXInnerEdgeDuoLed6Lower,
        // Accessories of their own.
        [Description("Speaker Model")]
        SpeakerModel = 22,
        /// <summary>
        /// From SpeakerModel at 22 to the end, every member has a value of its own, running without
        /// a gap to 111, so each name here is the only name for its number.
        /// </summary>
        [Description("Control Unit Power")]
        ControlUnitPower = 23,
        [Description("Govelette")]
        Govelette = 24,
        [Description("HIWLK Classic")]
        HiIntensityWarningLightingKitClassic = 25,
        [Description("HIWLK Protector")]
        HiIntensityWarningLightingKitProtector = 26,
        [Description("Lightbar Expansion Module")]
        LightbarExpansionModule = 27,
        [Description("Blitz Expansion Module")]
        BlitzExpansionModule = 28,
        /// <summary>
        /// ExpansionModuleIn (29) and ExpansionModuleOut (30) are separate from the expansion
        /// modules at 1 and 2 and from LightbarExpansionModule (27) and BlitzExpansionModule (28).
        /// </summary>
        [Description("Expansion Module In")]
        ExpansionModuleIn = 29,
        [Description("Expansion Module Out")]
        ExpansionModuleOut = 30,
        [Description("Input And Horn Steady Burn")]
        InputAndHornSteadyBurn = 31,
        [Description("MTBP 8 Out")]
        Mtbp8Out = 32,
        [Description("Bug Zapper")]
        BugZapper = 33,
        [Description("Council Concept")]
        CouncilConcept = 34,
        [Description("Ranex SC")]
        RanexSC = 35,
        [Description("Small V-Split")]
        SmallVsplit = 36,
        /// <summary>
        /// From 37 to 48, each split entry has a WithFlasher form one above its plain form, e.g.
        /// DualSplitCalf is 37 and DualSplitCalfWithFlasher is 38.
        /// </summary>
        [Description("Dual Split Calf")]
        DualSplitCalf = 37,
        [Description("Dual Split Calf With Flasher")]
        DualSplitCalfWithFlasher = 38,
        [Description("Dual Split Low Profile")]
        DualSplitLowProfile = 39,
        [Description("Dual Split Low Profile With Flasher")]
        DualSplitLowProfileWithFlasher = 40,
        [Description("Dual Split Standard")]
        DualSplitStandard = 41,
        [Description("Dual Split Standard With Flasher")]
        DualSplitStandardWithFlasher = 42,
        [Description("Tri Split Calf")]
        TriSplitCalf = 43,
        [Description("Tri Split Calf With Flasher")]
        TriSplitCalfWithFlasher = 44,
        [Description("Tri Split Low Profile")]
        TriSplitLowProfile = 45,
        [Description("Tri Split Low Profile With Flasher")]
        TriSplitLowProfileWithFlasher = 46,
        [Description("Tri Split Standard")]
        TriSplitStandard = 47,
        [Description("Tri Split Standard With Flasher")]
        TriSplitStandardWithFlasher = 48,
        [Description("TriFire")]
        TriFire = 49,
        [Description("TriView")]
        TriView = 50,
        [Description("Viper")]
        Viper = 51,
        [Description("Viper Grande")]
        ViperGrande = 52,
        [Description("PowerView")]
        PowerView = 53,
        [Description("VersaView 1")]
        VersaView1 = 54,
        [Description("VersaView 2")]
        VersaView2 = 55,
        [Description("Venom")]
        Venom = 56,
        [Description("Venom EE")]
        VenomEE = 57,
        [Description("VForce 45")]
        VForce45 = 58,
        /// <summary>
        /// VForce 45 and VForce 45E, like Venom and Venom EE, differ only by a suffix, so matching
        /// a description by its start would reach the wrong value.
        /// </summary>
        [Description("VForce 45E")]
        VForce45E = 59,
        [Description("Vertex Beacon")]
        VertexBeacon = 60,
        [Description("Vertex Nova")]
        VertexNova = 61,
        [Description("MaxNova")]
        MaxNova = 62,
        [Description("MaxView")]
        MaxView = 63,
        [Description("NovaView 1")]
        NovaView1 = 64,
        [Description("NovaView 2")]
        NovaView2 = 65,
        [Description("Light Box Protector")]
        LightBoxProtector = 66,
        [Description("LED Modules")]
        LedModules = 67,
        [Description("Synchronize LEDs")]
        SynchronizeLeds = 68,
        /// <summary>
        /// FullPortRearInnerEdge and the other rear inner edge values run from 69 to 75, outside 3
        /// to 21, so a test for the inner edge range does not include them.
        /// </summary>
        [Description("Full Port Rear Inner Edge")]
        FullPortRearInnerEdge = 69,
        [Description("Dual Port Rear Inner Edge")]
        DualPortRearInnerEdge = 70,
        [Description("Rear Inner Edge Light")]
        RearInnerEdgeLight = 71,
        [Description("Rear Inner Edge 6 Lamp Duo And Aux 2O")]
        RearInnerEdgeSixLampDuoAndAuxiliary2OWithOutput5Lights = 72,
        [Description("Rear Inner Edge 6 Lamp Duo And 2 Way LED")]
        RearInnerEdgeSixLampDuoAndTwoWayLed = 73,
        [Description("Rear Inner Edge 6 Lamp Duo And 2 Way LED Flasher")]
        RearInnerEdgeSixLampDuoAndTwoWayLedFlasherTthreeOrTrooper = 74,
        [Description("Rear Inner Edge 6 Lamp Duo And 2 Way LED High")]
        RearInnerEdgeSixLampDuoAndTwoWayLedHigh = 75,
        [Description("Aux 2O With Output 5 Lights 2 Way")]
        Auxiliary2OWithOutput5LightsUs2Way = 76,
        [Description("Aux 2O With Output 5 Lights 2 Way And 2 Way LED")]
        Auxiliary2OWithOutput5LightsUs2WayAndTwoWayLed = 77,
        [Description("Aux 2O 2 Way LED Flasher")]
        Auxiliary2OWithOutput5LightsUs2WayAndTwoWayLedFlasherTthreeOrTrooper = 78,
        /// <summary>
        /// Descriptions here are shorter than the names;
        /// Auxiliary2OWithOutput5LightsUs2WayAndTwoWayLedHigh at 79 reads Aux 2O 2 Way LED High, so
        /// a description cannot be rebuilt from its name.
        /// </summary>
        [Description("Aux 2O 2 Way LED High")]
        Auxiliary2OWithOutput5LightsUs2WayAndTwoWayLedHigh = 79,
        [Description("Aux 360 Lights Unit")]
        Auxiliary360OrClearwaterLightsUnit = 80,
        [Description("2 Way LED")]
        TwoWayLed = 81,
        [Description("2 Way LED Flasher")]
        TwoWayLedFlasherTthreeOrTrooper = 82,
        [Description("2 Way LED High")]
        TwoWayLedHigh = 83,
        /// <summary>
        /// CorneringLight_A and CorneringLight_B keep the underscore in the name; only the
        /// Description has the spaced form.
        /// </summary>
        [Description("Cornering Light A")]
        CorneringLight_A = 84,
        [Description("Cornering Light B")]
        CorneringLight_B = 85,
        [Description("Elite Expansion Fixed")]
        EliteExpansionFixed = 86,
        [Description("Elite Expansion Large")]
        EliteExpansionLarge = 87,
        [Description("Elite Expansion Mid")]
        EliteExpansionMid = 88,
        [Description("Elite Expansion Peroneal")]
        EliteExpansionPeroneal = 89,
        /// <summary>
        /// The Elite expansion values run from 86 to 89, and their plain counterparts run from 90
        /// to 92 with no plain Mid, so the offset is 4 for Fixed and Large but 3 for Peroneal.
        /// </summary>
        [Description("Expansion Fixed")]
        ExpansionFixed = 90,
        [Description("Expansion Large")]
        ExpansionLarge = 91,
        [Description("Expansion Peroneal")]
        ExpansionPeroneal = 92,
        /// <summary>
        /// The Innredge names are spelled as they stand while their descriptions read Inner Edge,
        /// so a search of member names for InnerEdge misses 93 to 111.
        /// </summary>
        [Description("Inner Edge 1 NS")]
        Innredge_1_NS = 93,
        /// <summary>
        /// Innredge_1_NS_n is 93 + n for n from 1 to 15, so Innredge_1_NS_15 is 108; Innredge_1_NS
        /// itself is 93.
        /// </summary>
        [Description("Inner Edge 1 NS 1")]
        Innredge_1_NS_1 = 94,
        [Description("Inner Edge 1 NS 2")]
        Innredge_1_NS_2 = 95,
        [Description("Inner Edge 1 NS 3")]
        Innredge_1_NS_3 = 96,
        [Description("Inner Edge 1 NS 4")]
        Innredge_1_NS_4 = 97,
        [Description("Inner Edge 1 NS 5")]
        Innredge_1_NS_5 = 98,
        [Description("Inner Edge 1 NS 6")]
        Innredge_1_NS_6 = 99,
        [Description("Inner Edge 1 NS 7")]
        Innredge_1_NS_7 = 100,
        [Description("Inner Edge 1 NS 8")]
        Innredge_1_NS_8 = 101,
        [Description("Inner Edge 1 NS 9")]
        Innredge_1_NS_9 = 102,
        [Description("Inner Edge 1 NS 10")]
        Innredge_1_NS_10 = 103,
        [Description("Inner Edge 1 NS 11")]
        Innredge_1_NS_11 = 104,
        [Description("Inner Edge 1 NS 12")]
        Innredge_1_NS_12 = 105,
        [Description("Inner Edge 1 NS 13")]
        Innredge_1_NS_13 = 106,
        [Description("Inner Edge 1 NS 14")]
        Innredge_1_NS_14 = 107,
        [Description("Inner Edge 1 NS 15")]
        Innredge_1_NS_15 = 108,
        [Description("Inner Edge 1 NW")]
        Innredge_1_NW = 109,
        [Description("Inner Edge 2 NS")]
        Innredge_2_NS = 110,
        /// <summary>
        /// Innredge_2_NW at 111 is the highest value; a byte from 112 to 255 cast to AccessoryId
        /// has no name and no description.
        /// </summary>
        [Description("Inner Edge 2 NW")]
        Innredge_2_NW = 111
    }
}
