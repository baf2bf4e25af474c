/*
 * Gives each flash pattern a numeric ID and, through DescriptionAttribute, the display text for
 * code that reads it. The IDs form three groups: 0 to 66 without gaps, a sparse band from 74 to
 * 143 holding Microburst, Flimflam and the zigzag family, and 144 to 279 without gaps except 255,
 * which is None. Several names are aliases that share a value, so they compare equal and cannot be
 * told apart once stored. Entries are not declared in numeric order, so anything listing them
 * through Enum.GetValues sees them sorted by value, not in the order written.
 */
using System;
using System.ComponentModel;

namespace Alrano.IO.Enums
{
    /// <summary>
    /// The underlying type is int. IDs reach 279, which would not fit in a byte.
    /// default(FlashPatternId) is 0, which is Off and not None, so an unset field reads as Off.
    /// </summary>
    public enum FlashPatternId
    {
        /// <summary>
        /// None is 0xFF, that is 255, which falls between CASF75ZZ8 (254) and CF75ZZ1 (256), so no
        /// pattern uses that number; Empty further down is another name for it.
        /// </summary>
        [Description("None")]
        None = 0xFF,
        /// <summary>
        /// Off holds 0, and Disabled and NoPattern share that value. .NET does not fix which name
        /// ToString or Enum.GetName returns for a shared value, so the text for 0 may be any of the
        /// three names.
        /// </summary>
        [Description("Off")]
        Off = 0,
        [Description("On")]
        On = 1,
        /// <summary>
        /// From here to CASignalAlert120 the values run 2 to 63 with no gaps. Giving a new name one
        /// of these numbers makes it an alias of the existing pattern rather than a new pattern.
        /// </summary>
        [Description("Signal Alert 75")]
        SignalAlert75 = 2,
        [Description("Single Flash 75")]
        SingleFlash75 = 3,
        [Description("Single Flash 150")]
        SingleFlash150 = 4,
        [Description("Single Flash 300")]
        SingleFlash300 = 5,
        [Description("Double Flash 75")]
        DoubleFlash75 = 6,
        [Description("Double Flash 150")]
        DoubleFlash150 = 7,
        [Description("Comet Flash 75")]
        CometFlash75 = 8,
        [Description("Moduflash 75")]
        ModuFlash75 = 9,
        [Description("Moduflash 150")]
        ModuFlash150 = 10,
        [Description("Modulflash 60F")]
        ModuFlash60F = 11,
        [Description("Signal Alert 60")]
        SignalAlert60 = 12,
        [Description("Signal Alert 90")]
        SignalAlert90 = 13,
        [Description("Comet Flash 60")]
        CometFlash60 = 14,
        [Description("Comet Flash 90")]
        CometFlash90 = 15,
        [Description("Single Flash 60")]
        SingleFlash60 = 16,
        [Description("Single Flash 90")]
        SingleFlash90 = 17,
        [Description("Single Flash 120")]
        SingleFlash120 = 18,
        [Description("Double Flash 60")]
        DoubleFlash60 = 19,
        [Description("Double Flash 90")]
        DoubleFlash90 = 20,
        [Description("Double Flash 120")]
        DoubleFlash120 = 21,
        [Description("Ping Pong")]
        PingPong = 22,
        [Description("Long Flash 125")]
        LongFlash75 = 23,
        /// <summary>
        /// IDs 24 to 31 form a two-by-four grid. IDs 24 to 27 carry the first 60 and 28 to 31 the
        /// first 90, and within each block the second number steps 60, 75, 90, 120. Example:
        /// Catf90Casf120 is 28 + 3 = 31.
        /// </summary>
        [Description("CA T.F. 60, CA S.F. 60")]
        Catf60Casf60 = 24,
        [Description("CA T.F. 60, CA S.F. 75")]
        Catf60Casf75 = 25,
        [Description("CA T.F. 60, CA S.F. 90")]
        Catf60Casf90 = 26,
        [Description("CA T.F. 60, CA S.F. 120")]
        Catf60Casf120 = 27,
        [Description("CA T.F. 90, CA S.F. 60")]
        Catf90Casf60 = 28,
        [Description("CA T.F. 90, CA S.F. 75")]
        Catf90Casf75 = 29,
        [Description("CA T.F. 90, CA S.F. 90")]
        Catf90Casf90 = 30,
        [Description("CA T.F. 90, CA S.F. 120")]
        Catf90Casf120 = 31,
        [Description("Action Flash")]
        ActionFlash = 32,
        [Description("Action Scan")]
        ActionScan = 33,
        [Description("Brake Alert")]
        BrakeAlert = 34,
        [Description("Long Double Flash 75")]
        LongDoubleFlash75 = 35,
        [Description("Single Flash 75, 150")]
        SingleFlash75150 = 36,
        /// <summary>
        /// IDs 37 to 40 repeat the 60, 75, 90, 120 order of the block at 24, so Cadf60Casf90 is 37
        /// + 2 = 39.
        /// </summary>
        [Description("CA D.F. 60, CA S.F. 60")]
        Cadf60Casf60 = 37,
        [Description("CA D.F. 60, CA S.F. 75")]
        Cadf60Casf75 = 38,
        [Description("CA D.F. 60, CA S.F. 90")]
        Cadf60Casf90 = 39,
        [Description("CA D.F. 60, CA S.F. 120")]
        Cadf60Casf120 = 40,
        [Description("ECE Single Flash 125")]
        EceSingleFlash125 = 41,
        [Description("ECE Double Flash 125")]
        EceDoubleFlash125 = 42,
        [Description("ECE Single Flash 125, ECE Double Flash 125")]
        EceSingleDoubleFlash125 = 43,
        /// <summary>
        /// The digits in these four names do not follow their values: 44 is 1, 45 is 4, 46 is 3 and
        /// 47 is 2. Code that maps a number to one of them must go by the names, not by arithmetic
        /// from 44.
        /// </summary>
        [Description("CA Action 1")]
        CAAction1 = 44,
        [Description("CA Action 4")]
        CAAction4 = 45,
        [Description("CA Action 3")]
        CAAction3 = 46,
        [Description("CA Action 2")]
        CAAction2 = 47,
        /// <summary>
        /// IDs 48 to 63 are four families of four (Single, Double, Triple and Signal Alert), each
        /// stepping 60, 75, 90, 120. The family is (id - 48) / 4 and the step is (id - 48) % 4; for
        /// CATripleFlash90, 58 - 48 = 10 gives family 2 and step 2.
        /// </summary>
        [Description("CA Single Flash 60")]
        CASingleFlash60 = 48,
        [Description("CA Single Flash 75")]
        CASingleFlash75 = 49,
        [Description("CA Single Flash 90")]
        CASingleFlash90 = 50,
        [Description("CA Single Flash 120")]
        CASingleFlash120 = 51,
        [Description("CA Double Flash 60")]
        CADoubleFlash60 = 52,
        [Description("CA Double Flash 75")]
        CADoubleFlash75 = 53,
        [Description("CA Double Flash 90")]
        CADoubleFlash90 = 54,
        [Description("CA Double Flash 120")]
        CADoubleFlash120 = 55,
        [Description("CA Triple Flash 60")]
        CATripleFlash60 = 56,
        [Description("CA Triple Flash 75")]
        CATripleFlash75 = 57,
        [Description("CA Triple Flash 90")]
        CATripleFlash90 = 58,
        [Description("CA Triple Flash 120")]
        CATripleFlash120 = 59,
        [Description("CA Signal Alert 60")]
        CASignalAlert60 = 60,
        [Description("CA Signal Alert 75")]
        CASignalAlert75 = 61,
        [Description("CA Signal Alert 90")]
        CASignalAlert90 = 62,
        [Description("CA Signal Alert 120")]
        CASignalAlert120 = 63,
        /// <summary>
        /// Numbering jumps from 63 to 144 here. Of 64 to 143, only 64 to 66 and the zigzag entries
        /// near the end have names, so casting a number such as 70 gives a value that
        /// Enum.IsDefined rejects.
        /// </summary>
        [Description("Ultra Scan 1")]
        UltraScan1 = 144,
        [Description("Ultra Scan 2")]
        UltraScan2 = 145,
        [Description("Ultra Scan 3")]
        UltraScan3 = 146,
        [Description("Ultra Scan 4")]
        UltraScan4 = 147,
        [Description("Random")]
        Random = 148,
        [Description("Random Blast")]
        RandomBlast = 149,
        [Description("CA Ultra 1")]
        CAUltra1 = 150,
        [Description("CA Ultra 2")]
        CAUltra2 = 151,
        [Description("CA Ultra 3")]
        CAUltra3 = 152,
        [Description("CA Ultra 4")]
        CAUltra4 = 153,
        [Description("CA Ultra Scan 1")]
        CASingleUltraScan1 = 154,
        [Description("CA Ultra Scan 2")]
        CASingleUltraScan2 = 155,
        [Description("CA Ultra Scan 3")]
        CASingleUltraScan3 = 156,
        [Description("CA Ultra Scan 4")]
        CASingleUltraScan4 = 157,
        [Description("CA Bar 1")]
        CABar1 = 158,
        [Description("CA Bar 2")]
        CABar2 = 159,
        [Description("CA Bar 3")]
        CABar3 = 160,
        [Description("CA Bar 4")]
        CABar4 = 161,
        [Description("Steady Flash")]
        SteadyFlash = 162,
        /// <summary>
        /// IDs 163 to 186 are three blocks of eight: plain Duo Ultra, then Lower from 171, then
        /// Upper from 179, each numbered 1 to 8. IDs 187 to 210 repeat that layout for Single Duo
        /// Ultra. Example: CADuoUltraUpper3 is 179 + 2 = 181.
        /// </summary>
        [Description("CA Duo Ultra 1")]
        CADuoUltra1 = 163,
        [Description("CA Duo Ultra 2")]
        CADuoUltra2 = 164,
        [Description("CA Duo Ultra 3")]
        CADuoUltra3 = 165,
        [Description("CA Duo Ultra 4")]
        CADuoUltra4 = 166,
        [Description("CA Duo Ultra 5")]
        CADuoUltra5 = 167,
        [Description("CA Duo Ultra 6")]
        CADuoUltra6 = 168,
        [Description("CA Duo Ultra 7")]
        CADuoUltra7 = 169,
        [Description("CA Duo Ultra 8")]
        CADuoUltra8 = 170,
        [Description("CA Duo Ultra Lower 1")]
        CADuoUltraLower1 = 171,
        [Description("CA Duo Ultra Lower 2")]
        CADuoUltraLower2 = 172,
        [Description("CA Duo Ultra Lower 3")]
        CADuoUltraLower3 = 173,
        [Description("CA Duo Ultra Lower 4")]
        CADuoUltraLower4 = 174,
        [Description("CA Duo Ultra Lower 5")]
        CADuoUltraLower5 = 175,
        [Description("CA Duo Ultra Lower 6")]
        CADuoUltraLower6 = 176,
        [Description("CA Duo Ultra Lower 7")]
        CADuoUltraLower7 = 177,
        [Description("CA Duo Ultra Lower 8")]
        CADuoUltraLower8 = 178,
        [Description("CA Duo Ultra Upper 1")]
        CADuoUltraUpper1 = 179,
        [Description("CA Duo Ultra Upper 2")]
        CADuoUltraUpper2 = 180,
        [Description("CA Duo Ultra Upper 3")]
        CADuoUltraUpper3 = 181,
        [Description("CA Duo Ultra Upper 4")]
        CADuoUltraUpper4 = 182,
        [Description("CA Duo Ultra Upper 5")]
        CADuoUltraUpper5 = 183,
        [Description("CA Duo Ultra Upper 6")]
        CADuoUltraUpper6 = 184,
        [Description("CA Duo Ultra Upper 7")]
        CADuoUltraUpper7 = 185,
        [Description("CA Duo Ultra Upper 8")]
        CADuoUltraUpper8 = 186,
        [Description("CA Single Duo Ultra 1")]
        CASingleDuoUltra1 = 187,
        [Description("CA Single Duo Ultra 2")]
        CASingleDuoUltra2 = 188,
        [Description("CA Single Duo Ultra 3")]
        CASingleDuoUltra3 = 189,
        [Description("CA Single Duo Ultra 4")]
        CASingleDuoUltra4 = 190,
        [Description("CA Single Duo Ultra 5")]
        CASingleDuoUltra5 = 191,
        [Description("CA Single Duo Ultra 6")]
        CASingleDuoUltra6 = 192,
        [Description("CA Single Duo Ultra 7")]
        CASingleDuoUltra7 = 193,
        [Description("CA Single Duo Ultra 8")]
        CASingleDuoUltra8 = 194,
        [Description("CA Single Duo Ultra Lower 1")]
        CASingleDuoUltraLower1 = 195,
        [Description("CA Single Duo Ultra Lower 2")]
        CASingleDuoUltraLower2 = 196,
        [Description("CA Single Duo Ultra Lower 3")]
        CASingleDuoUltraLower3 = 197,
        [Description("CA Single Duo Ultra Lower 4")]
        CASingleDuoUltraLower4 = 198,
        [Description("CA Single Duo Ultra Lower 5")]
        CASingleDuoUltraLower5 = 199,
        [Description("CA Single Duo Ultra Lower 6")]
        CASingleDuoUltraLower6 = 200,
        [Description("CA Single Duo Ultra Lower 7")]
        CASingleDuoUltraLower7 = 201,
        [Description("CA Single Duo Ultra Lower 8")]
        CASingleDuoUltraLower8 = 202,
        [Description("CA Single Duo Ultra Upper 1")]
        CASingleDuoUltraUpper1 = 203,
        [Description("CA Single Duo Ultra Upper 2")]
        CASingleDuoUltraUpper2 = 204,
        [Description("CA Single Duo Ultra Upper 3")]
        CASingleDuoUltraUpper3 = 205,
        [Description("CA Single Duo Ultra Upper 4")]
        CASingleDuoUltraUpper4 = 206,
        [Description("CA Single Duo Ultra Upper 5")]
        CASingleDuoUltraUpper5 = 207,
        [Description("CA Single Duo Ultra Upper 6")]
        CASingleDuoUltraUpper6 = 208,
        [Description("CA Single Duo Ultra Upper 7")]
        CASingleDuoUltraUpper7 = 209,
        [Description("CA Single Duo Ultra Upper 8")]
        CASingleDuoUltraUpper8 = 210,
        /// <summary>
        /// Duo Bar repeats the three-blocks-of-eight layout at 211, 219 and 227. After it, All Bar
        /// and the Single 120 and Single 60 All Bar sets follow in fours from 235, 239 and 243.
        /// </summary>
        [Description("CA Duo Bar 1")]
        CADuoBar1 = 211,
        [Description("CA Duo Bar 2")]
        CADuoBar2 = 212,
        [Description("CA Duo Bar 3")]
        CADuoBar3 = 213,
        [Description("CA Duo Bar 4")]
        CADuoBar4 = 214,
        [Description("CA Duo Bar 5")]
        CADuoBar5 = 215,
        [Description("CA Duo Bar 6")]
        CADuoBar6 = 216,
        [Description("CA Duo Bar 7")]
        CADuoBar7 = 217,
        [Description("CA Duo Bar 8")]
        CADuoBar8 = 218,
        [Description("CA Duo Bar Lower 1")]
        CADuoBarLower1 = 219,
        [Description("CA Duo Bar Lower 2")]
        CADuoBarLower2 = 220,
        [Description("CA Duo Bar Lower 3")]
        CADuoBarLower3 = 221,
        [Description("CA Duo Bar Lower 4")]
        CADuoBarLower4 = 222,
        [Description("CA Duo Bar Lower 5")]
        CADuoBarLower5 = 223,
        [Description("CA Duo Bar Lower 6")]
        CADuoBarLower6 = 224,
        [Description("CA Duo Bar Lower 7")]
        CADuoBarLower7 = 225,
        [Description("CA Duo Bar Lower 8")]
        CADuoBarLower8 = 226,
        [Description("CA Duo Bar Upper 1")]
        CADuoBarUpper1 = 227,
        [Description("CA Duo Bar Upper 2")]
        CADuoBarUpper2 = 228,
        [Description("CA Duo Bar Upper 3")]
        CADuoBarUpper3 = 229,
        [Description("CA Duo Bar Upper 4")]
        CADuoBarUpper4 = 230,
        [Description("CA Duo Bar Upper 5")]
        CADuoBarUpper5 = 231,
        [Description("CA Duo Bar Upper 6")]
        CADuoBarUpper6 = 232,
        [Description("CA Duo Bar Upper 7")]
        CADuoBarUpper7 = 233,
        [Description("CA Duo Bar Upper 8")]
        CADuoBarUpper8 = 234,
        [Description("CA Duo All Bar 1")]
        CADuoAllBar1 = 235,
        [Description("CA Duo All Bar 2")]
        CADuoAllBar2 = 236,
        [Description("CA Duo All Bar 3")]
        CADuoAllBar3 = 237,
        [Description("CA Duo All Bar 4")]
        CADuoAllBar4 = 238,
        [Description("CA Duo Single 120 All Bar 1")]
        CADuoSingle120AllBar1 = 239,
        [Description("CA Duo Single 120 All Bar 2")]
        CADuoSingle120AllBar2 = 240,
        [Description("CA Duo Single 120 All Bar 3")]
        CADuoSingle120AllBar3 = 241,
        [Description("CA Duo Single 120 All Bar 4")]
        CADuoSingle120AllBar4 = 242,
        [Description("CA Duo Single 60 All Bar 1")]
        CADuoSingle60AllBar1 = 243,
        [Description("CA Duo Single 60 All Bar 2")]
        CADuoSingle60AllBar2 = 244,
        [Description("CA Duo Single 60 All Bar 3")]
        CADuoSingle60AllBar3 = 245,
        [Description("CA Duo Single 60 All Bar 4")]
        CADuoSingle60AllBar4 = 246,
        /// <summary>
        /// CASF75ZZ1 to CASF75ZZ8 take 247 to 254, the last IDs below None's 255. CF75ZZ1 resumes
        /// at 256, so the ZZ sets skip over that number.
        /// </summary>
        [Description("CA SF 75 ZZ1")]
        CASF75ZZ1 = 247,
        [Description("CA SF 75 ZZ2")]
        CASF75ZZ2 = 248,
        [Description("CA SF 75 ZZ3")]
        CASF75ZZ3 = 249,
        [Description("CA SF 75 ZZ4")]
        CASF75ZZ4 = 250,
        [Description("CA SF 75 ZZ5")]
        CASF75ZZ5 = 251,
        [Description("CA SF 75 ZZ6")]
        CASF75ZZ6 = 252,
        [Description("CA SF 75 ZZ7")]
        CASF75ZZ7 = 253,
        [Description("CA SF 75 ZZ8")]
        CASF75ZZ8 = 254,
        [Description("CF 75 ZZ1")]
        CF75ZZ1 = 256,
        [Description("CF 75 ZZ2")]
        CF75ZZ2 = 257,
        [Description("CF 75 ZZ3")]
        CF75ZZ3 = 258,
        [Description("CF 75 ZZ4")]
        CF75ZZ4 = 259,
        [Description("CF 75 ZZ5")]
        CF75ZZ5 = 260,
        [Description("CF 75 ZZ6")]
        CF75ZZ6 = 261,
        [Description("CF 75 ZZ7")]
        CF75ZZ7 = 262,
        [Description("CF 75 ZZ8")]
        CF75ZZ8 = 263,
        /// <summary>
        /// The SA75 CF75 sets hold 264 to 279 as two blocks of eight, so the value is 264 + 8 × (C
        /// - 1) + (n - 1). Example: SA75CF75C2_3 is 264 + 8 + 2 = 274, and C2_8 at 279 is the
        /// highest ID.
        /// </summary>
        [Description("SA75 CF75 C1 1")]
        SA75CF75C1_1 = 264,
        [Description("SA75 CF75 C1 2")]
        SA75CF75C1_2 = 265,
        [Description("SA75 CF75 C1 3")]
        SA75CF75C1_3 = 266,
        [Description("SA75 CF75 C1 4")]
        SA75CF75C1_4 = 267,
        [Description("SA75 CF75 C1 5")]
        SA75CF75C1_5 = 268,
        [Description("SA75 CF75 C1 6")]
        SA75CF75C1_6 = 269,
        [Description("SA75 CF75 C1 7")]
        SA75CF75C1_7 = 270,
        [Description("SA75 CF75 C1 8")]
        SA75CF75C1_8 = 271,
        [Description("SA75 CF75 C2 1")]
        SA75CF75C2_1 = 272,
        [Description("SA75 CF75 C2 2")]
        SA75CF75C2_2 = 273,
        [Description("SA75 CF75 C2 3")]
        SA75CF75C2_3 = 274,
        [Description("SA75 CF75 C2 4")]
        SA75CF75C2_4 = 275,
        [Description("SA75 CF75 C2 5")]
        SA75CF75C2_5 = 276,
        [Description("SA75 CF75 C2 6")]
        SA75CF75C2_6 = 277,
        [Description("SA75 CF75 C2 7")]
        SA75CF75C2_7 = 278,
        [Description("SA75 CF75 C2 8")]
        SA75CF75C2_8 = 279,
        /// <summary>
        /// Entries from here on are declared out of numeric order and fill part of the 64 to 143
        /// gap. Zigzag n sits at 78 + 16 × (8 - n) with its Blast partner one above it, so Zigzag6
        /// is 78 + 32 = 110 and ZigzagBlast6 is 111. Zigzag4 and ZigzagBlast4 end at 142 and 143,
        /// just below UltraScan1 at 144. Enum.GetValues returns these sorted, so Microburst (74)
        /// lists before Flimflam (75).
        /// </summary>
        [Description("Flim Flam")]
        Flimflam = 75,
        [Description("Zigzag 8")]
        Zigzag8 = 78,
        [Description("Microburst")]
        Microburst = 74,
        [Description("Zigzag Blast 8")]
        ZigzagBlast8 = 79,
        [Description("Zigzag 7")]
        Zigzag7 = 94,
        [Description("Zigzag Blast 7")]
        ZigzagBlast7 = 95,
        [Description("Zigzag 6")]
        Zigzag6 = 110,
        [Description("Zigzag Blast 6")]
        ZigzagBlast6 = 111,
        [Description("Zigzag 5")]
        Zigzag5 = 126,
        [Description("Zigzag Blast 5")]
        ZigzagBlast5 = 127,
        [Description("Zigzag 4")]
        Zigzag4 = 142,
        [Description("Zigzag Blast 4")]
        ZigzagBlast4 = 143,
        /// <summary>
        /// Disabled, NoPattern and Empty add no new IDs. Each repeats its target's Description, so
        /// the display text is the same whichever shared name reflection returns. A switch cannot
        /// list both Off and Disabled as case labels, since they are the same constant.
        /// </summary>
        [Description("Off")]
        Disabled = Off,
        [Description("Off")]
        NoPattern = Off,
        [Description("None")]
        Empty = None,
        /// <summary>
        /// IDs 64 to 66 follow CASignalAlert120 (63) directly and close the low run at 0 to 66,
        /// even though they are declared last.
        /// </summary>
        [Description("Update TA Display")]
        UpdateTaDisplay = 64,
        [Description("No Change")]
        NoChange = 65,
        [Description("Rapid")]
        Rapid = 66
    }
}
