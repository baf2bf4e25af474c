/*
 * Names what a write targets, with the same members in the same order as ReadOperation.
 */
namespace Alrano.Cantrol.Enums
{
	public enum WriteOperation
	{
		ConfigurationFile,
		FlashPatternTable
	}
}
