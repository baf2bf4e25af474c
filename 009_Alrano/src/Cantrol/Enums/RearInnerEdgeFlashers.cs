/*
 * Three-state flasher setting, in which Null is a separate member from None.
 */
namespace Alrano.Cantrol.Enums
{
	public enum RearInnerEdgeFlashers
	{
		Null,
		None,
		Yes
	}
}
