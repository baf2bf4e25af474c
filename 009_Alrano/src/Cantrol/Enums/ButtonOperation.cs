namespace Alrano.Cantrol.Enums
{
	/// <summary>
	/// What pressing a control head button does to an output: nothing, turn it on, turn it off, or set a state.
	/// </summary>
	public enum ButtonOperation
	{
		None,
		TurnOn,
		TurnOff,
		SetState
	}
}
