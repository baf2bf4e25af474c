/*
 * Instruction codes 0x00 to 0x17, one name per value, numbered in alphabetical order of the names,
 * so inserting a new name at its alphabetical place would renumber every code after it.
 */
namespace Alrano.IO.Enums
{
    public enum Instruction
    {
        Activate = 0x00,
        ActivityTone = 0x01,
        BacklightIntensity = 0x02,
        CruiseIntensity = 0x03,
        CruiseOff = 0x04,
        CruiseOn = 0x05,
        Deactivate = 0x06,
        GoTo = 0x07,
        GuiTaPageHelper = 0x08,
        HighPower = 0x09,
        If = 0x0A,
        IfNot = 0x0B,
        IndicatorIntensity = 0x0C,
        LowPower = 0x0D,
        Off = 0x0E,
        On = 0x0F,
        OverrideTone = 0x10,
        PatternMask = 0x11,
        Set = 0x12,
        SingleBytePattern = 0x13,
        TaDisplay = 0x14,
        Terminator = 0x15,
        TerminatorOld = 0x16,
        Tone = 0x17
    }
}
