/*
 * None or Yes, like LightbarOption; None is 0, the default.
 */
namespace Alrano.CenCom.Sapphire.Enums
{
    public enum TrafficAdvisorOption
    {
        None,
        Yes
    }
}
