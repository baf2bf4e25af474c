/*
 * Groups a device ID with three on/off flags in one mutable value type.
 */
namespace Alrano.Cantrol.Model
{
	/// <summary>
	/// As a struct, assigning it copies the value, so edits to a copy leave the source unchanged.
	/// </summary>
	public struct DeviceInformation
	{
		#region Properties

		public byte DeviceId { get; set; }

		public bool DualPortSupport { get; set; }

		public bool DualPortTrafficAdvisor { get; set; }

		public bool AutoHighLow { get; set; }

		#endregion
	}
}
