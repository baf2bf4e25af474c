/*
 * Duo or Solo edge type; only the Null member carries a Description attribute.
 */
using System.ComponentModel;

namespace Alrano.Cantrol.Enums
{
	public enum RearInnerEdgeType
	{
		[Description("")]
		Null,
		Duo,
		Solo
	}
}
