/*
 * Four modes numbered 0 to 3; None, value 0, is the default.
 */
namespace Alrano.CenCom.Sapphire.Enums
{
    public enum OverrideMode
    {
        None,
        Toggle,
        EightSecond,
        Momentary,
    }
}
