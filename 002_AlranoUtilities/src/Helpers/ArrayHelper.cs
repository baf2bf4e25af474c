using System;

namespace Alrano.Utilities.Helpers
{
	/// <summary>
	/// Array joins and slices; each returns a new array and leaves its inputs as they are.
	/// </summary>
	public static class ArrayHelper
	{
		public static T[] Combine<T>(this T[] first, T[] second)
		{
			var result = new T[first.Length + second.Length];
			first.CopyTo(result, 0);
			second.CopyTo(result, first.Length);
			return result;
		}

		public static T[] ReverseArray<T>(this T[] array)
		{
			var result = (T[])array.Clone();
			Array.Reverse(result);
			return result;
		}

		public static T[] GetSubArray<T>(this T[] array, int startIndex, int length)
		{
			var result = new T[length];
			Array.Copy(array, startIndex, result, 0, length);
			return result;
		}
	}
}
