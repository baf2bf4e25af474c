using System;
using System.Runtime.Serialization;

namespace Alrano.Utilities.USB
{
	/// <summary>
	/// The Base Exception class for the WXCommandManager
	/// </summary>
	[Serializable()]
	public class AlranoDeviceException : Exception
	{
		#region Constructors

		/// <summary>
		/// Default Constructor
		/// </summary>
		public AlranoDeviceException()
		{

		}

		/// <summary>
		/// Overloaded constructor accepting type of string
		/// </summary>
		/// <param name="message">The exception message</param>
		public AlranoDeviceException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Overloaded constructor accepting types of string and Exception
		/// </summary>
		/// <param name="message">The exception message</param>
		/// <param name="inner">The Exception</param>
		public AlranoDeviceException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Serializable Constructor
		/// </summary>
		/// <param name="info">info parameter</param>
		/// <param name="context">StreamingContext</param>
		protected AlranoDeviceException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}

		#endregion
	}
}
