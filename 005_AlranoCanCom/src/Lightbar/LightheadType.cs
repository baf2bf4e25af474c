namespace Alrano.CanCom.Lightbar
{
    /// <summary>
    /// Lighthead type enumeration
    /// </summary>
    public enum LightheadType
    {
        /// <summary>
        /// Unknown lighthead type
        /// </summary>
        Empty = 0,

        /// <summary>
        /// Halogen lighthead
        /// </summary>
        Halogen = 1,

        /// <summary>
        /// LED lighthead
        /// </summary>
        LED = 2,

        /// <summary>
        /// Vertical split LED lighthead
        /// </summary>
        VSplitLED = 3,

        /// <summary>
        /// Horizontal split LED lighthead
        /// </summary>
        HSplitLED = 4
    }
}
