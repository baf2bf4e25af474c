/*
 * Lamp states are On 0, Off 1, Suspend 2, UserNone 3 and UserOff 4, plus aliases.
 */
namespace Alrano.Utilities.Enums {
    public enum PatternLampState {
        On,
        Off,
        Suspend,
        TurnedOn = On,
        StepOn = On,
        TurnedOff = Off,
        Stop = Off,
        UserNone = 3,
        UserOff
    }
}
