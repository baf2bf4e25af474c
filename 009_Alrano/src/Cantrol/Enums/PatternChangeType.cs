namespace Alrano.Cantrol.Enums
{
	/// <summary>
	/// Which part of the selected outputs' pattern instructions a change updates.
	/// </summary>
	public enum PatternChangeType
	{
		Delay,
		OutputType,
		Pattern,
		Phase
	}
}
