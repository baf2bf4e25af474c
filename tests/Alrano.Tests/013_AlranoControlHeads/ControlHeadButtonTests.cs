using Alrano.ControlHeads.Helpers;
using Alrano.IO.Enums;
using Xunit;

namespace Alrano.Tests.AlranoControlHeads
{
    /// <summary>
    /// Cantrol words an input's state "Button is ..." when the head's entry lists its id; the
    /// lookup throws for a head without an entry.
    /// </summary>
    public class ControlHeadButtonTests
    {
        [Theory]
        [InlineData(ControlHeadIdentifier.Hhs, 3, 0)]                       // 0: slide switch position
        [InlineData(ControlHeadIdentifier.LargeSingleButton, 21, 18)]       // 18: hidden
        [InlineData(ControlHeadIdentifier.LargeSlideSwitch, 17, 20)]
        [InlineData(ControlHeadIdentifier.LargeThreeButton, 0, 22)]
        [InlineData(ControlHeadIdentifier.SixButtonAndSlide, 5, 9)]         // 9: dip switch
        [InlineData(ControlHeadIdentifier.LargeSlide, 12, 16)]              // 16: knob position
        [InlineData(ControlHeadIdentifier.TwentyOneButtonAndSlide, 20, 30)]
        [InlineData(ControlHeadIdentifier.FifteenButton, 0, 14)]            // 14: PA
        [InlineData(ControlHeadIdentifier.EfloraWideScreen7, 22, 23)]
        [InlineData(ControlHeadIdentifier.CenComSapphireKnobSlideSwitchCc, 0, 13)]
        public void EachHeadListsItsPushButtons(ControlHeadIdentifier head, byte button, byte other)
        {
            var buttons = ControlHeadStaticHelper.ControlHeadButtonDictionary[head];

            Assert.Contains(button, buttons);
            Assert.DoesNotContain(other, buttons);
        }
    }
}
