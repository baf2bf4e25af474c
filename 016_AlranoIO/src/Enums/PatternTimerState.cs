/*
 * Timer states 0 to 5 with aliases; default 0 is Reset, also named Idle and Pending, and 4 has
 * three names.
 */
namespace Alrano.IO.Enums
{
    public enum PatternTimerState
    {
        Reset = 0x00,
        Start = 0x01,
        Stop = 0x02,
        Suspend = 0x03,
        Run = Start,
        Active = Start,
        Inactive = Stop,
        Idle = Reset,
        Pending = Reset,
        TimeToStart = 0x04,
        Timing = TimeToStart,
        HeadOff = TimeToStart,
        Delaying = 0x05
    }
}
