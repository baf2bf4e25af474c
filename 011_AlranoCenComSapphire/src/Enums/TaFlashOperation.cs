/*
 * DoNothing is 0 and the default, kept separate from Off at 1.
 */
namespace Alrano.CenCom.Sapphire.Enums
{
    public enum TaFlashOperation
    {
        DoNothing,
        Off,
        Flash1,
        Flash2,
        Flash3,
    }
}
