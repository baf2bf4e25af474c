namespace Alrano.IO.Enums
{
    /// <summary>
    /// Main boards (ARM) of a Cantrol controller; the number is stored in configuration files.
    /// </summary>
    public enum ArmIdentifier
    {
        None = 0,
        NoneSelected = None,
        Unknown = None,
        Gen2 = 1,
        Cantrol4Gen2 = Gen2,
        Generation2Main = Gen2,
        Gen3 = 2,
        Cantrol4Gen3 = Gen3,
        Gui1 = 3,
        AlranoBoot = 4,
        Legacy = 5,
        NoFlashPattern = 6,
        NoTrafficAdvisor = 7
    }
}
