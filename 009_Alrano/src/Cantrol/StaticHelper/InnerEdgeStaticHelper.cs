/*
 * Maps a lighthead count and a bitmap byte to an inner edge driver position of 0 or 1, using a
 * fixed set of bitmap values for each supported count.
 */
using System;

namespace Alrano.Cantrol.StaticHelper
{
	#region InnerEdgeStaticHelper

	public static class InnerEdgeStaticHelper
	{
		#region Methods

		/// <summary>
		/// Evaluates LightheadCount and Bitmap to determine the inner edge driver position.
		/// </summary>
		public static int GetBarPosition(int lightheadCount, byte bitmap)
		{
			switch (lightheadCount)
			{
				// For 8 lightheads, bitmap 5 gives position 1 and bitmap 7 gives position 0.
				case 8:
					if (bitmap.Equals((byte)3) ||
						 bitmap.Equals((byte)4) ||
						 bitmap.Equals((byte)5) ||
						 bitmap.Equals((byte)6) ||
						 bitmap.Equals((byte)13) ||
						 bitmap.Equals((byte)14))
					{
						return 1;
					}
					else
					{
						return 0;
					}
				case 6:
					if (bitmap.Equals((byte)4) ||
						 bitmap.Equals((byte)5) ||
						 bitmap.Equals((byte)13) ||
						 bitmap.Equals((byte)14))
					{
						return 1;
					}
					else
					{
						return 0;
					}
				// The 12-lighthead set is the 8-lighthead set plus 11 and 12.
				case 12:
					if (bitmap.Equals((byte)3) ||
						 bitmap.Equals((byte)4) ||
						 bitmap.Equals((byte)11) ||
						 bitmap.Equals((byte)12) ||
						 bitmap.Equals((byte)5) ||
						 bitmap.Equals((byte)6) ||
						 bitmap.Equals((byte)13) ||
						 bitmap.Equals((byte)14))
					{
						return 1;
					}
					else
					{
						return 0;
					}
				// Counts other than 8, 6 and 12 give position 1 whatever the bitmap.
				default:
					return 1;
			}
		}
		#endregion
	}

	#endregion
}
