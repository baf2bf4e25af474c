using System;
using System.Collections.ObjectModel;
using Alrano.CanTables.Interfaces;
using Alrano.WPF;
using Alrano.IO.Enums;

namespace Alrano.CanTables.Headers
{
	/// <summary>
	/// Represents the header data of the CANtrol GUI configuration table. Contains two-byte values that indicate the checksum (two byte cumulative CRC), 
	/// signature, size of the table, the offset to all strings in the table, and byte values that represent the control head and arm styles.
	/// </summary>
	public class CantrolGuiHeader : ITableHeader
	{
		/// <summary>
		/// The four format signatures run one after another, from 0xF003 to 0xF006. The constructor
		/// always selects VersionFour.
		/// </summary>
		public const int VersionOne = 0xF003;
		public const int VersionTwo = 0xF004;
		public const int VersionThree = 0xF005;
		public const int VersionFour = 0xF006;

		// <bits><Shortname><description>
		// <16><GS_SoftwareVersionNumberOffset><Byte offset of the software version number>
		public int SoftwareVersionNumberOffset { get; set; }

		// <16><GS_InputAbbreviationsOffset><Byte offset of the first input abbreviation>
		public int InputAbbreviationsOffset { get; set; }

		// <16><GS_InputNamesOffset><Byte offset of the first input name>
		public int InputNamesOffset { get; set; }

		// <16><GS_InputImageIndexesOffset><Byte offset of the first input button image table>
		public int InputImageIndexesOffset { get; set; }

		// <16><GS_LightbarOffset><Byte offset of the first lightbar control byte>
		public int LightbarOffset { get; set; }

		// <16><GS_OutputNamesOffset><Byte offset of the first output name>
		public int OutputNamesOffset { get; set; }

		// <16><GS_OutputTypesOffset><Byte offset of the first output control type>
		public int OutputTypesOffset { get; set; }

		// <16><GS_OutputSimulatorPositionsOffset><Byte offset of the first output Simulator picture location>
		public int OutputSimulatorPositionsOffset { get; set; }

		// <8><GS_ControlHeadStyle><0 = Universal Control Head, 1 = Full Width /7 Buttons>
		public byte ControlHeadStyle { get; set; }

		// <8><GS_ArmStyle><0 = Universal Arm, 1 = K-1/K-2>
		public byte ArmStyle { get; set; }

		// <16><GS_AccessoryOneOffset><Byte offset of the second input accessory>
		public int AccessoryOneOffset { get; set; }

		// <16><GS_AccessoryTwoOffset><Byte offset of the third input accessory>
		public int AccessoryTwoOffset { get; set; }

		// <16><GS_CustomerInfoOffset><Byte offset of the customer information>
		public int CustomerInfoOffset { get; set; }
		
		// <16><GS_PatternListOffset><Byte offset of the pattern list>
		public int PatternListOffset { get; set; }

		// <8><GS_Expansion><Byte offset of expansion space>
		public byte Expansion { get; set; }
		
		// <16><GS_InputAccessoryOffset><Byte offset of the first input accessory>
		public int InputAccessoryOffset { get; set; }

		/// <summary>
		/// Initializes a new instance of the CantrolGuiHeader class and initializes the Size property with a default value.
		/// </summary>
		public CantrolGuiHeader()
		{
			// Size 35 fits the VersionFour layout that Bytes writes: 15 two-byte words plus
			// ControlHeadStyle, ArmStyle and Expansion (30 + 3 = 33 bytes), and the file's own
			// note gives 35 for the later versions. A header for another version needs both
			// Signature and Size set.
			Signature = VersionFour;
			Size = 35;
		}

		/// <summary>
		/// Returns a collection of bytes that represents the CantrolGuiHeader object property values.
		/// </summary>
		/// <param name="byteOrder">The desired Endianness (Byte Order) of the output table. LittleEndian for CENCOM configuration files, BigEndian for CAN configuration files.</param>
		public Collection<byte> Bytes(ByteOrder byteOrder)
		{
			// The field order is fixed by the file format. ControlHeadStyle, ArmStyle and
			// Expansion are single bytes placed between the word fields, so the offsets of later
			// fields depend on where they sit.
			Collection<byte> result = new Collection<byte>
			{
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Signature >> 8) : (byte)(Signature & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Signature & 255) : (byte)(Signature >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Checksum >> 8) : (byte)(Checksum & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Checksum & 255) : (byte)(Checksum >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Size >> 8) : (byte)(Size & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Size & 255) : (byte)(Size >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(SoftwareVersionNumberOffset >> 8) : (byte)(SoftwareVersionNumberOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(SoftwareVersionNumberOffset & 255) : (byte)(SoftwareVersionNumberOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputAbbreviationsOffset >> 8) : (byte)(InputAbbreviationsOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputAbbreviationsOffset & 255) : (byte)(InputAbbreviationsOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputNamesOffset >> 8) : (byte)(InputNamesOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputNamesOffset & 255) : (byte)(InputNamesOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputImageIndexesOffset >> 8) : (byte)(InputImageIndexesOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputImageIndexesOffset & 255) : (byte)(InputImageIndexesOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(LightbarOffset >> 8) : (byte)(LightbarOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(LightbarOffset & 255) : (byte)(LightbarOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(OutputNamesOffset >> 8) : (byte)(OutputNamesOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(OutputNamesOffset & 255) : (byte)(OutputNamesOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(OutputTypesOffset >> 8) : (byte)(OutputTypesOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(OutputTypesOffset & 255) : (byte)(OutputTypesOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(OutputSimulatorPositionsOffset >> 8) : (byte)(OutputSimulatorPositionsOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(OutputSimulatorPositionsOffset & 255) : (byte)(OutputSimulatorPositionsOffset >> 8),
				ControlHeadStyle,
				ArmStyle,
				(byteOrder == ByteOrder.BigEndian) ? (byte)(AccessoryOneOffset >> 8) : (byte)(AccessoryOneOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(AccessoryOneOffset & 255) : (byte)(AccessoryOneOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(AccessoryTwoOffset >> 8) : (byte)(AccessoryTwoOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(AccessoryTwoOffset & 255) : (byte)(AccessoryTwoOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(CustomerInfoOffset >> 8) : (byte)(CustomerInfoOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(CustomerInfoOffset & 255) : (byte)(CustomerInfoOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(PatternListOffset >> 8) : (byte)(PatternListOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(PatternListOffset & 255) : (byte)(PatternListOffset >> 8),
				Expansion,
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputAccessoryOffset >> 8) : (byte)(InputAccessoryOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputAccessoryOffset & 255) : (byte)(InputAccessoryOffset >> 8)
			};

			// The checksum is written as it currently stands; the caller must compute it and set
			// it first.
			return result;
		}

		// <16><GS_Checksum><CRC check for GUI portion of Module>
		public int Checksum { get; set; }

		// <16><GS_Signature><Contains the value GUI_SIGNATURE>
		// Signature is used to indicate a new configuration file format. This value is checked by the application.
		// Version One Signature:
		// 61443 = 0xF003
		// Version Two Signature:
		// 61444 = 0xF004
		// Version Three Signature:
		// 61445 = 0xF005
		// Version Four Signature:
		// 61446 = 0xF006
		public int Signature { get; set; }

		// <16><GS_Size><Size of this structure; version one (and two) = 15 bytes, version three (and below) 35 bytes>
		public int Size { get; set; }
	}
}
