namespace Alrano.IO.Enums
{
    /// <summary>
    /// Enumeration of the TA direction
    /// </summary>
    public enum TADirection
    {
        /// <summary>
        /// Sentinel value
        /// </summary>
        None,

        /// <summary>
        /// LTR TA direction
        /// </summary>
        Left,

        /// <summary>
        /// RTL TA direction
        /// </summary>
        Right,

        /// <summary>
        /// Outside to inside TA direction
        /// </summary>
        Split,

        /// <summary>
        /// All segments TA direction
        /// </summary>
        Flash,
        Both = Split,
        Opposites = Split,
        StartAtRight = Right,
        Forward = Left,
        Front = Left,
        Rearward = Right,
        Rear = Right
    } // end TADirection
} // end Alrano.IO.Enums namespace
