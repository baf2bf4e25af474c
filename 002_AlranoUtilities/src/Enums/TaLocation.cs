namespace Alrano.Utilities.Enums {
    /// <summary>
    /// Defines what section of a Traffic Advisor should be applied.
    /// </summary>
    public enum TALocation {
        /// <summary>
        /// Front is value 0, so an unset location defaults to Front.
        /// </summary>
        Front,
        Rear,
        Left_F_L,
        LEFT = Left_F_L,
        None,
        TrafficAdvisor8,
    }
}
