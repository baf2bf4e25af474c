using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.IO.Enums;

namespace Alrano.ControlHeads.Helpers
{
    public static class ControlHeadStaticHelper
    {
        /// <summary>
        /// The push-button physical ids of each control head: its control head inputs (0 to 22)
        /// less the hidden ones, the slide switch and knob positions, the dip switches and the PA.
        /// </summary>
        public static readonly Dictionary<ControlHeadIdentifier, Collection<byte>> ControlHeadButtonDictionary =
            new Dictionary<ControlHeadIdentifier, Collection<byte>>
            {
                { ControlHeadIdentifier.Hhs, Range(3, 11) },
                { ControlHeadIdentifier.LargeSingleButton, new Collection<byte>(Range(0, 17).Concat(new byte[] { 21 }).ToList()) },
                { ControlHeadIdentifier.LargeSlideSwitch, Range(0, 17) },
                { ControlHeadIdentifier.LargeThreeButton, Range(0, 17) },
                { ControlHeadIdentifier.SixButtonAndSlide, Range(0, 5) },
                { ControlHeadIdentifier.LargeSlide, Range(0, 12) },
                { ControlHeadIdentifier.TwentyOneButtonAndSlide, Range(0, 20) },
                { ControlHeadIdentifier.FifteenButton, new Collection<byte> { 0, 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 16, 17, 18 } },
                // Its knob and slide switch inputs read as buttons unless their macro says otherwise.
                { ControlHeadIdentifier.EfloraWideScreen7, Range(0, 22) }
            };

        private static Collection<byte> Range(byte first, byte last)
        {
            return new Collection<byte>(Enumerable.Range(first, last - first + 1).Select(id => (byte)id).ToList());
        }
    }
}
