/*
 * Holds a name, an encoding string and raw function code bytes.
 */
using System;

namespace Alrano.CanModule.Models
{
	public class CanFunction
	{
		#region Properties

		public String Name { get; set; }

		public String Encoding { get; set; }

		public byte[] FunctionCode { get; set; }

		#endregion Properties
	}
}
