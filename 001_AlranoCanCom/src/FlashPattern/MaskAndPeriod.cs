/*
 * Pairs a bit mask with a one-byte period as settable data.
 */
using Alrano.CanCom.Instructions;
using System.Collections;

namespace Alrano.CanCom.FlashPattern
{
    public class MaskAndPeriod
    {
        public BitArray Mask { get; set; }

        public byte Period { get; set; }
    }
}
