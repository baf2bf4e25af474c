/*
 * Parent page identifiers, with None at 0 as the default value.
 */
namespace Alrano.Utilities.Enums {
    public enum ParentPage {
        None,
        CANTROL,
        SetCruise,
        SetPower,
        ChooseLampsFront,
        ChooseLampsRear,
        OutputSimulatorWindow,
    }
}
