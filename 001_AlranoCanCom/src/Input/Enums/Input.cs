/*
 * Enumerations describing inputs: activation polarity, host kind, operation mode, interaction and
 * usage, several with alias names sharing values.
 */
using Alrano.Utilities;

namespace Alrano.CanCom.Input.Enums
{
    public enum ActivationType
    {
        ActiveHigh,
        ActiveLow,
        Analog,

        /// <summary>
        /// Unknown sits at 255, apart from the sequential codes 0 to 2.
        /// </summary>
        Unknown = 0xFF,

        Positive = ActiveHigh
    }

    public enum InputHostType
    {
        LogicInput,
        PushToTalk,
        ControlHead,
        VirtualInput,

        LogicInputs = LogicInput,
        Ptt = PushToTalk,
        VirtualInputs = VirtualInput
    }

    public enum InputOperation
    {
        Latch,
        /// <summary>
        /// Explicit codes leave gaps: Latch is 0, Momentary through MomentaryHoldOff are 2 to 4,
        /// and MomentaryAutoOff through Analog are 12 to 15.
        /// </summary>
        Momentary = 2,
        MomentaryDouble,
        MomentaryHoldOff,
        MomentaryAutoOff = 12,
        DoubleAutoOff,
        HoldLatch,
        Analog,

        // Further modes take the free codes below 16, so they stay in the low nibble.
        NormallyClosed = 1,
        /// <summary>
        /// Simple takes 5, so ConstantOnly, Gps and Timer become 6, 7 and 8.
        /// </summary>
        Simple = 5,
        ConstantOnly,
        Gps,
        Timer,

        Latching = Latch
    }

    public enum Interaction
    {
        NoAction,
        Cancel,
        Pause
    }

    public enum Usage
    {
        Disabled,
        Enabled
    }
}
