using System;
using System.Collections.ObjectModel;
using Alrano.CanTables.Interfaces;
using Alrano.WPF;
using Alrano.IO.Enums;

namespace Alrano.CanTables.Headers
{
	/// <summary>
	/// Represents the header data of the CANtools configuration file. Contains two-byte values that indicate the module checksum (two byte cumulative CRC), 
	/// module signature, size of each of three structures from which the Input, Operation, and Pattern tables are generated, as well as the number of inputs 
	/// accepted by the configuration file and the module count (either a single module or a fleet of modules).
	/// </summary>
	public class CoreHeader : ITableHeader
	{
		// <bits><Shortname><description>
		// <16><MS_InputConfigStart><Byte offset of first input configuration entry>
		public int InputConfigStart { get; protected internal set; }

		// <16><MS_InputPriorityStart><Byte offset of first input priority entry>
		public int InputPriorityStart { get; protected internal set; }

		// <16><MS_InputStateStart><Byte offset of first input state entry>
		public int InputStateStart { get; protected internal set; }

		// <16><MS_OperationStart><Byte offset of first operation entry>
		public int OperationStart { get; protected internal set; }

		// <16><MS_PatternStart><Byte offset of first traffic advisor pattern>
		public int PatternStart { get; protected internal set; }

		// <8><MS_NumberOfInputs><Number of input sequences in a single module> 
		public byte NumberOfInputs { get; protected internal set; }

		// <8><MS_NumberOfTAPatterns><Number of internally generated TA patterns>
		 public byte NumberOfTAPatterns { get; protected internal set; }

		// <8><MS_LowPowerDutyCycle><Value of the low power mode intensity>
		public byte LowPowerDutyCycle { get; protected internal set; }

		// <8><MS_ModuleCount><Number of CAN modules included. Zero indicates NOT a fleet>
		public byte ModuleCount { get; protected internal set; }

		// <16><MS_ModuleListOffset><Byte offset of the start of the fleet module list>
		public int ModuleListOffset { get; protected internal set; }

		// <16><MS_SirenDataOffset><Byte offset of the start of the siren tables>
		public int SirenDataOffset { get; protected internal set; }

		// <16><MS_GuiDataOffset><Byte offset of the start of the CANtrol GUI data>
		public int GuiDataOffset { get; protected internal set; }

		// <16><MS_ThirdPartyFilenameOffset><Byte offset of the Third Party Filename>
		public int ThirdPartyFilenameOffset { get; protected internal set; }

		/// <summary>
		/// Initializes a new instance of the CoreHeader class and initializes the Size property with a default value.
		/// </summary>
		public CoreHeader()
		{
			// 28 is the byte count written by Bytes: 12 two-byte words and 4 single bytes.
			Size = 28;
		}

		/// <summary>
		/// Returns a collection of bytes that represents the CoreHeader object property values.
		/// </summary>
		/// <param name="byteOrder">The desired Endianness (Byte Order) of the output table. LittleEndian for CENCOM configuration files, BigEndian for CAN configuration files.</param>
		public Collection<byte> Bytes(ByteOrder byteOrder)
		{
			// Field order matches the file layout: signature, checksum, size, then the offsets. A
			// two-byte field has its high byte first in big endian and its low byte first
			// otherwise. Values above 0xFFFF lose their upper bits.
			Collection<byte> result = new Collection<byte>
			{
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Signature >> 8) : (byte)(Signature & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Signature & 255) : (byte)(Signature >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Checksum >> 8) : (byte)(Checksum & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Checksum & 255) : (byte)(Checksum >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Size >> 8) : (byte)(Size & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Size & 255) : (byte)(Size >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputConfigStart >> 8) : (byte)(InputConfigStart & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputConfigStart & 255) : (byte)(InputConfigStart >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputPriorityStart >> 8) : (byte)(InputPriorityStart & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputPriorityStart & 255) : (byte)(InputPriorityStart >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputStateStart >> 8) : (byte)(InputStateStart & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(InputStateStart & 255) : (byte)(InputStateStart >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(OperationStart >> 8) : (byte)(OperationStart & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(OperationStart & 255) : (byte)(OperationStart >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(PatternStart >> 8) : (byte)(PatternStart & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(PatternStart & 255) : (byte)(PatternStart >> 8),
				NumberOfInputs,
				NumberOfTAPatterns,
				LowPowerDutyCycle,
				ModuleCount,
				(byteOrder == ByteOrder.BigEndian) ? (byte)(ModuleListOffset >> 8) : (byte)(ModuleListOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(ModuleListOffset & 255) : (byte)(ModuleListOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(SirenDataOffset >> 8) : (byte)(SirenDataOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(SirenDataOffset & 255) : (byte)(SirenDataOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(GuiDataOffset >> 8) : (byte)(GuiDataOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(GuiDataOffset & 255) : (byte)(GuiDataOffset >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(ThirdPartyFilenameOffset >> 8) : (byte)(ThirdPartyFilenameOffset & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(ThirdPartyFilenameOffset & 255) : (byte)(ThirdPartyFilenameOffset >> 8)
			};

			// The checksum field is written as it stands; the caller must fill it in once the
			// whole table is known.
			return result;
		}

		// <16><MS_Checksum><CRC check for main board>
		public int Checksum { get; set; }

		// <16><MS_Signature><Contains the value 0x0004>
		public int Signature
		{
			get
			{
				// The signature is fixed and cannot be set, so it is written the same way for
				// every module.
				return 0x0004;
			}
		}

		// <16><MS_Size><Size of this structure: 28 bytes>
		public int Size { get; set; }
	}
}
