using System;
using System.Globalization;

namespace Alrano.Utilities.Helpers
{
	/// <summary>
	/// Reads values from the text of XML nodes and attributes. Missing text gives the type's
	/// default value (an empty array for bytes).
	/// </summary>
	public static class XmlHelper
	{
		/// <summary>
		/// "0x1234" (or "1234") gives { 0x12, 0x34 }, most significant byte first; an odd digit
		/// count is read as if it had a leading zero.
		/// </summary>
		public static byte[] HexToBytes(string text)
		{
			if (string.IsNullOrEmpty(text))
				return new byte[0];

			string digits = text.Trim();
			if (digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				digits = digits.Substring(2);
			if (digits.Length % 2 != 0)
				digits = "0" + digits;

			return GlobalFunctions.HexStringToByteArray(digits);
		}

		public static byte HexToByte(string text)
		{
			return string.IsNullOrEmpty(text) ? (byte)0 : Convert.ToByte(text.Trim(), 16);
		}

		public static T ToType<T>(string text)
		{
			return string.IsNullOrEmpty(text) ? default(T) : (T)Convert.ChangeType(text.Trim(), typeof(T), CultureInfo.InvariantCulture);
		}

		public static Guid ToGuid(string text)
		{
			return string.IsNullOrEmpty(text) ? Guid.Empty : new Guid(text.Trim());
		}
	}
}
