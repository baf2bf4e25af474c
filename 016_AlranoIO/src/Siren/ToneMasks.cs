using System;

namespace Alrano.IO.Siren
{
    /// <summary>
    /// The tone masks are used to set the values of a siren profile.
    /// </summary>
    [Flags]
    public enum ToneMasks : int
    {
        /// <summary>
        /// Sentinal value
        /// </summary>
        None = 0,
        /// <summary>
        /// Siren ramp up feature
        /// </summary>
        RampUp = 0x0001,
        /// <summary>
        /// Siren constant tone up
        /// </summary>
        ConstantToneUp = 0x0002,
        /// <summary>
        /// Siren rasp up feature
        /// </summary>
        RaspUp = 0x0004,
        /// <summary>
        /// Siren random up feature
        /// </summary>
        RandomUp = 0x0008,
        /// <summary>
        /// Siren linear up feature
        /// </summary>
        LinearUp = 0x0010,
        /// <summary>
        /// Siren peak hold value
        /// </summary>
        PeakHold = 0x0020,
        /// <summary>
        /// Siren ramp down feature
        /// </summary>
        RampDown = 0x0040,
        /// <summary>
        /// Siren constant tone down
        /// </summary>
        ConstantToneDown = 0x0080,
        /// <summary>
        /// Siren rasp down feature
        /// </summary>
        RaspDown = 0x0100,
        /// <summary>
        /// Siren random down feature
        /// </summary>
        RandomDown = 0x0200,
        /// <summary>
        /// Siren linear down feature
        /// </summary>
        LinearDown = 0x0400,
        /// <summary>
        /// Siren auto coast feature
        /// </summary>
        AutoCoast = 0x0800,
        /// <summary>
        /// Public Address multiplex active
        /// </summary>
        MultiplexPA = 0x1000,
        /// <summary>
        /// Public Radio multiplex active
        /// </summary>
        MultiplexRadio = 0x2000
    } // end ToneMasks
} // end Alrano.IO.Siren namespace
