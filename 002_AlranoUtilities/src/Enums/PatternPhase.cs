/*
 * One-byte phase set in which each phase from 0 to 315 degrees owns a single bit, so phases
 * combine with bitwise OR.
 */
namespace Alrano.Utilities.Enums {
    public enum PatternPhase : byte {
        None = 0x00,
        Phase0 = 0x01,
        Phase45 = 0x02,
        Phase90 = 0x04,
        Phase135 = 0x8,
        Phase180 = 0x10,
        Phase225 = 0x20,
        Phase270 = 0x40,
        Phase315 = 0x80
    }
}
