using System.ComponentModel;

namespace Alrano.IO.Enums
{
    /// <summary>
    /// None is 0x05, not 0, so default(OutputType) is Led.
    /// </summary>
    public enum OutputType
    {
        [Description("LED")]
        Led = 0x00,
        [Description("Pioneer")]
        Pioneer = 0x01,
        [Description("Halogen")]
        Halogen = 0x02,
        [Description("External Flasher")]
        ExternalFlasher = 0x03,
        [Description("Relay")]
        Relay = 0x04,
        [Description("None")]
        None = 0x05
    }
}
