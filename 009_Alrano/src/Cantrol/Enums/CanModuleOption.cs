namespace Alrano.Cantrol.Enums
{
	/// <summary>
	/// The CAN module choice on the hardware page: None (not asked), No, Yes, or Installed (already in the configuration).
	/// </summary>
	public enum CanModuleOption
	{
		None,
		No,
		Yes,
		Installed
	}
}
