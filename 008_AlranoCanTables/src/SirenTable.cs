using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.CanTables.Headers;
using Alrano.IO.Siren;
using Alrano.IO.Enums;
using Alrano.WPF;
using Alrano.Utilities.Checksums;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CanTables
{
	/// <summary>
	/// Represents a CANtools siren table.
	/// </summary>
	public class SirenTable
	{
		#region Properties

		/// <summary>
		/// The header is rebuilt on every call to Bytes: its counts, offsets, size and checksum are
		/// overwritten there, so values set from outside only survive until the next serialisation.
		/// </summary>
		public SirenTonesHeader Header { get; set; }
		/// <summary>
		/// SirenBytes is cleared and rebuilt by each call to Bytes, so it holds the bytes of the
		/// latest call only.
		/// </summary>
		public Collection<byte> SirenBytes { get; private set; }
		public SirenSequenceCollection SirenSequences { get; private set; }
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the SirenTable class. Initializes all properties with default values.
		/// </summary>
		public SirenTable()
			: this(new SirenSequenceCollection())
		{

		}

		/// <summary>
		/// Initializes a new instance of the SirenTable class. Initializes all properties with the corresponding parameter properties. 
		/// </summary>
		/// <param name="sirenSequences">SirenSequenceCollection object that will be contained into SirenSequenceCollection property of new SirenTable object.</param>
		public SirenTable(SirenSequenceCollection sirenSequences)
		{
			Header = new SirenTonesHeader();
			SirenBytes = new Collection<byte>();
			SirenSequences = sirenSequences;
		}

		/// <summary>
		/// Initializes a new instance of the SirenTable class using a collection of bytes read from a CANtools configuration file.
		/// </summary>
		/// <param name="bytes">Collection of bytes parsed from the configuration file.</param>
		public SirenTable(Collection<byte> bytes)
		{
			Header = new SirenTonesHeader();
			SirenBytes = new Collection<byte>();
			SirenSequences = new SirenSequenceCollection();
			// Reads only the header fields and the index block; the tone bytes are not parsed
			// here, and the sequences come back through GetSirenSequenceFromIndex.
			LoadSirenTableFromBytes(bytes);
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Returns a collection of bytes that represents this SirenTable object configuration.
		/// </summary>
		/// <param name="byteOrder">The desired Endianness (Byte Order) of the output table. LittleEndian for CENCOM configuration files, BigEndian for CAN configuration files.</param>
		public Collection<byte> Bytes(ByteOrder byteOrder)
		{
			// The table is built first with the old checksum in the header, and bytes 2 and 3 are
			// patched afterwards, so the CRC covers only what follows byte 6.
			Collection<byte> result = BuildHeaderAndSirenTable(byteOrder);

			try
			{
				// The CRC starts at byte 6, skipping signature, checksum and size, so patching the
				// checksum afterwards cannot change the value it covers.
				Header.Checksum = CumulativeCrc16.CalculateCrc(result, 6);
				// The checksum goes in the same byte order as the other header words. For example,
				// 0x1234 is written as 12 34 in big endian and as 34 12 in little endian.
				result[2] = (byteOrder == ByteOrder.BigEndian) ? (byte)(Header.Checksum >> 8) : (byte)(Header.Checksum & 255);
				result[3] = (byteOrder == ByteOrder.BigEndian) ? (byte)(Header.Checksum & 255) : (byte)(Header.Checksum >> 8);
			}
			catch (IndexOutOfRangeException)
			{
				// If we are here, we are unable to update the checksum because the result does not contain two characters in the appropriate locations.
				throw;
			}

			return result;
		}
		#endregion

		#region Private Methods

		private void AddUniqueSirenAndConstantTonesFromSequences(SirenSequence ss, SirenToneCollection sirenTones, ConstantToneCollection constantTones)
		{
			// A null sequence or a sequence with no steps adds nothing, not even to
			// SirenSequences.
			if (ss == null) return;
			if (ss.Sequence == null) return;

			foreach (SirenTone st in ss.Sequence)
			{
				// Constant and up tones go into one shared table, and AddUniqueReference keeps
				// only the first copy of each object. A tone used by several sirens is therefore
				// stored once.
				if (st.ConstantToneObject != null) constantTones.AddUniqueReference(st.ConstantToneObject);
				if (st.UpToneObject != null) constantTones.AddUniqueReference(st.UpToneObject);
				// Instructions are steps of a sequence, not tones, so they never get an entry in
				// the siren tone table.
				if (!(st is SirenSequenceInstruction)) sirenTones.AddUniqueReference(st);
			}
			SirenSequences.AddUniqueReference(ss);
		}

		private Collection<byte> BuildSirenToneIndexBlock(ByteOrder byteOrder)
		{
			Collection<byte> result = new Collection<byte>();
			foreach (SirenSequence ss in SirenSequences)
			{
				// The placeholder sequence named None takes no slot in the index block.
				if (ss.Name != Properties.Strings.None)
				{
					result.Add((byteOrder == ByteOrder.BigEndian) ? ss.UniqueIndex[0] : ss.UniqueIndex[1]);
					result.Add((byteOrder == ByteOrder.BigEndian) ? ss.UniqueIndex[1] : ss.UniqueIndex[0]);
				}
			}
			// The block is fixed at 30 bytes, which is 15 two-byte indexes. More than 15 named
			// sequences throws, and fewer are padded with zeros; the loader skips those zero
			// entries.
			if (result.Count > Alrano.IO.Constants.SIREN_TONE_INDEX_BLOCK_SIZE) throw new OverflowException(Properties.Strings.SirenSequenceIndexBlockSizeError);
			while (result.Count < Alrano.IO.Constants.SIREN_TONE_INDEX_BLOCK_SIZE) result.Add(0);

			return result;
		}
		// Note: This method has side-effects since it modifies properties of child objects.
		private Collection<byte> BuildHeaderAndSirenTable(ByteOrder byteOrder)
		{
			Collection<byte> result = new Collection<byte>();
			SirenToneCollection uniqueSirenTones = new SirenToneCollection();
			ConstantToneCollection uniqueConstantTones = new ConstantToneCollection();

			foreach (SirenSequence ss in SirenSequences)
			{
				if (ss.Name != Properties.Strings.None) AddUniqueSirenAndConstantTonesFromSequences(ss, uniqueSirenTones, uniqueConstantTones);
			}
			foreach (SirenTone st in uniqueSirenTones)
			{
				st.UpdateIndexesIntoConstantToneTable(uniqueConstantTones);
			}

			Collection<byte> uniqueSirenToneBytes = uniqueSirenTones.ToByteCollection();
			Collection<byte> constantToneIndexBytes = uniqueConstantTones.ToByteCollection();
			Collection<byte> sirenSequenceIndexBytes = SirenSequences.GetSirenToneIndexesFromSequences(uniqueSirenTones);

			Header.ConstantToneCount = (byte)uniqueConstantTones.Count;
			// One is subtracted because the collection is expected to hold the None placeholder
			// besides the real sequences; the count is cast to a byte.
			Header.SirenToneCount = (byte)(SirenSequences.Count - 1);
			// Offsets are measured from the start of this table, so the constant tones begin right
			// after the header, at Header.Size.
			Header.Size = Header.Bytes(byteOrder).Count;
			Header.ConstantTonesOffset = Header.Size;
			// Each constant tone offset takes 2 bytes. With a 16-byte header and 3 constant tones,
			// for example, the siren tones start at 16 + 6 = 22.
			Header.SirenTonesOffset = Header.ConstantTonesOffset + (Header.ConstantToneCount * 2);
			Header.SirenSequencesOffset = Header.SirenTonesOffset + uniqueSirenToneBytes.Count;
			// GetSirenSequenceOffsetList(0) is called only to measure the list's length, since the
			// absolute addresses it needs are not known yet.
			int constantTonesAbsoluteStartAddress = Header.SirenSequencesOffset + SirenSequences.GetSirenSequenceOffsetList(0).Count;
			int sirenTonesAbsoluteStartAddress = constantTonesAbsoluteStartAddress + constantToneIndexBytes.Count;

			// Here we build the constant tones offset list FIRST so we can write constant tones offsets AFTER our iteration.
			uniqueConstantTones.UpdateConstantTonesListAddress(constantTonesAbsoluteStartAddress);
			// The constant tone addresses must be set before the offset list is produced, because
			// that list is built from those addresses.
			Collection<byte> constantToneOffsetCollection = uniqueConstantTones.GetConstantToneOffsetCollection(byteOrder, constantTonesAbsoluteStartAddress);

			// Start building the siren table result...
			SirenBytes.Clear();
			SirenBytes.AddRange(constantToneOffsetCollection);                                                          // First, our constant tones list...
			SirenBytes.AddRange(uniqueSirenToneBytes);                                                                   // ...and then our siren tones.
			Collection<byte> sirenSequenceOffsetList = SirenSequences.GetSirenSequenceOffsetList(sirenTonesAbsoluteStartAddress);
			SirenBytes.AddRange(sirenSequenceOffsetList);																// We can write our siren sequences offsets now.
			SirenBytes.AddRange(constantToneIndexBytes);                                                                // We can now write our constant tone indexes since we are done writing our offsets...
			SirenBytes.AddRange(sirenSequenceIndexBytes);                                                               // ...followed by our sequence indices (one per button)
			// IndexBlockOffset is taken before the index block is appended, so it points at the
			// block's first byte, counted from the start of the header.
			Header.IndexBlockOffset = Header.Size + SirenBytes.Count;
			SirenBytes.AddRange(BuildSirenToneIndexBlock(byteOrder));													// ...followed by our indexes (two bytes per index).

			// Until this line, Header.Size still holds the bare header length that the offsets
			// above were computed from. Moving this line earlier would shift every offset.
			Header.Size = SirenBytes.Count + Header.Size;   // update our header size WAIT UNTIL LAST WHEN ALL DATA STRUCTURES HAVE BEEN CREATED

			result.AddRange(Header.Bytes(byteOrder));
			result.AddRange(SirenBytes);
			return result;
		}

		private void LoadSirenTableFromBytes(Collection<byte> bytes)
		{
			// The header words are always read low byte first, whatever the order used when
			// writing. Only little-endian tables load correctly here.
			Header.Checksum = (bytes[3] << 8) + bytes[2];
			Header.Size = (bytes[5] << 8) + bytes[4];
			Header.ConstantTonesOffset = (bytes[7] << 8) + bytes[6];
			Header.SirenTonesOffset = (bytes[9] << 8) + bytes[8];
			Header.SirenSequencesOffset = (bytes[11] << 8) + bytes[10];
			Header.ConstantToneCount = bytes[12];
			Header.SirenToneCount = bytes[13];
			Header.IndexBlockOffset = (bytes[15] << 8) + bytes[14];

			// The index block is taken to run to the end of the data, so anything stored after it
			// would also be read as indexes.
			Collection<byte> indexBytes = bytes.GetRange(Header.IndexBlockOffset, bytes.Count - Header.IndexBlockOffset) as Collection<byte>;
			SirenSequences.Clear();
			for (int currentIndex = 0; currentIndex < indexBytes.Count; currentIndex = currentIndex + 2)
			{
				// The pair is swapped into high-byte, low-byte order. An odd-length block would
				// throw on the last read.
				Collection<byte> sirenSequenceIndex = new Collection<byte> { indexBytes[currentIndex + 1], indexBytes[currentIndex] };
				// A value of zero marks a padding slot in the index block, not a sequence.
				if (((sirenSequenceIndex[1] << 8) + sirenSequenceIndex[0]) != 0)
				{   // If this is a meaningful index and not a dummy 16 bit index, we add the sequence at the associated index...
					SirenSequences.AddUniqueReference(SirenToneCollection.GetSirenSequenceFromIndex(sirenSequenceIndex));
				}
			}
		}
		#endregion
	}
}
