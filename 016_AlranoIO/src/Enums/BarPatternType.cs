namespace Alrano.IO.Enums
{
    /// <summary>
    /// How a bar pattern spreads over the lightbar.
    /// </summary>
    public enum BarPatternType
    {
        None = 0,
        Quadrant = 1,
        Phase = 2,
        Directional = Phase,
        Mirror = Phase
    }
}
