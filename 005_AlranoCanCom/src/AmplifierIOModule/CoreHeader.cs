/*
 * Describes a fixed 28-byte binary header record and turns it into bytes in a chosen byte order.
 * Bytes writes the fields in a fixed sequence: signature, checksum and size, then five 16-bit
 * start values, then four single-byte counts, then four 16-bit offsets. That gives 6 + 10 + 4 + 8
 * = 28 bytes, which matches the Size set in the constructor. HeaderFreeBytes reuses Bytes and
 * drops the leading 6 bytes. Most setters are protected internal, so only code in the same
 * assembly or in subclasses fills in the layout values.
 */
namespace Alrano.CanCom.AmplifierIOModule
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Alrano.Utilities;
    using Alrano.Utilities.Enums;
    using Alrano.Utilities.Interfaces;

    /// <summary>
    /// Implements ITableHeader. Every field except the four single-byte counts is written as two
    /// bytes, so those values must fit in 16 bits to round-trip.
    /// </summary>
    public class CoreHeader : ITableHeader
    {
        /// <summary>
        /// 28 is the exact length of the sequence that Bytes produces.
        /// </summary>
        public CoreHeader()
        {
            this.Size = 28;
        }



        /// <summary>
        /// This and the next four start values fill bytes 6 to 15 of the serialized header, two
        /// bytes each, in declaration order.
        /// </summary>
        public int InputConfigStart
        {
            get;
            protected internal set;
        }

        public int InputPriorityStart
        {
            get;
            protected internal set;
        }

        public int InputStateStart
        {
            get;
            protected internal set;
        }

        public int OperationStart
        {
            get;
            protected internal set;
        }

        public int PatternStart
        {
            get;
            protected internal set;
        }

        /// <summary>
        /// This byte and the next three are written unchanged as single bytes 16 to 19.
        /// </summary>
        public byte NumberOfInputs
        {
            get;
            protected internal set;
        }

        public byte NumberOfTAPatterns
        {
            get;
            protected internal set;
        }

        public byte LowPowerDutyCycle
        {
            get;
            protected internal set;
        }

        public byte ModuleCount
        {
            get;
            protected internal set;
        }

        /// <summary>
        /// This and the next three offsets fill bytes 20 to 27, two bytes each.
        /// </summary>
        public int ModuleListOffset
        {
            get;
            protected internal set;
        }

        public int SirenDataOffset
        {
            get;
            protected internal set;
        }

        public int GuiDataOffset
        {
            get;
            protected internal set;
        }

        public int FiveForwardFileOffset
        {
            get;
            protected internal set;
        }

        /// <summary>
        /// Returns a new collection on each call, so callers can change it without affecting the
        /// header.
        /// </summary>
        public Collection<byte> Bytes(ByteOrder byteOrder)
        {
            // Each int is split into a high byte (value >> 8) and a low byte (value & 0xFF), and
            // byteOrder picks which comes first; the (byte) cast drops any bits above 16. For
            // example, Size 28 (0x001C) becomes 0x00, 0x1C with MsbFirst and 0x1C, 0x00 otherwise.
            return new Collection<byte>(new byte[] { byteOrder == ByteOrder.MsbFirst ? (byte)(this.Signature >> 8) : (byte)(this.Signature & 0xFF),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.Signature & 0xFF) : (byte)(this.Signature >> 8),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.Checksum >> 8) : (byte)(this.Checksum & 0xFF),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.Checksum & 0xFF) : (byte)(this.Checksum >> 8),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.Size >> 8) : (byte)(this.Size & 0xFF),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.Size & 0xFF) : (byte)(this.Size >> 8),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.InputConfigStart >> 8) : (byte)(this.InputConfigStart & 0xFF),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.InputConfigStart & 0xFF) : (byte)(this.InputConfigStart >> 8),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.InputPriorityStart >> 8) : (byte)(this.InputPriorityStart & 0xFF),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.InputPriorityStart & 0xFF) : (byte)(this.InputPriorityStart >> 8),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.InputStateStart >> 8) : (byte)(this.InputStateStart & 0xFF),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.InputStateStart & 0xFF) : (byte)(this.InputStateStart >> 8),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.OperationStart >> 8) : (byte)(this.OperationStart & 0xFF),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.OperationStart & 0xFF) : (byte)(this.OperationStart >> 8),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.PatternStart >> 8) : (byte)(this.PatternStart & 0xFF),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.PatternStart & 0xFF) : (byte)(this.PatternStart >> 8),
                               this.NumberOfInputs,
                               this.NumberOfTAPatterns,
                               this.LowPowerDutyCycle,
                               this.ModuleCount,
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.ModuleListOffset >> 8) : (byte)(this.ModuleListOffset & 0xFF),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.ModuleListOffset & 0xFF) : (byte)(this.ModuleListOffset >> 8),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.SirenDataOffset >> 8) : (byte)(this.SirenDataOffset & 0xFF),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.SirenDataOffset & 0xFF) : (byte)(this.SirenDataOffset >> 8),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.GuiDataOffset >> 8) : (byte)(this.GuiDataOffset & 0xFF),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.GuiDataOffset & 0xFF) : (byte)(this.GuiDataOffset >> 8),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.FiveForwardFileOffset >> 8) : (byte)(this.FiveForwardFileOffset & 0xFF),
                               byteOrder == ByteOrder.MsbFirst ? (byte)(this.FiveForwardFileOffset & 0xFF) : (byte)(this.FiveForwardFileOffset >> 8)
            });
        }

        /// <summary>
        /// Gives the 22-byte body without the common leading fields.
        /// </summary>
        public Collection<byte> HeaderFreeBytes(ByteOrder byteOrder)
        {
            List<byte> newList = new List<byte>(this.Bytes(byteOrder));
            // The first 6 bytes are signature, checksum and size, two bytes each, whatever the
            // byte order.
            newList.RemoveRange(0, 6);

            return new Collection<byte>(newList);
        }

        /// <summary>
        /// Written as bytes 4 and 5. It has a public setter, but Bytes always emits 28 bytes
        /// whatever value it holds.
        /// </summary>
        public int Size
        {
            get;
            set;
        }

        /// <summary>
        /// Fixed at 4 and written as the first two bytes of the header.
        /// </summary>
        public int Signature
        {
            get { return 4; }
        }

        /// <summary>
        /// Only stored here and written as bytes 2 and 3; nothing in this class computes it.
        /// </summary>
        public int Checksum
        {
            get;
            set;
        }
    }
}
