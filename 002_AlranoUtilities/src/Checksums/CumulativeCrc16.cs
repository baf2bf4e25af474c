using System;
using System.Collections.Generic;

namespace Alrano.Utilities.Checksums
{
	public static class CumulativeCrc16
	{
		/// <summary>
		/// Calculate one CRC entry
		/// </summary>
		public static int CalcEntry(byte input)
		{
			// Builds the entry for one byte by XORing a shifting polynomial for each set bit.
			// After bit 7, i overflows to 0 and the loop ends.
			byte i = 1;
			ushort crc16poly = 0xc0c1;
			ushort result = 0x0000;
			while (i > 0)
			{
				if ((input & i) > 0)
					result = (ushort)(result ^ crc16poly);
				crc16poly = (ushort)((crc16poly << 1) ^ 0x4003);
				i <<= 1;
			}
			return (result);
		}

		/// <summary>
		/// Standard Crc calculation
		/// </summary>
		public static int CalculateCrc(IEnumerable<byte> data)
		{
			return CalculateCrc(data, 0);
		}

		/// <summary>
		/// Standard Crc calculation
		/// </summary>
		public static int CalculateCrc(IEnumerable<byte> data, int startIndex)
		{
			if (data == null)
			{
				throw new ArgumentNullException(Properties.Resources.nullByteArray, Properties.Resources.nullByteArrayMessage);
			}
			return Calculate(data, startIndex);
		}

		/// <param name="data">An IEnumerable collection of bytes.</param>
		/// <param name="startPosition">The position of the Enumerator to use.</param>
		private static ushort Calculate(IEnumerable<byte> data, int startPosition)
		{
			// The whole sequence is copied before startPosition is applied. Bytes before
			// startPosition are ignored.
			List<byte> d = new List<byte>(data);
			ushort crc16 = 0;
			for (int loop = startPosition; loop < d.Count; loop++)
			{
				byte temp = d[loop];
				// The low byte of crc XOR the data byte selects the entry, which is XORed with the
				// high byte shifted down. The seed is 0.
				crc16 = (ushort)((crc16 >> 8) ^ CalcEntry((byte)((crc16 & 0xff) ^ temp)));
			}
			return crc16;
		}
	}
}
