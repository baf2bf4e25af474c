/*
 * Arm identifiers in which short alias names reuse the first four values.
 */
namespace Alrano.Utilities.Enums {
    public enum ArmIdentifier {
        Empty,
        CoreCanCom,
        CanComTAWithHCOutputs,
        CanComTA,
        None = Empty,
        NONE = Empty,
        Core = CoreCanCom,
        CoreTa = CanComTAWithHCOutputs,
        Ta = CanComTA,
        /// <summary>
        /// AIOM1 is set to 4 so it follows CanComTA at 3, which makes AIOM2 5 and VAIC 6.
        /// </summary>
        AIOM1 = 4,
        AIOM2,
        VAIC
    }
}
