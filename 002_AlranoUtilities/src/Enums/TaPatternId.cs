/*
 * Traffic advisor pattern identifiers with fixed values from 0 to 3, each carrying a Description
 * text.
 */
using System.ComponentModel;

namespace Alrano.Utilities.Enums {
    public enum TAPatternId {
        [Description("Sequence On / Sequence Off")] SequenceOnOff = 0,
        [Description("Sequence to Solid")] SequenceSolid = 1,
        [Description("Sequence to Triple Flash")] SequenceToTripleFlash = 2,
        [Description("Double Sweep")] DoubleSweep = 3
    }
}
