/*
 * Bit flags for siren tone behaviors, one bit per member, so members combine with bitwise OR.
 */
using System;

namespace Alrano.CanCom.Siren
{
    [Flags]
    public enum ToneMasks
    {
        None			= 0x00,
        RampUp			= 0x01,
        ConstantToneUp	= 0x02,
        RaspUp			= 0x04,
        RandomUp		= 0x08,

        LinearUp		= 0x10,
        PeakHold		= 0x20,
        RampDown		= 0x40,
        ConstantToneDown= 0x80,

        RaspDown		= 0x0100,
        RandomDown		= 0x0200,
        LinearDown		= 0x0400,
        AutoCoast		= 0x0800,

        /// <summary>
        /// Multiplex flags use bits 12 and 13; MultiplexPA with RampUp gives 0x1001.
        /// </summary>
        MultiplexPA		= 0x1000,
        MultiplexRadio	= 0x2000
    }
}
