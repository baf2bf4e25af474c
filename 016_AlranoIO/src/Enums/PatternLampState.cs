/*
 * Lamp states 0 to 4; the default, 0, is On.
 */
namespace Alrano.IO.Enums
{
    public enum PatternLampState
    {
        On = 0x00,
        Off = 0x01,
        Suspend = 0x02,
        Flashing = 0x03,
        Simulating = 0x04
    }
}
