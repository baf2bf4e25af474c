/*
 * Byte order choice, where MsbFirst, Motorola and MostSignificantByteFirst all equal BigEndian.
 */
namespace Alrano.Utilities.Enums {
    public enum ByteOrder {
        BigEndian,
        LittleEndian,
        MsbFirst = BigEndian,
        Motorola = BigEndian,
        MostSignificantByteFirst = BigEndian
    }
}
