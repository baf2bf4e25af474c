namespace Alrano.Utilities.Enums {
    /// <summary>
    /// The available traffic advisor modules.
    /// </summary>
    public enum TAModule {
        /// <summary>
        /// None is value 0, so an unset module defaults to None.
        /// </summary>
        None,
        FiveLamp,
        SixLamp,
        SevenLamp,
        EightLamp,
        ThreeLine,
        WCTA
    }
}
