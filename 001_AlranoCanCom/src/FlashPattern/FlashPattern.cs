/*
 * Enumerations for flash delay choice, pattern timer state and pattern kind, with alias names that
 * share existing values.
 */
using System.Xml.Serialization;

namespace Alrano.CanCom.FlashPattern
{
    public enum DelayType
    {
        ZeroMilliseconds,
        TenMilliseconds,
        Custom
    }

    public enum PatternTimerState
    {
        Reset,
        Start,
        Stop,
        Suspend,

        /// <summary>
        /// PlayPreview equals Start and StopSimulation equals Stop, so the values cannot tell them
        /// apart.
        /// </summary>
        PlayPreview = Start,
        StopSimulation = Stop
    }

    public enum PatternType
    {
        ArmTAPattern,
        RearLightbarTAPattern,
        FrontLightbarTAPattern,
        NoFlash,
        Off,

        /// <summary>
        /// Upper-case aliases map to the TA pattern members.
        /// </summary>
        ARM_WARNING = ArmTAPattern,
        LIGHTBAR_FRONT_WARNING = FrontLightbarTAPattern,
        LIGHTBAR_REAR_WARNING = RearLightbarTAPattern
    }
}
