/*
 * Control head identifiers, Empty at 0 through Hhs at 7, with many alias names mapped onto these.
 */
namespace Alrano.Utilities.Enums {
    public enum ControlHeadIdentifier {
        Empty,
        LargeSingleButton,
        LargeThreeButton,
        LargeSlideSwitch,
        SixAndSlide,
        SixButton,
        EightButton,
        Hhs,
        None = Empty,
        NONE = Empty,
        OneButton = LargeSingleButton,
        ThreeButton = LargeThreeButton,
        LargeSlide = LargeSlideSwitch,
        ThreeInline = LargeSlideSwitch,
        SlideSwitch3Position = LargeSlideSwitch,
        SixToggle = SixAndSlide,
        SlideSwitch6Position = SixAndSlide,
        HandHeld = Hhs,
        /// <summary>
        /// TrafficAdvisor is pinned to 8, just past Hhs at 7, and V700 follows at 9.
        /// </summary>
        TrafficAdvisor = 8,
        V700
    }
}
