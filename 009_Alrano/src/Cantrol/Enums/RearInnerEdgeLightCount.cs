/*
 * Light count choices, each tagged with Description display text, including variants that add end
 * flashers.
 */
using System.ComponentModel;

namespace Alrano.Cantrol.Enums
{
	public enum RearInnerEdgeLightCount
	{
		[Description("")]
		Null,
		[Description("Six")]
		Six,
		[Description("Six w/ End Flashers")]
		SixAndEndFlasher,
		[Description("Eight")]
		Eight,
		[Description("Eight w/ End Flashers")]
		EightAndEndFlasher
	}
}
