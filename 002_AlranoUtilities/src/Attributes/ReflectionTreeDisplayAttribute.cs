using System;

namespace Alrano.Utilities.Attributes
{
	/// <summary>
	/// Attribute to describe the properties on a configuration file
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public sealed class ReflectionTreeDisplayAttribute : Attribute
	{
		/// <summary>
		/// AllowMultiple lets one member be listed under several categories, one attribute per
		/// category.
		/// </summary>
		public ReflectionTreeDisplayAttribute(string category)
		{
			this.Category = category;
		}
		/// <summary>
		/// Category that the property should be placed in when displaying on the tree
		/// </summary>
		public string Category { get; private set; }

	}
}
