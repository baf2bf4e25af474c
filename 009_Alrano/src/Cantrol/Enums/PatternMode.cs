namespace Alrano.Cantrol.Enums
{
	/// <summary>
	/// Whether the selected outputs take a bar pattern or a normal flash pattern; BarPattern is the zero default.
	/// </summary>
	public enum PatternMode
	{
		BarPattern,
		Normal
	}
}
