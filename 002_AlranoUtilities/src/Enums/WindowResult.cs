namespace Alrano.Utilities.Enums {
	/// <summary>
	/// Defines the various results to aide with displaying save messages.
	/// </summary>
	public enum WindowResult {
		/// <summary>
		/// NoOp is value 0, so a default result means no save prompt choice.
		/// </summary>
		NoOp,
		Save,
		DontSave,
		Cancel,
		None = NoOp,
		Yes = Save,
		No = DontSave,
	}
}
