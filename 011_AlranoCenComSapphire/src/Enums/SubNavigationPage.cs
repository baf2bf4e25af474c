/*
 * Five sub-pages numbered 0 to 4; Properties is the default value.
 */
namespace Alrano.CenCom.Sapphire.Enums
{
    public enum SubNavigationPage
    {
        Properties,
        Lightbar,
        TaDirection,
        TaFlash,
        Accessories,
    }
}
