using System;
using System.Collections.ObjectModel;
using Alrano.CanTables.Headers;
using Alrano.CanTables.Interfaces;
using Alrano.CanTables.Properties;
using Alrano.IO.Enums;
using Alrano.WPF;
using Alrano.Utilities.Checksums;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CanTables
{
    /// <summary>
    ///   Defines the gui table for the Alrano CenCom.
    /// </summary>
    public class CenComGuiTable : IGuiTable
    {
        /// <summary>
        ///   The arm style of the CenCom. This parameter can be ignored if <see cref="ControlHeadStyle"/> is not equal to 1.
        /// </summary>
        public Byte ArmStyle { get; set; }

        /// <summary>
        ///   The control head style of the CenCom. This parameter can be ignored if this value is not equal to 1, since there are no other args defined.
        /// </summary>
        public Byte ControlHeadStyle { get; set; }

        /// <summary>
        /// Copied into the header and written as its byte 14. LoadGuiTableFromBytes reads it back
        /// only when the abbreviations start after byte 14, and sets it to 0 otherwise.
        /// </summary>
        public Byte Expansion { get; set; }

        /// <summary>
        ///   Defines the CAN bus command input abbreviations of the configuration file loaded into the CenCom.
        /// </summary>
        /// <remarks>
        ///   The is a series of inputs in the following format:
        ///   <code>
        ///     { &lt;abbr0 nullTerminator&gt;  &lt;abbr1 nullTerminator&gt; ... }
        ///   </code>
        /// </remarks>
        public Collection<Byte> InputAbbreviations { get; private set; }

        /// <summary>
        ///   Defines the CAN bus command input names of the configuration file loaded into the CenCom.
        /// </summary>
        /// <remarks>
        ///   The is a series of inputs in the following format:
        ///   <code>
        ///     { &lt;inputName0 nullTerminator&gt;  &lt;inputName1 nullTerminator&gt; ... }
        ///   </code>
        /// </remarks>
        public Collection<Byte> InputNames { get; private set; }

        /// <summary>
        ///   Defines the names of the input trigger parameters of the CenCom's control head.
        /// </summary>
        /// <remarks>
        ///   The is a series of inputs in the following format:
        ///   <code>
        ///     { &lt;Rotary Dial Pos1 nullTerminator&gt;  &lt;Rotary Dial Pos 2jj nullTerminator&gt; ... }
        ///   </code>
        /// </remarks>
        public Collection<Byte> LightbarBytes { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CenComGuiTable"/> class.
        /// </summary>
        public CenComGuiTable()
        {
            // Header must stay a CenComGuiHeader, because the load and build methods cast it with
            // as and any other header type leaves them with null.
            this.Header = new CenComGuiHeader();
            this.InputAbbreviations = new Collection<byte>();
            this.InputNames = new Collection<byte>();
            this.LightbarBytes = new Collection<byte>();
        }

        /// <summary>
        ///   Gets or sets the Gui Table's header.
        /// </summary>
        public ITableHeader Header { get; set; }

        /// <summary>
        ///   Returns a collection object that acts as a byte array representation of this Gui Table.
        /// </summary>
        /// <returns>A collection object of this Gui Table in its byte code equivalent.</returns>
        public Collection<Byte> Bytes(ByteOrder byteOrder)
        {
            // The table is first built with the previous checksum. The new checksum is then
            // computed over the finished bytes and patched into bytes 2 and 3, so no byte may
            // change after that.
            var bytes = this.BuildHeaderAndGuiTable(byteOrder);

            try
            {
                Header.Checksum = CumulativeCrc16.CalculateCrc(bytes, 6);
                // For a checksum of 0x1234, big-endian gives bytes 2,3 = 0x12,0x34 and
                // little-endian gives 0x34,0x12.
                bytes[2] = (Byte)(byteOrder == ByteOrder.BigEndian ? Header.Checksum >> 8 : Header.Checksum & 0xFF);
                bytes[3] = (Byte)(byteOrder == ByteOrder.BigEndian ? Header.Checksum & 0xFF : Header.Checksum >> 8);
            }
            catch (IndexOutOfRangeException)
            {
                throw;
            }

            return bytes;
        }

        /// <summary>
        ///   Parses a collection of bytes for GUI elements.
        /// </summary>
        /// <param name="bytes">A collection of bytes for any GUI-able object, which at the moment means a CenCom.</param>
        public void LoadGuiTableFromBytes(Collection<Byte> bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(Strings.BytesParameter);
            }

            var header = Header as CenComGuiHeader;

            // Every 16-bit field is read low byte first, whatever order Bytes wrote it in. For
            // example, bytes 4,5 = 0x20,0x01 give a Size of 0x0120 (288). Offsets count from the
            // start of this collection.
            header.Checksum = (bytes[3] << 8) + bytes[2];
            header.Size = (bytes[5] << 8) + bytes[4];
            header.InputAbbreviationsOffset = (bytes[7] << 8) + bytes[6];
            header.InputNamesOffset = (bytes[9] << 8) + bytes[8];
            header.LightbarOffset = (bytes[11] << 8) + bytes[10];
            header.ControlHeadStyle = bytes[12];
            header.ArmStyle = bytes[13];
            // Tables written before the expansion byte have a 14-byte header.
            header.Expansion = header.InputAbbreviationsOffset > 14 ? bytes[14] : (Byte)0;

            // Copying the styles out means a later Bytes call writes the same values back, because
            // the build step copies these properties into the header.
            this.ArmStyle = header.ArmStyle;
            this.ControlHeadStyle = header.ControlHeadStyle;
            this.Expansion = header.Expansion;

            // Each section runs from its own offset up to the next offset, so the offsets must
            // ascend and stay within bytes.
            this.InputAbbreviations = bytes.GetRange(header.InputAbbreviationsOffset, header.InputNamesOffset - header.InputAbbreviationsOffset) as Collection<Byte>;
            this.InputNames = bytes.GetRange(header.InputNamesOffset, header.LightbarOffset - header.InputNamesOffset) as Collection<Byte>;
            
            // A CenCom "Dash Panel" doesn't have a lightbar, so don't do anything with this if the CenCom doesn't have one.
            if (bytes.Count == header.LightbarOffset)
            {
                this.LightbarBytes = new Collection<byte>();
            }
            else
            {
                // The lightbar has no end offset and takes every byte after LightbarOffset.
                this.LightbarBytes = bytes.GetRange(header.LightbarOffset, bytes.Count - header.LightbarOffset) as Collection<Byte>;
            }
        }

        /// <summary>
        /// The header is serialized twice. The first pass only measures its length, which becomes
        /// the offset of the first section, and the second pass writes the real offsets. This
        /// relies on the header length not depending on the offset values. With a 15-byte header,
        /// 10 abbreviation bytes, 20 name bytes and no lightbar, the offsets are 15, 25 and 45 and
        /// Size is 45.
        /// </summary>
        private Collection<Byte> BuildHeaderAndGuiTable(ByteOrder byteOrder)
        {
            var header = Header as CenComGuiHeader;
            var guiTable = new Collection<Byte>();
            
            header.ArmStyle = ArmStyle;
            header.ControlHeadStyle = ControlHeadStyle;
            header.Expansion = Expansion;
            guiTable.AddRange(Header.Bytes(byteOrder));
            header.InputAbbreviationsOffset = guiTable.Count;
            guiTable.Clear();
            header.InputNamesOffset = header.InputAbbreviationsOffset + InputAbbreviations.Count;
            header.LightbarOffset = header.InputNamesOffset + InputNames.Count;
            header.Size = header.LightbarOffset + LightbarBytes.Count;

            // The checksum field in these bytes is still the previous value; Bytes patches it
            // afterwards.
            guiTable.AddRange(Header.Bytes(byteOrder));
            guiTable.AddRange(InputAbbreviations);
            guiTable.AddRange(InputNames);
            guiTable.AddRange(LightbarBytes);

            return guiTable;
        }
    }
}
