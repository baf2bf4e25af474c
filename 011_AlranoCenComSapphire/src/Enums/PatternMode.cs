/*
 * Three pattern modes, 0 to 2; Bar, not Normal, is the default.
 */
namespace Alrano.CenCom.Sapphire.Enums
{
    public enum PatternMode
    {
        Bar,
        Normal,
        Custom,
    }
}
