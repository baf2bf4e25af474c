/*
 * Mirrors ReadOperation member for member: ConfigurationFile 0, FlashPatternTable 1.
 */
namespace Alrano.CenCom.Sapphire.Enums
{
    public enum WriteOperation
    {
        ConfigurationFile,
        FlashPatternTable,
    }
}
