/*
 * Builds CenCom controllers either from built-in defaults or from a parsed configuration table.
 * Both build methods create the controller with the stored head identifier and expansion flag,
 * then create its inputs and outputs before loading any data. The default path loads siren
 * sequences and default instructions. The table path copies states, instructions, names,
 * abbreviations, lightbar bytes, priorities and siren sequences from the table, then mutes
 * standby.
 */
using System;
using Alrano.CanTables;
using Alrano.IO.Enums;

namespace Alrano.Controllers
{
    public class CenComControllerFactory : CoreControllerFactory
    {
        #region Privates

        private ControlHeadIdentifier _controlHeadIdentifier;
        /// <summary>
        /// Stays false when the one-argument constructor is used, so those controllers are built
        /// without the expansion option.
        /// </summary>
        private bool _expansionOutputOption;
        
        #endregion

        #region Constructors
        
        public CenComControllerFactory(ControlHeadIdentifier controlHeadIdentifier)
        {
            _controlHeadIdentifier = controlHeadIdentifier;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CenComControllerFactory"/> class for a controller with or without the expansion outputs.
        /// </summary>
        public CenComControllerFactory(ControlHeadIdentifier controlHeadIdentifier, bool expansionOutputOption)
            : this(controlHeadIdentifier)
        {
            // Runs after the chained constructor has already stored the identifier.
            _expansionOutputOption = expansionOutputOption;
        }

        #endregion

        #region Public Methods

        public override CoreController BuildCoreController()
        {
            var controller = new CenComController(_controlHeadIdentifier)
                {
                    HasExpansionOption = _expansionOutputOption,
                };
            
            // Load configuration defaults.
            controller.LoadDefaultSirenSequences();

            // Create IO objects.
            controller.CreateInputs();
            // Default instructions are loaded only after inputs and outputs exist, the same order
            // the table path uses for its updates.
            controller.CreateOutputs();

            // Load default states, instructions and priorities.
            controller.LoadDefaultInstructions();

            return controller;
        }

        public override CoreController BuildCoreController<TGuiTable>(ConfigurationTable<TGuiTable> table)
        {
            if (table == null)
                throw new ArgumentNullException(Alrano.Controllers.Properties.Strings.ConfigurationTableParameter);

            // A null GuiTable also fails this type test, so it throws ArgumentException here
            // instead of failing later in the update calls.
            if (!(table.GuiTable is CenComGuiTable))
                throw new ArgumentException(Alrano.Controllers.Properties.Strings.InvalidGuiTableTypeMessage);

            // This cannot be null, because the type check above has already passed.
            var guiTable = table.GuiTable as CenComGuiTable;

            var controller = new CenComController(_controlHeadIdentifier)
                {
                    HasExpansionOption = _expansionOutputOption,
                };

            // Create IO objects.
            controller.CreateInputs();
            // Inputs and outputs are created before any table data is applied to the controller.
            controller.CreateOutputs();

            // Configure input state configuation.
            controller.UpdateInputProperties(table.InputConfigurationTable, table.ParsedStateTable);

            // Configure instructions.
            controller.UpdateInstructions(table.ParsedInstructions);

            // Configure input abbreviations.
            controller.UpdateInputAbbreviations(guiTable.InputAbbreviations);

            // Configure input names.
            controller.UpdateInputNames(guiTable.InputNames);
            
            // Configure lightbar pattern.
            controller.UpdateLightbar(guiTable.LightbarBytes);

            // Configure instruction priorities. 
            controller.UpdatePriorities(table.PriorityTable);

            // Configure siren sequences.
            controller.UpdateSirenSequences(table.SirenTable.SirenSequences);
            
            // Mute Standby
            controller.SetStandbyMute();
            
            return controller;
        }
        
        #endregion
    }
}
