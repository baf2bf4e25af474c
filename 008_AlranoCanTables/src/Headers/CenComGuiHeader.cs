using System;
using System.Collections.ObjectModel;
using Alrano.CanTables.Interfaces;
using Alrano.WPF;
using Alrano.IO.Enums;

namespace Alrano.CanTables.Headers
{
	// Note: The CENCOM portion of the CANtools configuration file (GUI data) matches the processor specific binary file format (CV007055) version 3, but
	// we are implementing it as our version 4 configuration table.
	public class CenComGuiHeader : ITableHeader
	{
		// <16><GC_Signature><Contains the value GUI_SIGNATURE>
		// The CENCOM portion of the CANtools configuration file (GUI data) matches the processor specific binary file format (CV007055) version 3.0.4, but
		// we are implementing it as our version 4 configuration table.
		public int Signature
		{
			get
			{
                // The signature is fixed; 203 fits in the low byte, so the high byte is always
                // zero.
                return 203;
			}
		}

		// <16><GC_Size><Size of this structure; version one 13 bytes, version two 14 bytes>
		public int Size { get; set; }

		// <16><GC_Checksum><CRC check for GUI portion of Module>
		public int Checksum { get; set; }

		// <16><GC_InputAbbreviationsOffset><Byte offset of the first input abbreviation>
		public int InputAbbreviationsOffset { get; set; }

		// <16><GC_InputNamesOffset><Byte offset of the first input name>
		public int InputNamesOffset { get; set; }

		// <16><GC_LightbarOffset><Byte offset of the first lightbar control byte>
		public int LightbarOffset { get; set; }

		// <8><GC_ControlHeadStyle><0 = Universal Control Head, 1 = Full Width /7 Buttons>
		public byte ControlHeadStyle { get; set; }

		// <8><GC_ArmStyle><0 = Universal Arm, 1 = K1/K2 Arm>
		public byte ArmStyle { get; set; }

		// <8><GC_Expansion><1 = expansion outputs fitted>
		public byte Expansion { get; set; }

		/// <summary>
		/// Initializes a new instance of the CenComGuiHeader class and initializes the Size property with a default value.
		/// </summary>
		public CenComGuiHeader()
		{
			// 15 matches the bytes written by Bytes: six two-byte words plus the two style bytes
			// and the expansion byte.
			Size = 15;
		}
		
		/// <summary>
		/// Returns a collection of bytes that represents the CenComGuiHeader object property values.
		/// </summary>
		/// <param name="byteOrder">The desired Endianness (Byte Order) of the output table. LittleEndian for CENCOM configuration files, BigEndian for CAN configuration files.</param>
		public Collection<byte> Bytes(ByteOrder byteOrder)
		{
			// Unlike the field order in the comments above, the checksum is written before the
			// size, giving signature, checksum, size, offsets, then the two style bytes.
			Collection<byte> result = new Collection<byte>
			{
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Signature >> 8) : (byte)(Signature & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Signature & 255) : (byte)(Signature >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Checksum >> 8) : (byte)(Checksum & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Checksum & 255) : (byte)(Checksum >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Size >> 8) : (byte)(Size & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Size & 255) : (byte)(Size >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputAbbreviationsOffset >> 8) : (byte)(InputAbbreviationsOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputAbbreviationsOffset & 255) : (byte)(InputAbbreviationsOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputNamesOffset >> 8) : (byte)(InputNamesOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputNamesOffset & 255) : (byte)(InputNamesOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(LightbarOffset >> 8) : (byte)(LightbarOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(LightbarOffset & 255) : (byte)(LightbarOffset >> 8),
				ControlHeadStyle,
				ArmStyle,
				Expansion
			};

			return result;
		}
	}
}
