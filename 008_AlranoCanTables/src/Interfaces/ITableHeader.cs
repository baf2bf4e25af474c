/*
 * Header contract: a fixed signature, a settable checksum and size, and byte output in a chosen
 * order.
 */
using System;
using System.Collections.ObjectModel;
using Alrano.IO.Enums;

namespace Alrano.CanTables.Interfaces
{
    public interface ITableHeader
    {
        Collection<byte> Bytes(ByteOrder byteOrder);

        Int32 Checksum { get; set; }

        Int32 Signature { get; }

        Int32 Size { get; set; }
    }
}
