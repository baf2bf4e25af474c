namespace Alrano.IO.Enums
{
    /// <summary>
    /// Projects a Cantrol configuration is made for.
    /// </summary>
    public enum ProjectType
    {
        None = 0,
        Challenger = 1
    }
}
