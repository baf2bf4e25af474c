namespace Alrano.Cantrol.Enums
{
	/// <summary>
	/// The kind of positioned output group a container holds; picks its data template and simulator layout.
	/// </summary>
	public enum PositionedItemType
	{
		InnerEdge,
		Lightbar,
		TrafficAdvisor
	}
}
