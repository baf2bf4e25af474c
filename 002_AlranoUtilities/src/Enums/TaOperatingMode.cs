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
        Flash,
        // The mode is also the 1-based index of the TA output (Left, Right, Split, Flash) and the
        // display direction byte, so the names below take those four values.
        SingleLeft = Left,
        SingleRight = Right,
        RightLeft = Left,
        LeftRight = Right,
        ArmArrowInHorizontal = Left,
        Standard = ArmArrowInHorizontal,
        ArmArrowOutHorizontal = Right,
        LightbarTopDownVertical = Split,
        LightbarBottomUpVertical = Flash,
        Wig_Wag = Flash
    }
}
