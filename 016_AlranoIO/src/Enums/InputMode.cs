/*
 * Input modes whose primary names cover every value from 0 to 15 exactly once; every other name
 * aliases one of them.
 */
namespace Alrano.IO.Enums
{
    public enum InputMode
    {
        PressOnReleaseOff = 0,
        PressOnPressOff = 2,
        PressOnDoublePressOff = 3,
        PressOnHoldOff = 4,
        VariableTimer = 12,
        SecurityTimer = 13,
        Analog = 15,
        ContactClosureMomentary = PressOnReleaseOff,
        Normal = PressOnReleaseOff,
        Static = PressOnReleaseOff,
        Maintained = PressOnReleaseOff,
        Pushbutton = PressOnReleaseOff,
        Toggle = PressOnPressOff,
        SignalLevel = VariableTimer,
        Override = VariableTimer,
        Value = Analog,
        AnalogVariable = Analog,
        /// <summary>
        /// Values 1, 5 to 11 and 14 are declared after the first aliases and fill the gaps in 0 to
        /// 15. Zero, the default value, has seven names, from PressOnReleaseOff to Momentary.
        /// </summary>
        Instantaneous = 1,
        InstantaneousWithLatch = 5,
        MomentaryLatched = InstantaneousWithLatch,
        MaintainedWithConstraint = 6,
        Low = 7,
        Pulse = 8,
        Accessory = 9,
        AccessoryLatching = 10,
        Lock = AccessoryLatching,
        PassThru = 11,
        Sync = PassThru,
        ManualSilenceAncillary = 14,
        AnalogToGround = ManualSilenceAncillary,
        IlluminationMainEdge = ManualSilenceAncillary,
        Momentary = PressOnReleaseOff,
        Latching = PressOnPressOff,
        EightSecond = SecurityTimer,
        Continuous = PressOnHoldOff
    }
}
