/*
 * Table contract: a header, conversion to bytes in a chosen order, and loading back from bytes.
 */
using System.Collections.ObjectModel;
using Alrano.IO.Enums;

namespace Alrano.CanTables.Interfaces
{
    public interface IGuiTable
    {
        ITableHeader Header { get; set; }

        Collection<byte> Bytes(ByteOrder byteOrder);

        void LoadGuiTableFromBytes(Collection<byte> bytes);
    }
}
