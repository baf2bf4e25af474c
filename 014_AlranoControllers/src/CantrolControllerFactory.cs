/*
 * Builds CantrolController instances from hardware options fixed at construction: the arm, control
 * head, expansion output, extra inputs and external siren. There are two build paths. The
 * parameterless build loads default instructions. The table build fills the controller from a
 * parsed configuration table. Both paths create inputs and outputs first, so the later loading and
 * update calls have them to work on. The extra inputs identifier is stored but neither build path
 * reads it.
 */
using System;
using Alrano.CanTables;
using Alrano.IO.Enums;

namespace Alrano.Controllers
{
    public class CantrolControllerFactory : CoreControllerFactory
    {
        private ArmIdentifier _armIdentifier;
        private ControlHeadIdentifier _controlHeadIdentifier;
        private bool _expansionOutputOption;
        private ExtraInputsIdentifier _extraInputsIdentifier;
        /// <summary>
        /// Treated only as zero or nonzero: any nonzero value turns on the external siren flag in
        /// both build paths.
        /// </summary>
        private byte _externalSiren;

        public CantrolControllerFactory(ArmIdentifier armIdentifier,
                                        ControlHeadIdentifier controlHeadIdentifier,
                                        bool expansionOutputOption,
                                        ExtraInputsIdentifier extraInputsIdentifier,
                                        byte externalSiren)
        {
            _armIdentifier = armIdentifier;
            _controlHeadIdentifier = controlHeadIdentifier;
            _expansionOutputOption = expansionOutputOption;
            _extraInputsIdentifier = extraInputsIdentifier;
            _externalSiren = externalSiren;
        }

        /// <summary>
        /// Builds a controller from the stored options alone, with default instructions instead of
        /// table data.
        /// </summary>
        public override CoreController BuildCoreController()
        {
            var controller = new CantrolController(_armIdentifier, _controlHeadIdentifier)
                {
                    HasExpansionOption = _expansionOutputOption,
                };
            // A zero byte leaves HasExternalSiren at whatever the controller sets by itself. For
            // example, 0 leaves it untouched, while 1 or 255 sets it to true.
            if (_externalSiren != 0)
            {
                controller.HasExternalSiren = true;
            }
            controller.CreateInputs();
            controller.CreateOutputs();
            controller.LoadDefaultInstructions();
            return controller;
        }

        /// <summary>
        /// Builds a controller from a configuration table, whose GuiTable must be a
        /// CantrolGuiTable.
        /// </summary>
        public override CoreController BuildCoreController<TGuiTable>(ConfigurationTable<TGuiTable> table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(Properties.Strings.ConfigurationTableParameter);
            }
            // A null GuiTable also fails this check, so it raises an ArgumentException rather than
            // an ArgumentNullException.
            if (!(table.GuiTable is CantrolGuiTable))
            {
                throw new ArgumentException(Properties.Strings.InvalidGuiTableTypeMessage);
            }
            // Cannot be null here, because the type check above has already passed.
            var cantrolTable = table.GuiTable as CantrolGuiTable;
            var controller = new CantrolController(_armIdentifier, _controlHeadIdentifier);

            controller.CreateInputs();
            controller.CreateOutputs();
            controller.UpdateInputProperties(table.InputConfigurationTable, table.ParsedStateTable);
            controller.UpdateInstructions(table.ParsedInstructions);
            controller.UpdateSoftwareVersionNumber(cantrolTable.SoftwareVersionNumber);
            controller.UpdateInputAbbreviations(cantrolTable.InputAbbreviations);
            controller.UpdateInputNames(cantrolTable.InputNames);
            controller.HasExpansionOption = _expansionOutputOption;
            if (_externalSiren != 0)
            {
                controller.HasExternalSiren = true;
            }
            controller.UpdateImageLabelIndexes(cantrolTable.InputImageIndexes);
            controller.UpdateOutputUserDescriptions(cantrolTable.OutputNames);
            controller.UpdateOutputTypes(cantrolTable.OutputTypes);
            controller.UpdateOutputSimulatorPositions(cantrolTable.OutputSimulatorPositions);
            controller.UpdateLightbar(cantrolTable.LightbarBytes);
            controller.UpdatePriorities(table.PriorityTable);
            controller.UpdateSirenSequences(table.SirenTable.SirenSequences);
            controller.UpdateAccessoryOne(cantrolTable.AccessoryOneBytes);
            controller.UpdateAccessoryTwo(cantrolTable.AccessoryTwoBytes);
            controller.UpdateCustomerInformation(cantrolTable.CustomerInfoBytes);
            // Pattern instruction ids are read only when the header signature is above 61443. A
            // signature of 61443 or lower skips this update.
            if (table.GuiTable.Header.Signature > 61443)
            {
                controller.UpdatePatternInstructionId(cantrolTable.PatternListBytes);
            }
            return controller;
        }
    }
}
