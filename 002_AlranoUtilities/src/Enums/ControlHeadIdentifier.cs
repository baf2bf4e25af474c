namespace Alrano.Utilities.Enums {
    /// <summary>
    /// Empty is first, so an unset control head identifier defaults to Empty.
    /// </summary>
    public enum ControlHeadIdentifier {
        Empty,
        LargeSingleButton,
        LargeThreeButton,
        LargeSlideSwitch,
        SixAndSlide,
        SixButton,
        EightButton,
        Hhs
    }
}
