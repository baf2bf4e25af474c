/*
 * DoNothing is 0 and the default, kept separate from Off at 1.
 */
namespace Alrano.CenCom.Sapphire.Enums
{
    public enum TaDirectionOperation
    {
        DoNothing,
        Off,
        Left,
        Right,
        Split,
    }
}
