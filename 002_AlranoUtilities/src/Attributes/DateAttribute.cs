using System;

namespace Alrano.Utilities.Attributes
{
	/// <summary>
	/// Attribute describing a date property
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class DateAttribute : Attribute
	{
		/// <summary>
		/// Calling constructor for the class
		/// </summary>
		public DateAttribute(string date)
		{
			// The text is stored as given; its format is not checked here.
			this.Date = date;
		}

		/// <summary>
		/// Contents of the date attribute
		/// </summary>
		public string Date { get; private set; }

	}
}
