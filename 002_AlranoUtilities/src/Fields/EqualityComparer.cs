using System;
using System.Collections.Generic;

namespace Alrano.Utilities.Fields
{
	/// <summary>
	/// Adapts a delegate to IEqualityComparer so that LINQ operations such as Distinct can take an
	/// inline comparison.
	/// </summary>
	public class EqualityComparer<T> : IEqualityComparer<T>
	{
		public EqualityComparer(Func<T, T, bool> comparerFunc)
		{
			ComparerFunc = comparerFunc;
		}

		public Func<T, T, bool> ComparerFunc { get; set; }

		#region Implementation of IEqualityComparer<in T>

		/// <summary>
		/// Determines whether the specified objects are equal.
		/// </summary>
		/// <param name="x">The first object of type <paramref name="T" /> to compare.</param>
		/// <param name="y">The second object of type <paramref name="T" /> to compare.</param>
		/// <returns>
		/// true if the specified objects are equal; otherwise, false.
		/// </returns>
		public bool Equals(T x, T y)
		{
			return ComparerFunc.Invoke(x, y);
		}

		/// <summary>
		/// Returns a hash code for the specified object.
		/// </summary>
		/// <param name="obj">The <see cref="T:System.Object" /> for which a hash code is to be returned.</param>
		/// <returns>
		/// A hash code for the specified object.
		/// </returns>
		/// <exception cref="T:System.ArgumentNullException">The type of <paramref name="obj" /> is a reference type and <paramref name="obj" /> is null.</exception>
		public int GetHashCode(T obj)
		{
			// This returns the comparer's own hash, not one derived from obj, so every item gets
			// the same value. Hash-based lookups then fall back to calling ComparerFunc on each
			// candidate.
			return base.GetHashCode();
		}

		#endregion
	}
}
