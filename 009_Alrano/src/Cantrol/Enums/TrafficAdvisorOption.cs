/*
 * Two-state traffic advisor choice, where None is the enum's default zero value.
 */
namespace Alrano.Cantrol.Enums
{
	public enum TrafficAdvisorOption
	{
		None,
		Yes
	}
}
