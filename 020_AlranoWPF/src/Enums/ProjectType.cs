namespace Alrano.WPF.Enums
{
    /// <summary>
    /// Kind of project a controller configuration belongs to.
    /// </summary>
    public enum ProjectType
    {
        None = 0,
        Challenger = 1
    }
}
