/*
 * Lower or upper position; only the Null member carries a Description attribute.
 */
using System.ComponentModel;

namespace Alrano.Cantrol.Enums
{
	public enum RearInnerEdgePosition
	{
		[Description("")]
		Null,
		Lower,
		Upper
	}
}
