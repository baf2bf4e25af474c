/*
 * Enumerations for cruise mode, output host groups, positioned item kinds and power mode, with
 * alias names that share existing values.
 */
using Alrano.Infrastructure;
using Alrano.Utilities;

namespace Alrano.CanCom.Output.Enums
{
    public enum CruiseMode
    {
        None,
        Off,
        On,

        DoNothing = None,
        Unknown = None,
        OFF = Off,
        ON = On
    }

    public enum OutputHostType
    {
        /// <summary>
        /// Host groups take 0 to 3; the aliases below name the same four values.
        /// </summary>
        LedOutput1To16,
        LedOutput17To32,
        TAOutputs,
        HighCurrentOutputs,

        LedOutputHost = LedOutput1To16,
        Led2OutputHost = LedOutput17To32,
        TaPortOutputHost = TAOutputs,
        HighCurrentOutputHost = HighCurrentOutputs
    }   

    public enum PositionedItemType 
    {
        None,
        Output,
        Lightbar,
        TrafficAdvisor
    }

    public enum PowerMode
    {
        None,
        High,
        Low,

        /// <summary>
        /// Here On is 1 and Off is 2, the reverse of CruiseMode, so converting between these enums
        /// by number swaps on and off.
        /// </summary>
        Unknown = None,
        // The power window's On and Off buttons choose high and low power.
        On = High,
        Off = Low
    }
}
