using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.Utilities.Decompiler
{
	public static class DecompilerFunctions
	{
		/// <summary>
		/// Convert 16 bit value from little endian to big endian
		/// </summary>
		public static short Int16LittleEndianToBigEndian(int value)
		{
			// Swaps the two low bytes and drops anything above 16 bits, so 0x1234 becomes 0x3412.
			// The cast to short makes 0x0080 come back negative, as 0x8000.
			return (short)(((value >> 8) & 0xFF) + ((value << 8) & 0xFF00));
		}

		/// <summary>
		/// Convert 32 bit value from little endian to big endian
		/// </summary>
		public static int Int32LittleEndianToBigEndian(int value)
		{
			// Reverses all four bytes, so 0x12345678 becomes 0x78563412. The last term masks after
			// the arithmetic shift, so a negative input does not carry sign bits into the low
			// byte.
			return ((value & 0xFF) << 24) + ((value & 0xFF00) << 8) + ((value & 0xFF0000) >> 8) + ((value >> 24) & 0xFF);
		}

		/// <summary>
		/// Switch endian for a value
		/// </summary>
		public static int Int32SwitchEndian(int value)
		{
			// Only the low 16 bits take part. 0x1234 returns 0x3412, and the result is always in
			// 0..65535.
			byte[] data = BitConverter.GetBytes((ushort)value);
			Array.Reverse(data);
			return BitConverter.ToUInt16(data, 0);
		}

		/// <summary>
		/// Function to convert a string of hex value bytes into an Int32
		/// </summary>
		/// <param name="value">The hex string to convert to a real Int32</param>
		/// <returns>An Int32 value</returns>
		public static int HexStringToInt32(this string value)
		{
			// Loop through the hex string and twidle bits to extract the value
			bool firstHexChar = true;
			// Each character adds four bits, so "1A3" gives 0x1A3 = 419. With more than eight
			// characters the leading ones are shifted out.
			int output = 0;
			for (int i = 0; i < value.Length; i++)
			{
				// Move to the left 4 bits if this is not the first hex char
				if (!firstHexChar)
					output <<= 4;
				else
					firstHexChar = false;

				// Get the bits for the value
				output |= HexCharToInt32(value.ToUpper(System.Globalization.CultureInfo.CurrentCulture)[i]);
			}
			return output;
		}

		/// <summary>
		/// A  function that converts a single hex character to a 32 bit value
		/// </summary>
		public static int HexCharToInt32(char value)
		{
			// Only uppercase letters are matched; HexStringToInt32 uppercases before calling this.
			// Any other character gives -1.
			switch (value)
			{
				case '0': return 0;
				case '1': return 1;
				case '2': return 2;
				case '3': return 3;
				case '4': return 4;
				case '5': return 5;
				case '6': return 6;
				case '7': return 7;
				case '8': return 8;
				case '9': return 9;
				case 'A': return 10;
				case 'B': return 11;
				case 'C': return 12;
				case 'D': return 13;
				case 'E': return 14;
				case 'F': return 15;
				default: return -1;
			}
		}

		/// <summary>
		/// Converts an array of bytes to a hex string
		/// </summary>
		/// <param name="byteList">What to convert</param>
		/// <param name="switchEndian">Whether to switch endian on the conversion</param>
		public static string ToHexString(Collection<byte> byteList, bool switchEndian)
		{
			string output = string.Empty;
			// A null list gives an empty string, not an exception.
			if (byteList != null)
			{
				// With switchEndian the last byte is written first, so {0x12, 0x34} gives "3412"
				// instead of "1234".
				if (switchEndian)
				{
					for (int x = byteList.Count - 1; x >= 0; x--)
						output += byteList[x].ToString("X2", System.Globalization.CultureInfo.CurrentCulture);
				}
				else
				{
					for (int x = 0; x < byteList.Count; x++)
						output += byteList[x].ToString("X2", System.Globalization.CultureInfo.CurrentCulture);
				}
			}
			return output;
		}

		/// <summary>
		/// Converts an array of bytes to a bit string
		/// </summary>
		/// <param name="byteList">What to convert</param>
		/// <param name="switchEndian">Whether to switch endian on the conversion</param>
		public static string ToBitString(Collection<byte> byteList, bool switchEndian)
		{
			string output = string.Empty;
			foreach (byte by in byteList)
			{
				// The flag works as in ToHexString. False keeps byte order;
				// true prepends each byte, so {0x01, 0x02} gives "0000001000000001".
				if (!switchEndian)
				{
					output += Convert.ToString(by, 2).PadLeft(8, '0');
				}
				else
				{
					output = Convert.ToString(by, 2).PadLeft(8, '0') + output;
				}
			}
			return output;
		}

		/// <summary>
		/// Convert a 4 byte array to nubmers
		/// </summary>
		public static int ToInt32(Collection<byte> byteValue, bool switchEndian)
		{
			// {0x01, 0x02} gives "0201" = 513 with switchEndian and "0102" = 258 without. An empty
			// list gives 0.
			return HexStringToInt32(ToHexString(byteValue, switchEndian));
		}

		/// <summary>
		/// Converts a hex string to a byte array
		/// </summary>
		/// <param name="value">what to convert</param>
		/// <param name="switchEndian">Whether to switch endian on the conversion</param>
		/// <returns>An array of bytes</returns>
		public static ReadOnlyCollection<byte> ToByteArray(string value, bool switchEndian)
		{
			List<byte> output = new List<byte>();
			// A null or empty string yields an empty collection.
			if (!string.IsNullOrEmpty(value))
			{
				if (switchEndian)
				{
					// Parse the hex string
					return new ReadOnlyCollection<byte>(SoapHexBinary.Parse(SwitchEndian(value)).Value);
				}
				else
				{
					// Parse the hex string
					return new ReadOnlyCollection<byte>(SoapHexBinary.Parse(value).Value);
				}
			}
			return new ReadOnlyCollection<byte>(output);
		}

		/// <summary>
		/// Switches the endian on a string value
		/// </summary>
		/// <param name="value">The string to be converted</param>
		public static string SwitchEndian(string value)
		{
			string output = string.Empty;
			// Takes pairs from the end, so "123456" becomes "563412". With an odd length the first
			// character is dropped: "12345" gives "4523".
			for (int x = value.Length - 1; x - 1 >= 0; x -= 2)
			{
				output += value.Substring(x - 1, 2);
			}
			return output;
		}

		/// <summary>
		/// Switches the endian on a Collection
		/// </summary>
		public static ReadOnlyCollection<byte> SwitchEndian(Collection<byte> byteList)
		{
			// Works on a copy, so the caller's collection keeps its order.
			List<byte> result = new List<byte>();
			byteList.ForEach(i => result.Add(i));
			result.Reverse();
			return new ReadOnlyCollection<byte>(result);
		}

		/// <summary>
		/// Gets the difference of two collections like the Linq Difference does
		/// </summary>
		public static IEnumerable<T> Difference<T>(IEnumerable<T> list1, IEnumerable<T> list2)
		{
			// Except has set semantics, so duplicates collapse: {1,1,2} minus {2} yields {1}.
			return list1.Select(d => d).Except(list2.Select(c => c));
		}

		/// <summary>
		///  Gets the difference of two collections (Observable) like the Linq Difference does
		/// </summary>
		public static ObservableCollection<T> Difference<T>(ObservableCollection<T> list1, ObservableCollection<T> list2)
		{
			// Both inputs are snapshotted, so the result is a new collection that is not linked to
			// either source.
			return new ObservableCollection<T>(Difference<T>(list1.ToList(), list2.ToList()));
		}

		/// <summary>
		/// Checks a string for the presence of non-hex characters.
		/// </summary>
		/// <param name="value">The string to check</param>
		public static bool IsNotHex(this string value)
		{
			// Matches anything that is not a hex character
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"[^0-9a-fA-F]");
			// An empty string has no match and returns false.
			var match = regex.Match(value);
			return match.Success;
		}
	}
}
