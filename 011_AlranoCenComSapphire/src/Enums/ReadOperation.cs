/*
 * Same members and order as WriteOperation, so both use 0 and 1.
 */
namespace Alrano.CenCom.Sapphire.Enums
{
    public enum ReadOperation
    {
        ConfigurationFile,
        FlashPatternTable,
    }
}
