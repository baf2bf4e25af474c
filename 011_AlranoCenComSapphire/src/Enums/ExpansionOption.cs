/*
 * Yes-or-none choice; None is 0, so it is the default value.
 */
namespace Alrano.CenCom.Sapphire.Enums
{
    public enum ExpansionOption
    {
        None,
        Yes
    }
}
