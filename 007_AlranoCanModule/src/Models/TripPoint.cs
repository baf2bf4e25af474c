/*
 * Holds a trip point's mid bytes and its hysteresis byte.
 */
namespace Alrano.CanModule.Models
{
	public class TripPoint
	{
		#region Properties

		public byte[]	Mid { get; set; }
		public byte		Hysteresis { get; set; }

		#endregion Properties
	}
}
