/*
 * Byte-backed phases, each primary a single bit from 0x01 to 0x80 that doubles at every step; all
 * aliases fall on None (0) or Zero (0x01).
 */
namespace Alrano.IO.Enums
{
    public enum Phase : byte
    {
        None = 0x00,
        Zero = 0x01,
        FortyFive = 0x02,
        Ninety = 0x04,
        OneThirtyFive = 0x08,
        OneEighty = 0x10,
        TwoTwentyFive = 0x20,
        TwoSeventy = 0x40,
        ThreeFifteen = 0x80,
        Wig = None,
        PhaseA = None,
        Sync = None,
        Unknown = None,
        Standard = Zero,
        On = Zero,
        OneHundredEighty = Zero,
        Simultaneous = Zero,
        One = Zero,
        phaseA = Zero
    }
}
