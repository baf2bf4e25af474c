/*
 * Holds the fixed header of a CAN module configuration image and writes it as a 23-byte block.
 * Bytes emits the fields in declaration order, each UInt16 as two bytes from BitConverter and each
 * byte as is. The constructor fixes Signature to CanModuleSettings.HeaderSignature, and callers
 * set every other field. CanModuleConfig places this block first in the image it checksums.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Alrano.CanModule.Statics;

using Alrano.IO.Enums;

namespace Alrano.CanModule.Models
{
    public class CanModuleHeader
    {
        #region Properties

        /// <summary>
        /// Get-only; the constructor makes its only assignment.
        /// </summary>
        public UInt16 Signature { get; }            // <-- 2 byte

        /// <summary>
        /// Occupies bytes 2 and 3 of the block, inside the leading range that the configuration
        /// checksum leaves out.
        /// </summary>
        public UInt16 Checksum { get; set; }        // <-- 2 byte

        public UInt16 Size { get; set; }            // <-- 2 byte

        public UInt16 CanMessageTableOffset { get; set; }   // 2 Bytes

        public UInt16 InputTableOffset { get; set; }   // 2 Bytes

        public UInt16 TripPointTableOffset { get; set; }   // 2 Bytes

        public UInt16 FunctionListOffset { get; set; }   // 2 Bytes

        public byte BaudCodePort0 { get; set; }       // 1 Byte

        public byte BaudCodePort1 { get; set; }       // 1 Byte

        public UInt16 ConnectionTimeout { get; set; }  // 2 Bytes

        public UInt16 BytecodeExecutionLimit { get; set; }  // 2 Bytes

        public UInt16 SoftwareOffset { get; set; }         // 2 Bytes

        public byte Reserved { get; set; }            // <-- 23 byte!

        #endregion Properties



        #region Methods

        public Collection<byte> Bytes(ByteOrder byteOrder)
        {
            // Byte offsets are Signature 0, Checksum 2, Size 4, the four table offsets 6 to 13,
            // baud codes 14 and 15, timeout 16, execution limit 18, software offset 20 and
            // Reserved 22. That totals 23 bytes, matching HeaderSize.
            var bytes = new List<byte>(CanModuleSettings.HeaderSize);
            bytes.AddRange(BitConverter.GetBytes(Signature));                    // 2 Bytes
            bytes.AddRange(BitConverter.GetBytes(Checksum));                     // 2 Bytes
            bytes.AddRange(BitConverter.GetBytes(Size));                         // 2 Bytes
            bytes.AddRange(BitConverter.GetBytes(CanMessageTableOffset));        // 2 Bytes
            bytes.AddRange(BitConverter.GetBytes(InputTableOffset));             // 2 Bytes
            bytes.AddRange(BitConverter.GetBytes(TripPointTableOffset));         // 2 Bytes
            bytes.AddRange(BitConverter.GetBytes(FunctionListOffset));           // 2 Bytes
            bytes.Add(BaudCodePort0);                                            // 1 Byte
            bytes.Add(BaudCodePort1);                                            // 1 Byte
            bytes.AddRange(BitConverter.GetBytes(ConnectionTimeout));                  // 2 Bytes
            bytes.AddRange(BitConverter.GetBytes(BytecodeExecutionLimit));       // 2 Bytes
            bytes.AddRange(BitConverter.GetBytes(SoftwareOffset));               // 2 Bytes
            bytes.Add(Reserved);                                                 // 1 Byte

            return new Collection<byte>(bytes);
        }

        #endregion Methods



        #region Constructors

        public CanModuleHeader()
        {
            Signature = CanModuleSettings.HeaderSignature;
        }

        #endregion Constructors
    }
}
