/*
 * Numbers the extra input options from 0 to 21 with no gaps and no aliases. Each stored number
 * therefore reads back as exactly one name.
 */
namespace Alrano.IO.Enums
{
    /// <summary>
    /// Extra input options fitted beside the control head.
    /// </summary>
    public enum ExtraInputsIdentifier
    {
        None = 0,
        ExternalInputs = 1,
        ExternalInputsWithEthernet = 2,
        ExternalInputsAndAccessory = 3,
        ExternalInputsAndAccessoryWithEthernet = 4,
        ExternalInputsAndAccessoryWithoutExternalInputs = 5,
        OutputExtension = 6,
        OutputExtensionWithEthernet = 7,
        OutputExtensionWithoutExternalInputs = 8,
        CanModule = 9,
        CanPort = 10,
        FifteenButtonCanModule = 11,
        SixButtonAndSlideCanModule = 12,
        /// <summary>
        /// From 13 on, each model group has three values, one for each add-on. X810OrX812 uses 13
        /// to 15 and X815New uses 16 to 18. X830 uses 19 to 21, starting with the bare model.
        /// </summary>
        X810OrX812WithAuxiliary = 13,
        X810OrX812WithCanModule = 14,
        X810OrX812WithExtraInputs = 15,
        X815NewWithAuxiliary = 16,
        X815NewWithCanModule = 17,
        X815NewWithExtraInputs = 18,
        X830 = 19,
        X830WithAuxiliary = 20,
        X830WithCanModule = 21
    }
}
