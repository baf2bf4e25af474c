/*
 * Siren choice: none, the top row or the bottom row.
 */
namespace Alrano.Cantrol.Enums
{
	public enum SirenOption
	{
		None,
		TopRow,
		BottomRow
	}
}
