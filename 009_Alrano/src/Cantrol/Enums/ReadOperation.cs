/*
 * Names the two things a read can target: the configuration file or the flash pattern table.
 */
namespace Alrano.Cantrol.Enums
{
	public enum ReadOperation
	{
		ConfigurationFile,
		FlashPatternTable
	}
}
