namespace Alrano.IO.Enums
{
    /// <summary>
    /// Specifies enumeration of values that identify flash
    /// pattern types configured in the arrowboard controller.
    /// </summary>
    public enum TAPatternType
    {
        /// <summary>
        /// Specifies invalid or unknown configuration value
        /// </summary>
        None = 0,
        /// <summary>
        /// Specifies directional pattern type
        /// </summary>
        Direction = 1,
        /// <summary>
        /// Specifies split pattern type
        /// </summary>
        Split = 2,
    }
}
