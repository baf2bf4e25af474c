/*
 * Device I/O exception derived from AlranoDeviceException, so catching the base also catches it;
 * each constructor passes straight to its base counterpart.
 */
using System;
using System.Runtime.Serialization;

namespace Alrano.Utilities.USB
{
	/// <summary>
	/// Exception used mostly for I/O related issues
	/// </summary>
	[Serializable()]
	public class DeviceIOException : AlranoDeviceException
	{
		public DeviceIOException()
		{
		}

		public DeviceIOException(string message)
			: base(message)
		{
		}

		public DeviceIOException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Deserialization constructor used with the Serializable attribute.
		/// </summary>
		protected DeviceIOException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
