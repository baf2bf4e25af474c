namespace Alrano.Utilities.Decompiler
{
	/// <summary>
	/// This class is used to extend an LDC that handles to parameters without modifying
	/// the base LengthDeviceCommand class
	/// </summary>
	/// <typeparam name="TParameter1">First parameter type</typeparam>
	/// <typeparam name="TParameter2">Second parameter type</typeparam>
	/// <typeparam name="TLdc">LengthDeviceCommand type</typeparam>
	public class DoubleParameter<TParameter1, TParameter2, TLdc>
	{
		#region Constructor

		/// <summary>
		/// Only the LDC is set here. Parameter1 and Parameter2 keep their type defaults until a
		/// caller assigns them.
		/// </summary>
		public DoubleParameter(LengthDeviceCommand<TLdc> ldc)
		{
			LDC = ldc;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The LDC used to define this class
		/// </summary>
		public LengthDeviceCommand<TLdc> LDC { get; set; }

		/// <summary>
		/// First parameter for the LDC
		/// </summary>
		public TParameter1 Parameter1 { get; set; }

		/// <summary>
		/// Second parameter for the LDC
		/// </summary>
		public TParameter2 Parameter2 { get; set; }

		#endregion
	}
}
