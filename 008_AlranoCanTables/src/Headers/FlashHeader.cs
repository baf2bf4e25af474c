using System;
using System.Collections.ObjectModel;
using Alrano.CanTables.Interfaces;
using Alrano.WPF;
using Alrano.IO.Enums;
using System.Collections.Generic;

namespace Alrano.CanTables.Headers
{
	/// <summary>
	/// Represents the header data of the flash portion of the CANtools configuration file. Contains two-byte values that indicate the checksum (two byte cumulative CRC), 
	/// signature, size, and the offsets of the sequence pointers, sequences and root patterns, as well as the default cruise intensity.
	/// </summary>
	public class FlashHeader : ITableHeader
	{
		// <16><MF_Size><Size of this structure: 14 bytes>
		public int Size { get; set; }

		// <16><MF_Checksum><Cumulative CRC of input list, output commands, pattern data, and program code>
		public int Checksum { get; set; }
		
		// <16><MF_Signature><Contains the value 0x4001>
		public int Signature
		{
			get
			{
				// The signature is fixed; in big endian it is written as 40 01.
				return 0x4001;
			}
		}

		// <16><MF_SequencePointersStart><Byte offset of first sequence pointer entry>
		public int SequencePointersStart { get; set; }

		// <16><MF_SequencesStart><Byte offset of first sequence step>
		public int SequencesStart { get; set; }

		// <16><MF_RootPatternsStart><Byte Offset of the diagnostic commands>
		public int RootPatternsStart { get; set; }

		// <8><MF_DefaultCruiseIntensity><Intensity of the traffic advisor cruise pattern>
		public byte DefaultCruiseIntensity { get { return 9; } }

		// <8><MF_Unused><Unused>
		public byte Unused { get { return 0; } }

		/// <summary>
		/// Initializes a new instance of the FlashHeader class.
		/// </summary>
		public FlashHeader()
		{

		}

		/// <summary>
		/// Returns a collection of bytes that represents the Flash Header configuration.
		/// </summary>
		/// <param name="byteOrder">The desired Endianness (Byte Order) of the output table. LittleEndian for CENCOM configuration files, BigEndian for CAN configuration files.</param>
		public Collection<byte> Bytes(ByteOrder byteOrder)
		{
			// This writes 14 bytes, matching the size in the structure comment, but the
			// constructor never sets Size, so it stays 0 until the caller assigns it.
			Collection<byte> result = new Collection<byte>
			{
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Signature >> 8) : (byte)(Signature & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Signature & 255) : (byte)(Signature >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Checksum >> 8) : (byte)(Checksum & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Checksum & 255) : (byte)(Checksum >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Size >> 8) : (byte)(Size & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(Size & 255) : (byte)(Size >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(SequencePointersStart >> 8) : (byte)(SequencePointersStart & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(SequencePointersStart & 255) : (byte)(SequencePointersStart >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(SequencesStart >> 8) : (byte)(SequencesStart & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(SequencesStart & 255) : (byte)(SequencesStart >> 8),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(RootPatternsStart >> 8) : (byte)(RootPatternsStart & 255),
				(byteOrder == ByteOrder.BigEndian) ? (byte)(RootPatternsStart & 255) : (byte)(RootPatternsStart >> 8),
				DefaultCruiseIntensity,
				Unused
			};

			return result;
		}

		/// <summary>
		/// Returns a collection of bytes that represents the Flash Header configuration, minus the signature, checksum, and size values.
		/// </summary>
		/// <param name="byteOrder">The desired Endianness (Byte Order) of the output table. LittleEndian for CENCOM configuration files, BigEndian for CAN configuration files.</param>
		public Collection<byte> HeaderFreeBytes(ByteOrder byteOrder)
		{
			List<byte> truncatedList = new List<byte>(Bytes(byteOrder));
			// Drops the first 6 bytes, which are the signature, checksum and size words, leaving
			// the 8 bytes from SequencePointersStart onward. This relies on those three words
			// being written first.
			truncatedList.RemoveRange(0, 6);	// don't include the signature, checksum, or size
			return new Collection<byte>(truncatedList);
		}
}
}
