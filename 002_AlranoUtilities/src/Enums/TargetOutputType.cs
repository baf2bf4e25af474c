namespace Alrano.Utilities.Enums {
	/// <summary>
	/// Other is value 0, so an unset output type defaults to Other.
	/// </summary>
	public enum TargetOutputType {
		Other,
		Halogen,
		Led,
		Relay,
		// 001 writes a target byte from the first name of each pair and 005 reads it back as the
		// second: 0x51/0xA1, 0xA4, 0xAA; and 0xA1/0xA4 for the TA pattern.
		LedOutput,
		ArmOutput = LedOutput,
		Solenoid,
		Front = Solenoid,
		HighCurrentOutput,
		Rear = HighCurrentOutput,
		TrafficAdvisor,
		WhiteOnly = TrafficAdvisor,
		AmberOnly,
		BOTH,
		Single,
		LampMask32,
		None
	}
}
