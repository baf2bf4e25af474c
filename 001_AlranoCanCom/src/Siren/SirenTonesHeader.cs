using System.Collections.ObjectModel;
using Alrano.Utilities.Enums;
using Alrano.Utilities.Interfaces;
using System.Collections.Generic;

namespace Alrano.CanCom.Siren
{
    /// <summary>
    /// A class used to store siren tones table header information.
    /// </summary>
    public class SirenTonesHeader : ITableHeader
    {
        /// <summary>
        /// The number of constant tones.
        /// </summary>
        public byte ConstantToneCount { get; set; }
        
        /// <summary>
        /// The offset of the first constant tone.
        /// </summary>
        public int ConstantTonesOffset { get; set; }

        /// <summary>
        /// The offset of the index block.
        /// </summary>
        public int IndexBlockOffset { get; set; }

        /// <summary>
        /// The offset of the first siren sequence.
        /// </summary>
        public int SirenSequencesOffset { get; set; }

        /// <summary>
        /// The number of siren tones.
        /// </summary>
        public byte SirenToneCount { get; set; }

        /// <summary>
        /// The offset of the first siren tone.
        /// </summary>
        public int SirenTonesOffset { get; set; }

        /// <summary>
        /// Initializes a new instance of the SirenTonesHeader class. 
        /// </summary>
        public SirenTonesHeader()
        {
            // Size is 16 because Bytes always emits exactly 16 bytes.
            Size = 16;
        }
        
        /// <summary>
        /// Returns the data stored in the current instance as a sequence of byte values.
        /// </summary>
        /// <param name="byteOrder">The byte order of the data.</param>
        /// <returns>Returns the data stored in the current instance as a sequence of byte values.</returns>
        public Collection<byte> Bytes(ByteOrder byteOrder)
        {
            // The fixed layout is: 0-1 signature, 2-3 checksum, 4-5 size, 6-7 constant tones
            // offset, 8-9 siren tones offset, 10-11 siren sequences offset, 12 constant tone
            // count, 13 siren tone count, 14-15 index block offset. Motorola order writes the high
            // byte first, and any other order writes the low byte first. Only the low 16 bits of
            // each int field are written, and higher bits are dropped. For example, Size 16
            // becomes 0x00,0x10 in Motorola order and 0x10,0x00 otherwise.
            return new Collection<byte>
            {
                byteOrder == ByteOrder.Motorola ? (byte)(Signature >> 8) : (byte)(Signature & 0xFF),
                byteOrder == ByteOrder.Motorola ? (byte)(Signature & 0xFF) : (byte)(Signature >> 8),
                byteOrder == ByteOrder.Motorola ? (byte)(Checksum >> 8) : (byte)(Checksum & 0xFF),
                byteOrder == ByteOrder.Motorola ? (byte)(Checksum & 0xFF) : (byte)(Checksum >> 8),
                byteOrder == ByteOrder.Motorola ? (byte)(Size >> 8) : (byte)(Size & 0xFF),
                byteOrder == ByteOrder.Motorola ? (byte)(Size & 0xFF) : (byte)(Size >> 8),
                byteOrder == ByteOrder.Motorola ? (byte)(ConstantTonesOffset >> 8) : (byte)(ConstantTonesOffset & 0xFF),
                byteOrder == ByteOrder.Motorola ? (byte)(ConstantTonesOffset & 0xFF) : (byte)(ConstantTonesOffset >> 8),
                byteOrder == ByteOrder.Motorola ? (byte)(SirenTonesOffset >> 8) : (byte)(SirenTonesOffset & 0xFF),
                byteOrder == ByteOrder.Motorola ? (byte)(SirenTonesOffset & 0xFF) : (byte)(SirenTonesOffset >> 8),
                byteOrder == ByteOrder.Motorola ? (byte)(SirenSequencesOffset >> 8) : (byte)(SirenSequencesOffset & 0xFF),
                byteOrder == ByteOrder.Motorola ? (byte)(SirenSequencesOffset & 0xFF) : (byte)(SirenSequencesOffset >> 8),
                ConstantToneCount,
                SirenToneCount,
                byteOrder == ByteOrder.Motorola ? (byte)(IndexBlockOffset >> 8) : (byte)(IndexBlockOffset & 0xFF),
                byteOrder == ByteOrder.Motorola ? (byte)(IndexBlockOffset & 0xFF) : (byte)(IndexBlockOffset >> 8)
            };
        }

        /// <summary>
        /// Returns the table header as a sequence of byte values without the checksum, header size and signature.
        /// </summary>
        /// <param name="byteOrder">The byte order of the data.</param>
        /// <returns>Returns the table header as a sequence of byte values without the checksum, header size and signature.</returns>
        public Collection<byte> HeaderFreeBytes(ByteOrder byteOrder)
        {
            // return everything after the signature, checksum and header size
            var myBytes = new List<byte>(Bytes(byteOrder));
            // The first 6 bytes (signature, checksum and size) are removed, leaving 10 bytes that
            // start at the constant tones offset. This count must follow any change to the layout
            // in Bytes.
            myBytes.RemoveRange(0, 6);
            return new Collection<byte>(myBytes);
        }
 
        /// <summary>
        /// The block size of the header itself.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// The checksum of the block.
        /// </summary>
        public int Checksum { get; set; }

        /// <summary>
        /// The signature of the block.
        /// </summary>
        public int Signature
        {
            // The signature is fixed. In Motorola order it is emitted as 0x80 then 0x01, and in
            // the other order as 0x01 then 0x80.
            get { return 0x8001; }
        }
    }
}
