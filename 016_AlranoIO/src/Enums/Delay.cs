namespace Alrano.IO.Enums
{
    /// <summary>
    /// Delay of a lighthead's flash pattern start; 256 means no delay set.
    /// </summary>
    public enum Delay : int
    {
        Zero = 0,
        Time0 = Zero,
        Sync = Zero,
        Synchronous = Zero,
        NoChange = Zero,
        None = 256,
        D256 = None,
        Delay128ms = None,
        Off = None,
        Disabled = None
    }
}
