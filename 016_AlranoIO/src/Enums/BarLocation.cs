/*
 * Numbers the sections of a lightbar. Several names share one value. Lightbar's section lookup
 * treats None, CenterLeft and CenterRight as the whole area.
 */
namespace Alrano.IO.Enums
{
    /// <summary>
    /// Sections of a lightbar.
    /// </summary>
    public enum BarLocation
    {
        None = 0,
        Invalid = None,
        Front = 1,
        Rear = 2,
        FrontUpper = 3,
        RearUpper = 4,
        FrontCenter = 6,
        RearCenter = 7,
        A4 = 8,
        CenterLeft = A4,
        B4 = 9,
        CenterRight = B4
    }
}
