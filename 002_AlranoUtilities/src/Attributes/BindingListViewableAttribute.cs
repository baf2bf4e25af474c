using System;

namespace Alrano.Utilities.Attributes
{
	/// <summary>
	/// Attribute describing properties that can be shown in the binding list
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public sealed class BindingListViewableAttribute : Attribute
	{
		/// <summary>
		/// The sorting order for the properties
		/// </summary>
		public int SortOrder { get; private set; }

		/// <summary>
		/// Constructor for the class
		/// </summary>
		/// <param name="sortOrder">The order the property should be sorted if more attributes exist</param>
		public BindingListViewableAttribute(int sortOrder)
		{
			// Orders properties against each other. AllowMultiple is false, so a property has a
			// single order.
			this.SortOrder = sortOrder;
		}
	}
}
