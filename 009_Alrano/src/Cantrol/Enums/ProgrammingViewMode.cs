namespace Alrano.Cantrol.Enums
{
    /// <summary>
    /// The members appear in a different order from LightheadViewMode, so casting between the two
    /// mismatches values.
    /// </summary>
    public enum ProgrammingViewMode
    {
        Cruise,
        OutputType,
        Pattern,
        Power,
    }
}
