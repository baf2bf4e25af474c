/*
 * Lists the sub-navigation pages from Properties through CanModule, plus a Divider member.
 */
namespace Alrano.Cantrol.Enums
{
	public enum SubNavigationPage
	{
		Properties,
		Buttons,
		Outputs,
		Tones,
		Lightbar,
		TrafficAdvisor,
		Intensity,
		Priorities,
		Accessories,
		CanModule,
		Divider
	}
}
