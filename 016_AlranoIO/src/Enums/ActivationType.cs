namespace Alrano.IO.Enums
{
    /// <summary>
    /// Input activation, bit 0x10 of the packed input properties.
    /// </summary>
    public enum ActivationType
    {
        ActiveLow = 0,
        Level = ActiveLow,
        ActiveHigh = 1,
        Edge = ActiveHigh
    }
}
