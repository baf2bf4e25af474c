namespace Alrano.Cantrol.Enums
{
    /// <summary>
    /// Implicit values from zero; keep the order stable if the numbers are stored or sent.
    /// </summary>
    public enum QueryOperation
    {
        ConfigurationInfo,
        FlashPatternTableInfo,
        SoftwareVersion,
    }
}
