namespace Alrano.IO.Enums
{
    /// <summary>
    /// Cruise behaviour of an output.
    /// </summary>
    public enum CruiseMode
    {
        None = 0,
        Disabled = None,
        NoChange = None,
        Off = 1,
        On = 2,
        Cruise = On,
        CoreCruise = On,
        CruiseOnly = On
    }
}
