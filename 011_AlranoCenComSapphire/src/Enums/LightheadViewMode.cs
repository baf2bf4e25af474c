/*
 * None comes last at 4, so Cruise at 0 is the default.
 */
namespace Alrano.CenCom.Sapphire.Enums
{
    public enum LightheadViewMode
    {
        Cruise,
        Pattern,
        Power,
        OutputType,
        None,
    }
}
