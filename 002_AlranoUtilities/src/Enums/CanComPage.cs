/*
 * Page identifiers, ChooseHardware at 0 through Simulator at 14, with alias names for several of
 * them.
 */
namespace Alrano.Utilities.Enums {
    public enum CanComPage {
        ChooseHardware,
        SelectInput,
        ButtonProperties,
        ButtonActions,
        Buttons,
        Outputs,
        Tones,
        Lightbar,
        TrafficAdvisor,
        Intensity,
        ActivityTone,
        Priorities,
        Completed,
        None,
        Simulator,
        /// <summary>
        /// Aliases reuse existing values, so SelectHardware equals ChooseHardware at 0 and
        /// EndOfPages equals None at 13.
        /// </summary>
        SelectHardware = ChooseHardware,
        Inputs = Buttons,
        CadenceAndParallelMode = Intensity,
        Settings = Completed,
        EndOfPages = None,
    }
}
