/*
 * Holds the siren tones header fields and turns them into a fixed 16-byte block through the
 * ITableHeader contract. Code in the same assembly or a subclass fills in the offsets and counts.
 * Bytes then splits each 16-bit value into two bytes in the requested order. Signature is fixed,
 * and the caller must set Checksum before serializing.
 */
using System;
using System.Collections.ObjectModel;
using Alrano.CanTables.Interfaces;
using Alrano.IO.Enums;

namespace Alrano.CanTables.Headers
{
    /// <summary>
    /// Header for siren tones data area
    /// </summary>
    public class SirenTonesHeader : ITableHeader
    {
        /// <summary>
        /// Size starts at the length Bytes always emits: seven two-byte fields plus two one-byte
        /// counts, 7×2+2 = 16.
        /// </summary>
        public SirenTonesHeader()
        {
            this.Size = 16; // 16-byte header
        }

        /// <summary>
        /// Written as a single byte with no byte-order handling, so this count, like
        /// SirenToneCount, ranges from 0 to 255.
        /// </summary>
        public byte ConstantToneCount { get; protected internal set; }

        /// <summary>
        /// Each offset is an Int32, but Bytes writes only its low 16 bits, so anything above 0xFFFF
        /// is lost from the output.
        /// </summary>
        public int ConstantTonesOffset { get; protected internal set; }

        public int IndexBlockOffset { get; protected internal set; }

        public int SirenSequencesOffset { get; protected internal set; }

        public byte SirenToneCount { get; protected internal set; }

        public int SirenTonesOffset { get; protected internal set; }

        #region Implementation of ITableHeader

        /// <summary>
        /// Generate a byte array for writing the associated data to the CAN table
        /// </summary>
        public Collection<byte> Bytes(ByteOrder byteOrder)
        {
            // Big-endian puts the high byte first (value >> 8, cast to byte, keeps bits 8–15),
            // little-endian the low byte; for Signature 0x8001 that gives 0x80, 0x01 or 0x01,
            // 0x80. The two counts sit between the sequences offset and the index block offset.
            return new Collection<byte>(new[]
                {
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.Signature >> 8) : (byte)(this.Signature & 0xFF),         // Signature
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.Signature & 0xFF) : (byte)(this.Signature >> 8),
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.Checksum >> 8) : (byte)(this.Checksum & 0xFF),           // Checksum
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.Checksum & 0xFF) : (byte)(this.Checksum >> 8),
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.Size >> 8) : (byte)(this.Size & 0xFF),                   // Length
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.Size & 0xFF) : (byte)(this.Size >> 8),
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.ConstantTonesOffset >> 8) : (byte)(this.ConstantTonesOffset & 0xFF),           // Constant tones offset
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.ConstantTonesOffset & 0xFF) : (byte)(this.ConstantTonesOffset >> 8),
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.SirenTonesOffset >> 8) : (byte)(this.SirenTonesOffset & 0xFF),           // Siren tones offset
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.SirenTonesOffset & 0xFF) : (byte)(this.SirenTonesOffset >> 8),
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.SirenSequencesOffset >> 8) : (byte)(this.SirenSequencesOffset & 0xFF),         // Siren sequences offset
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.SirenSequencesOffset & 0xFF) : (byte)(this.SirenSequencesOffset >> 8),
                    this.ConstantToneCount,             // Constant tone count
                    this.SirenToneCount,                  // Siren tone count
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.IndexBlockOffset >> 8) : (byte)(this.IndexBlockOffset & 0xFF),             // Index block offset
                    byteOrder == ByteOrder.BigEndian ? (byte)(this.IndexBlockOffset & 0xFF) : (byte)(this.IndexBlockOffset >> 8),
                });
        }

        /// <summary>
        /// Not computed here; Bytes writes whatever value was last assigned.
        /// </summary>
        public Int32 Checksum { get; set; }

        public Int32 Signature
        {
            get
            {
                return 0x8001;
            }
        }

        public Int32 Size { get; set; }

        #endregion Implementation of ITableHeader
    }
}
