/*
 * Two programming modes; InputProperties is 0 and so the default.
 */
namespace Alrano.CenCom.Sapphire.Enums
{
    public enum ProgrammingMode
    {
        InputProperties,
        Lighting
    }
}
