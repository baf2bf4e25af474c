/*
 * Pairs a bit mask with a one-byte period and renders the mask as text.
 */
using System.Collections;
using System.Text;

namespace Alrano.IO.FlashPattern
{
  public class MaskAndPeriod
  {
    public BitArray Mask { get; set; }
    public byte Period { get; private set; }

    public string MaskBits
    {
      get
      {
        StringBuilder sb = new StringBuilder();

        // Bits are written in index order, so a mask of true, false, true yields "101"; an empty
        // mask yields an empty string.
        if (Mask.Length > 0)
          for (int i = 0; i < Mask.Length; i++)
            if (Mask[i])
              sb.Append('1');
            else
              sb.Append('0');
        return sb.ToString();
      }
    }

    public MaskAndPeriod(BitArray mask, byte period)
    {
      Mask = mask;
      Period = period;
    }
  }
}
