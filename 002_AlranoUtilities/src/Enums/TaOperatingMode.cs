namespace Alrano.Utilities.Enums {
    /// <summary>
    /// Defines the operating mode of a Traffic Advisor.
    /// </summary>
    public enum TAOperatingMode {
        /// <summary>
        /// None is value 0, so an unset operating mode defaults to None.
        /// </summary>
        None,
        Left,
        Right,
        Split,
        Flash
    }
}
