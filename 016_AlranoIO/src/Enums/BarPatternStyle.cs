namespace Alrano.IO.Enums
{
    /// <summary>
    /// Lightbar rows a bar pattern is made for.
    /// </summary>
    public enum BarPatternStyle
    {
        None = 0,
        Invalid = None,
        Universal = 1,
        UpperPattern = 2,
        LowerPattern = 3,
        DuoUniversal = 4
    }
}
