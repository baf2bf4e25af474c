namespace Alrano.IO.Input
{
	/// <summary>
	/// Carries only a text description of one state.
	/// </summary>
	public class StateItem
    {
        public string Desc { get; set; }     // Human readable description
    }
}
