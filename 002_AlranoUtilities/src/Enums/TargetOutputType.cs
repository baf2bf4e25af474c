namespace Alrano.Utilities.Enums {
	/// <summary>
	/// Other is value 0, so an unset output type defaults to Other.
	/// </summary>
	public enum TargetOutputType {
		Other,
		Halogen,
		Led,
		Relay
	}
}
