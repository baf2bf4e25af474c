using System.Collections.ObjectModel;

namespace Alrano.IO.FlashPattern
{
    /// <summary>
    /// A traffic advisor flash pattern: a flash pattern made for a given number of lamps.
    /// </summary>
    public class TAFlashPattern : CoreFlashPattern
    {
        public int LampCount { get; set; }

        public override object Clone()
        {
            return new TAFlashPattern
            {
                Delay = Delay,
                FirmwareName = FirmwareName,
                Icon = Icon,
                Id = Id,
                Index = Index,
                LampCount = LampCount,
                LoopbackIndex = LoopbackIndex,
                Name = Name,
                Phase = Phase,
                RootPatterns = new Collection<RootPattern>(new System.Collections.Generic.List<RootPattern>(RootPatterns)),
                Version = Version
            };
        }
    }
}
