/*
 * Tool panel kinds: four delay panels, pattern panels, phase delay, commands, and Empty last.
 */
namespace Alrano.Utilities.Enums {
    public enum ToolPanelType {
        DelayZero,
        DelayNinety,
        DelayOneHundredEighty,
        DelayTwoHundredSeventy,
        TAPatterns,
        BarPatterns,
        PhaseDelay,
        TellarelCommands,
        Empty
    }
}
