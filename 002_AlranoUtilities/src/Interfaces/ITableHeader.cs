/*
 * Table header with a size, a checksum and a read-only signature. Bytes and HeaderFreeBytes each
 * return a byte collection laid out in the given ByteOrder.
 */
using System.Collections.ObjectModel;
using Alrano.Utilities.Enums;

namespace Alrano.Utilities.Interfaces {
    public interface ITableHeader {
        int Size { get; set; }
        int Checksum { get; set; }
        int Signature { get; }
        Collection<byte> Bytes(ByteOrder byteOrder);
        Collection<byte> HeaderFreeBytes(ByteOrder byteOrder);
    }
}
