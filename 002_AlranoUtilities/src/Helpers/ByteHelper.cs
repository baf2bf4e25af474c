using System;

namespace Alrano.Utilities.Helpers
{
	/// <summary>
	/// Resizing of byte arrays.
	/// </summary>
	public static class ByteHelper
	{
		/// <summary>
		/// Pads after the existing bytes, so a little-endian value keeps its value.
		/// </summary>
		public const bool PadRight = true;

		/// <summary>
		/// Returns a copy of the bytes cut or padded with zeros to the given size, padded after
		/// them (padRight) or before them.
		/// </summary>
		public static byte[] ResizeAndPad(this byte[] bytes, int size, bool padRight)
		{
			var result = new byte[size];
			int count = Math.Min(size, bytes.Length);
			if (padRight)
				Array.Copy(bytes, 0, result, 0, count);
			else
				Array.Copy(bytes, bytes.Length - count, result, size - count, count);
			return result;
		}
	}
}
