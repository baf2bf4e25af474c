/*
 * Holds a GUI table as a header plus thirteen raw byte sections, and converts it to and from a
 * flat byte list. LoadGuiTableFromBytes reads the header fields low byte first and uses the
 * signature to decide how many header bytes exist. It then checks that the section offsets rise in
 * order and slices each section out. Bytes calls BuildHeaderAndGuiTable, which lays the sections
 * back to back after the serialised header and recomputes every offset and the size; Bytes then
 * writes a CRC-16 into bytes 2 and 3. Both paths need Header to be a CantrolGuiHeader, and both
 * use the same section order.
 */
namespace Alrano.CanTables
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Alrano.CanTables.Interfaces;
    using Alrano.IO.Enums;
    using Alrano.WPF;
    using Alrano.Utilities.Checksums;
    using Alrano.Utilities.ExtensionMethods;

    /// <summary>
    /// Gui Table Description
    /// </summary>
    public class CantrolGuiTable : IGuiTable
    {
        #region Properties

        /// <summary>
        /// Style byte kept in the header; loading takes it from byte 23, and building copies it
        /// back into the header.
        /// </summary>
        public byte ArmStyle { get; set; }

        /// <summary>
        /// Style byte kept in the header; loading takes it from byte 22, and building copies it
        /// back into the header.
        /// </summary>
        public byte ControlHeadStyle { get; set; }

        /// <summary>
        /// Each byte collection is one raw section of the table; its Count alone decides the
        /// section's length and where the next section starts when the table is built.
        /// </summary>
        public Collection<byte> AccessoryOneBytes { get; private set; }

        public Collection<byte> AccessoryTwoBytes { get; private set; }

        public Collection<byte> CustomerInfoBytes { get; private set; }

        public Collection<byte> InputAbbreviations { get; private set; }

        public Collection<byte> InputImageIndexes { get; private set; }

        public Collection<byte> InputNames { get; private set; }

        public Collection<byte> LightbarBytes { get; private set; }

        public Collection<byte> OutputNames { get; private set; }

        public Collection<byte> OutputSimulatorPositions { get; private set; }

        public Collection<byte> OutputTypes { get; private set; }

        /// <summary>
        /// Unlike the other sections this one has a public setter; as the first section it is
        /// placed directly after the header.
        /// </summary>
        public Collection<byte> SoftwareVersionNumber { get; set; }

        /// <summary>
        /// Collection of Patterns for arm control head.
        /// </summary>
        public Collection<byte> PatternListBytes { get; private set; }

        #region Cantrol

        /// <summary>
        /// Collection of Input Actions
        /// </summary>
        public Collection<byte> InputAccessoryBytes { get; private set; }

        /// <summary>
        /// Read from byte 32 only when the signature is above 0xF004, otherwise loaded as 0;
        /// building always copies it into the header.
        /// </summary>
        public byte Expansion { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CantrolGuiTable"/> class.
        /// </summary>
        public CantrolGuiTable()
        {
            // Bytes, LoadGuiTableFromBytes and BuildHeaderAndGuiTable all cast Header with "as" to
            // CantrolGuiHeader, so Header must stay that type for them to work.
            Header = new Headers.CantrolGuiHeader();

            // Every section starts empty, so a new table serialises to the header alone.
            this.AccessoryOneBytes = new Collection<byte>();
            this.AccessoryTwoBytes = new Collection<byte>();
            this.CustomerInfoBytes = new Collection<byte>();
            this.InputAbbreviations = new Collection<byte>();
            this.InputImageIndexes = new Collection<byte>();
            this.InputNames = new Collection<byte>();
            this.LightbarBytes = new Collection<byte>();
            this.OutputNames = new Collection<byte>();
            this.OutputTypes = new Collection<byte>();
            this.OutputSimulatorPositions = new Collection<byte>();
            this.PatternListBytes = new Collection<byte>();
            this.SoftwareVersionNumber = new Collection<byte>();
            this.InputAccessoryBytes = new Collection<byte>();
        }
        #endregion "Cantrol"

        #endregion "Properties"

        #region IGuiTable implementation

        public ITableHeader Header
        {
            get;
            set;
        }

        /// <summary>
        /// To Bytes
        /// </summary>
        /// <param name="byteOrder">Byte order of return data</param>
        /// <returns>Byte Collection of Gui Table</returns>
        public Collection<byte> Bytes(ByteOrder byteOrder)
        {
            // Bytes 2 and 3 are the checksum slot, as LoadGuiTableFromBytes reads it; they are
            // overwritten below with the CRC computed over the built list.
            var ret = this.BuildHeaderAndGuiTable(byteOrder);

            try
            {
                Header.Checksum = CumulativeCrc16.CalculateCrc(ret, 6);

                // Example: a checksum of 0x1234 gives bytes 2 and 3 as 0x12, 0x34 for BigEndian
                // and as 0x34, 0x12 otherwise; the second, low-byte-first form is the layout
                // LoadGuiTableFromBytes reads.
                ret[2] = byteOrder == ByteOrder.BigEndian ? (byte)(Header.Checksum >> 8)
                                                          : (byte)(Header.Checksum & 0xFF);

                ret[3] = byteOrder == ByteOrder.BigEndian ? (byte)(Header.Checksum & 0xFF)
                                                          : (byte)(Header.Checksum >> 8);
            }
            catch (IndexOutOfRangeException)
            {
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Load GUI Table from bytes
        /// </summary>
        /// <param name="bytes"></param>
        public void LoadGuiTableFromBytes(Collection<byte> bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(Properties.Strings.BytesParameter);
            }

            // Thirty bytes is the shortest header, so every fixed field up to byte 29 can be read
            // before the signature decides whether more header bytes follow.
            if (bytes.Count < 30)
            {
                throw new ArgumentOutOfRangeException(Properties.Strings.BytesParameter);
            }

            // All 16-bit fields are read low byte first, whatever byte order was used when the
            // list was built.
            int signature = (bytes[1] << 8) + bytes[0];
            // Each newer signature adds header fields: 0xF003 or lower gives 30 bytes, 0xF004 adds
            // the pattern list offset (32), 0xF005 adds the expansion byte (33), and anything
            // above adds the input accessory offset (35).
            int headerLength = 0xF005 < signature ? 35 : 0xF004 < signature ? 33 : 0xF003 < signature ? 32 : 30;
            if (bytes.Count < headerLength)
            {
                throw new ArgumentOutOfRangeException(Properties.Strings.BytesParameter);
            }

            var header = this.Header as Headers.CantrolGuiHeader;
            header.Signature = (bytes[1] << 8) + bytes[0];
            header.Checksum = (bytes[3] << 8) + bytes[2];
            header.Size = (bytes[5] << 8) + bytes[4];
            header.SoftwareVersionNumberOffset = (bytes[7] << 8) + bytes[6];
            header.InputAbbreviationsOffset = (bytes[9] << 8) + bytes[8];
            header.InputNamesOffset = (bytes[11] << 8) + bytes[10];
            header.InputImageIndexesOffset = (bytes[13] << 8) + bytes[12];
            header.LightbarOffset = (bytes[15] << 8) + bytes[14];
            header.OutputNamesOffset = (bytes[17] << 8) + bytes[16];
            header.OutputTypesOffset = (bytes[19] << 8) + bytes[18];
            header.OutputSimulatorPositionsOffset = (bytes[21] << 8) + bytes[20];
            header.ControlHeadStyle = bytes[22];
            header.ArmStyle = bytes[23];
            header.AccessoryOneOffset = (bytes[25] << 8) + bytes[24];
            header.AccessoryTwoOffset = (bytes[27] << 8) + bytes[26];
            header.CustomerInfoOffset = (bytes[29] << 8) + bytes[28];
            // Older headers lack these fields; setting an absent offset to bytes.Count leaves the
            // pattern list and input accessory sections empty, and Expansion defaults to 0.
            header.PatternListOffset = 0xF003 < header.Signature ? (bytes[31] << 8) + bytes[30] : bytes.Count;
            header.Expansion = 0xF004 < header.Signature ? bytes[32] : (byte)0;
            header.InputAccessoryOffset = 0xF005 < header.Signature ? (bytes[34] << 8) + bytes[33] : bytes.Count;

            // The list ends with bytes.Count so that the last real section is also bounded by the
            // end of the buffer.
            var offsets = new[]
            {
                header.SoftwareVersionNumberOffset,
                header.InputAbbreviationsOffset,
                header.InputNamesOffset,
                header.InputImageIndexesOffset,
                header.LightbarOffset,
                header.OutputNamesOffset,
                header.OutputTypesOffset,
                header.OutputSimulatorPositionsOffset,
                header.AccessoryOneOffset,
                header.AccessoryTwoOffset,
                header.CustomerInfoOffset,
                header.PatternListOffset,
                header.InputAccessoryOffset,
                bytes.Count
            };

            // Each offset must be non-negative and no larger than the next one, so every length
            // computed below is zero or more and every slice stays inside bytes; for example,
            // offsets 40 followed by 38 are rejected.
            for (int i = 0; i < offsets.Length - 1; i++)
            {
                if (offsets[i] < 0 || offsets[i] > offsets[i + 1])
                {
                    throw new ArgumentOutOfRangeException(Properties.Strings.BytesParameter);
                }
            }

            this.ArmStyle = header.ArmStyle;
            this.ControlHeadStyle = header.ControlHeadStyle;
            // Each section runs from its own offset to the next section's offset; for example,
            // offsets 35 and 39 give a four-byte software version number.
            this.SoftwareVersionNumber = bytes.GetRange(header.SoftwareVersionNumberOffset, header.InputAbbreviationsOffset - header.SoftwareVersionNumberOffset) as Collection<byte>;
            this.InputAbbreviations = bytes.GetRange(header.InputAbbreviationsOffset, header.InputNamesOffset - header.InputAbbreviationsOffset) as Collection<byte>;
            this.InputNames = bytes.GetRange(header.InputNamesOffset, header.InputImageIndexesOffset - header.InputNamesOffset) as Collection<byte>;
            this.InputImageIndexes = bytes.GetRange(header.InputImageIndexesOffset, header.LightbarOffset - header.InputImageIndexesOffset) as Collection<byte>;
            this.LightbarBytes = bytes.GetRange(header.LightbarOffset, header.OutputNamesOffset - header.LightbarOffset) as Collection<byte>;
            this.OutputNames = bytes.GetRange(header.OutputNamesOffset, header.OutputTypesOffset - header.OutputNamesOffset) as Collection<byte>;
            this.OutputTypes = bytes.GetRange(header.OutputTypesOffset, header.OutputSimulatorPositionsOffset - header.OutputTypesOffset) as Collection<byte>;
            this.OutputSimulatorPositions = bytes.GetRange(header.OutputSimulatorPositionsOffset, header.AccessoryOneOffset - header.OutputSimulatorPositionsOffset) as Collection<byte>;
            this.AccessoryOneBytes = bytes.GetRange(header.AccessoryOneOffset, header.AccessoryTwoOffset - header.AccessoryOneOffset) as Collection<byte>;
            this.AccessoryTwoBytes = bytes.GetRange(header.AccessoryTwoOffset, header.CustomerInfoOffset - header.AccessoryTwoOffset) as Collection<byte>;
            this.CustomerInfoBytes = bytes.GetRange(header.CustomerInfoOffset, header.PatternListOffset - header.CustomerInfoOffset) as Collection<byte>;
            this.PatternListBytes = bytes.GetRange(header.PatternListOffset, header.InputAccessoryOffset - header.PatternListOffset) as Collection<byte>;
            // The input accessory section takes whatever remains up to the end of bytes.
            this.InputAccessoryBytes = bytes.GetRange(header.InputAccessoryOffset, bytes.Count - header.InputAccessoryOffset) as Collection<byte>;
            this.Expansion = header.Expansion;
        }

        /// <summary>
        /// Calculate offsets and build Gui Table
        /// </summary>
        /// <param name="byteOrder">Byte order of return data</param>
        /// <returns>Collection of Bytes from Data</returns>
        private Collection<byte> BuildHeaderAndGuiTable(ByteOrder byteOrder)
        {
            // Style and expansion values are copied from the table so that the serialised header
            // reflects the current state.
            Headers.CantrolGuiHeader header = this.Header as Headers.CantrolGuiHeader;
            Collection<byte> ret = new Collection<byte>();

            header.ArmStyle = this.ArmStyle;
            header.ControlHeadStyle = this.ControlHeadStyle;
            header.Expansion = this.Expansion;

            // The header length is taken from the serialised header, so the first section starts
            // right after the header whatever total size was stored before.
            int headerLength = header.Bytes(byteOrder).Count();
            // Offsets accumulate, each section starting where the previous one ends; for example,
            // a 35-byte header and a 4-byte version number put the input abbreviations at 39.
            header.SoftwareVersionNumberOffset = headerLength;
            header.InputAbbreviationsOffset = header.SoftwareVersionNumberOffset + this.SoftwareVersionNumber.Count;
            header.InputNamesOffset = header.InputAbbreviationsOffset + this.InputAbbreviations.Count;
            header.InputImageIndexesOffset = header.InputNamesOffset + this.InputNames.Count;
            header.LightbarOffset = header.InputImageIndexesOffset + this.InputImageIndexes.Count;
            header.OutputNamesOffset = header.LightbarOffset + this.LightbarBytes.Count;
            header.OutputTypesOffset = header.OutputNamesOffset + this.OutputNames.Count;
            header.OutputSimulatorPositionsOffset = header.OutputTypesOffset + this.OutputTypes.Count;
            header.AccessoryOneOffset = header.OutputSimulatorPositionsOffset + this.OutputSimulatorPositions.Count;
            header.AccessoryTwoOffset = header.AccessoryOneOffset + this.AccessoryOneBytes.Count;
            header.CustomerInfoOffset = header.AccessoryTwoOffset + this.AccessoryTwoBytes.Count;
            header.PatternListOffset = header.CustomerInfoOffset + this.CustomerInfoBytes.Count;
            header.InputAccessoryOffset = header.PatternListOffset + this.PatternListBytes.Count;

            // Size is the total length of the built list, equal to InputAccessoryOffset plus the
            // length of the input accessory section.
            header.Size = headerLength +
                          this.SoftwareVersionNumber.Count +
                          this.InputAbbreviations.Count +
                          this.InputNames.Count +
                          this.InputImageIndexes.Count +
                          this.LightbarBytes.Count +
                          this.OutputNames.Count +
                          this.OutputTypes.Count +
                          this.OutputSimulatorPositions.Count +
                          this.AccessoryOneBytes.Count +
                          this.AccessoryTwoBytes.Count +
                          this.CustomerInfoBytes.Count +
                          this.PatternListBytes.Count +
                          this.InputAccessoryBytes.Count;

            // The header is serialised again here because its offsets and size were filled in only
            // after the first, length-only serialisation; the sections then follow in the same
            // order LoadGuiTableFromBytes slices them.
            ret.AddRange(header.Bytes(byteOrder));
            ret.AddRange(this.SoftwareVersionNumber);
            ret.AddRange(this.InputAbbreviations);
            ret.AddRange(this.InputNames);
            ret.AddRange(this.InputImageIndexes);
            ret.AddRange(this.LightbarBytes);
            ret.AddRange(this.OutputNames);
            ret.AddRange(this.OutputTypes);
            ret.AddRange(this.OutputSimulatorPositions);
            ret.AddRange(this.AccessoryOneBytes);
            ret.AddRange(this.AccessoryTwoBytes);
            ret.AddRange(this.CustomerInfoBytes);
            ret.AddRange(this.PatternListBytes);
            ret.AddRange(this.InputAccessoryBytes);

            return ret;
        }
        #endregion "IGuiTable implementation"
    }
}
