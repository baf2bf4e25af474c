/*
 * Builds the configuration image for a control head and keeps the editable model behind it. The
 * model covers the inputs, the two accessory slots, an optional input accessory, the siren
 * sequences and the customer details. GetConfigurationTable walks the inputs, outputs, lightbar,
 * accessories, siren list and customer record in a fixed order, and GetChecksum serializes that
 * table to read its header checksum. The constructor must run before anything else, because it
 * sets the identifiers that VirtualInputPhysicalIds reads and fills SirenSequences. Default input
 * names depend on whether a physical id belongs to the input accessory, the expansion range, the
 * virtual list or none of these.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Alrano.CanTables;
using Alrano.CanTables.Headers;
using Alrano.Controllers.Properties;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.IO.Siren;
using Alrano.WPF;
using Alrano.Utilities.Checksums;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.Controllers {
    public partial class CantrolController : CoreController {
        /// <summary>
        /// Seventeen ids used as the virtual-input list for every control head except
        /// Cantrol4Stripline; the position of an id in this list is its virtual input number.
        /// </summary>
        private readonly List<byte> _virtualPhysicalIds = new List<byte>( new byte[] { 23, 24, 25, 26, 27, 28, 29, 30, 31, 42, 43, 44, 45, 46, 47, 48, 51 } );
        /// <summary>
        /// The same ids minus 24 and 30, fifteen in all, so the virtual numbers after 23 shift
        /// down: 25 is VI1 here but VI2 in the full list.
        /// </summary>
        private readonly List<byte> _knobSlideSwitchPhysicalIds = new List<byte>( new byte[] { 23, 25, 26, 27, 28, 29, 31, 42, 43, 44, 45, 46, 47, 48, 51 } );

        /// <summary>
        /// Filled on the first read of VirtualInputPhysicalIds and then kept, so a later change to
        /// ControlHeadIdentifier does not rebuild it.
        /// </summary>
        private ReadOnlyCollection<byte> _virtualInputPhysicalIds;

        internal CantrolController(ArmIdentifier armIdentifier, ControlHeadIdentifier controlHeadIdentifier) {
            // Called before any table is built; the later calls in GetConfigurationTable and
            // GetChecksum pass their own flag.
            GetSoftwareVersionBytes(true);
            InitializeCustomerInformation();
            ArmIdentifier = armIdentifier;
            ControlHeadIdentifier = controlHeadIdentifier;
            InitializeSirenSequences();
            // Appended after whatever InitializeSirenSequences adds, so this entry is included
            // when SirenTable is built from the list.
            SirenSequences.Add(new SirenSequence { Name = Strings.None });
            Lightbar = new Lightbar();
            TrafficAdvisor = new TrafficAdvisor();
        }

        #region Properties

        /// <summary>
        /// Built anew on each read; in GetDefaultNameAndAbbreviation an id's position plus one
        /// gives its expansion number, so 42 at index 1 becomes ExpansionInput2.
        /// </summary>
        public ReadOnlyCollection<byte> ExpansionPhysicalIds { get { return new List<byte>( new byte[] { 31, 42, 43, 44, 45, 46, 47, 48 } ).AsReadOnly(); } }

        public ReadOnlyCollection<byte> VirtualInputPhysicalIds {
            get {
                if (_virtualInputPhysicalIds == null) {
                    // The choice is made once from the head identifier: Cantrol4Stripline gets the
                    // shorter list and every other head gets the full one.
                    _virtualInputPhysicalIds = ControlHeadIdentifier == ControlHeadIdentifier.Cantrol4Stripline ? _knobSlideSwitchPhysicalIds.AsReadOnly() : _virtualPhysicalIds.AsReadOnly();
                }

                return _virtualInputPhysicalIds;
            }
        }

        public Alrano.WPF.CustomerInfo CustomerInfo { get; set; }
        public IInputAccessory InputAccessory { get; private set; }
        public static Tuple<string, ArmIdentifier, byte>[] ValidUsbProductIdCollection {
            get {
                // Each entry pairs a display label and an arm identifier with a byte value; the
                // array is recreated on every access.
                return new[] { new Tuple<string, ArmIdentifier, byte>( "Generation 2", ArmIdentifier.Cantrol4Gen2, 21 ), new Tuple<string, ArmIdentifier, byte>( "Generation 3", ArmIdentifier.Cantrol4Gen3, (byte)0x1C ) };
            }
        }

        /// <summary>
        /// Gets the device id of the accessory in slot one.
        /// </summary>
        public byte DeviceIdentifier => (byte)DeviceId.HeaderInnerEdgeExpansionModuleOne;

        #endregion

        #region Generation Methods

        /// <summary>
        /// Writes each programmed pattern id as two bytes, high byte first on a little-endian
        /// machine, because index 1 of BitConverter's output is taken first. For example, id 258
        /// (0x0102) becomes 0x01 then 0x02. The cast to short keeps only the low 16 bits, and the
        /// table's byteOrder is not consulted here.
        /// </summary>
        private IEnumerable<byte> BuildPatternListBytes() {
            List<CoreFlashPattern> patternCollection = GetProgrammedFlashPatternCollection();
            List<byte> patternListBytes = new List<byte>();

            foreach ( CoreFlashPattern pattern in patternCollection ) {
                byte[] splitPatternIds = BitConverter.GetBytes( (short)pattern.Id );
                patternListBytes.Add( splitPatternIds[ 1 ] );
                patternListBytes.Add( splitPatternIds[ 0 ] );
            }

            return patternListBytes;
        }

        public void ChangeAccessoryOne( AccessoryId accessoryId ) {
            // The outgoing accessory's instructions are removed by its device id before the slot
            // is replaced, so nothing points at a device that is no longer fitted.
            if ( AccessoryOne != null ) {
                RemoveDeviceRelatedInstructions( (byte)AccessoryOne.DeviceId );
            }

            // The slot is emptied before the switch, so an unknown id throws with slot one left
            // null rather than holding the old accessory.
            AccessoryOne = null;
            switch ( accessoryId ) {
            case AccessoryId.None:
                break;
            case AccessoryId.DualInputModuleClosed:
            case AccessoryId.DualInputModuleOpen:
                AccessoryOne = new ExpansionModule( accessoryId, DeviceId.HeaderInnerEdgeExpansionModuleOne );
                break;
            case AccessoryId.ArrowLight:
            case AccessoryId.DataPort:
                AccessoryOne = new InnerEdge( accessoryId, DeviceId.HeaderInnerEdgeExpansionModuleOne );
                break;
            case AccessoryId.ArrowLightFirmwareOnly:
            case AccessoryId.DataPortFirmwareOnly:
                // The firmware-only variants become the same InnerEdge type as their full
                // versions; only the accessoryId passed in differs.
                AccessoryOne = new InnerEdge( accessoryId, DeviceId.HeaderInnerEdgeExpansionModuleOne );
                break;
            default:
                throw new InvalidEnumArgumentException( Strings.InvalidAccessoryMessage );
            }
        }

        /// <summary>
        /// Works like ChangeAccessoryOne, but slot two takes a wider set of accessories and uses
        /// the slot-two device id.
        /// </summary>
        public void ChangeAccessoryTwo( AccessoryId accessoryId ) {
            if ( AccessoryTwo != null ) {
                RemoveDeviceRelatedInstructions( (byte)AccessoryTwo.DeviceId );
            }

            // Cleared first for the same reason as slot one: a thrown exception leaves the slot
            // empty.
            AccessoryTwo = null;
            switch ( accessoryId ) {
            case AccessoryId.DualInputModuleClosed:
            case AccessoryId.DualInputModuleOpen:
                AccessoryTwo = new ExpansionModule( accessoryId, DeviceId.HeaderInnerEdgeExpansionModuleTwo );
                break;
            case AccessoryId.ArrowLight:
            case AccessoryId.Broadcaster:
            case AccessoryId.BroadcasterLite:
            case AccessoryId.DataPort:
            case AccessoryId.FourInputDataPort:
            case AccessoryId.FourInputDataPortFirmwareOnly:
            case AccessoryId.Lancer:
            case AccessoryId.FourInputNonDataPort:
            case AccessoryId.FourInputNonDataPortFirmwareOnly:
            case AccessoryId.FiveInputDataPort:
            case AccessoryId.FiveInputDataPortFirmwareOnly:
            case AccessoryId.FiveInputNonDataPort:
            case AccessoryId.FiveInputNonDataPortFirmwareOnly:
                AccessoryTwo = new InnerEdge( accessoryId, DeviceId.HeaderInnerEdgeExpansionModuleTwo );
                break;
            case AccessoryId.None:
                break;
            default:
                throw new InvalidEnumArgumentException( Strings.InvalidAccessoryMessage );
            }
        }

        /// <summary>
        /// Empties the instruction lists on every state of the input that Inputs returns for
        /// physicalId; instructions held by other inputs that refer to it are handled by
        /// ClearReferences.
        /// </summary>
        public void ClearInstructions( byte physicalId ) {
            foreach ( var state in Inputs[ physicalId ].States ) {
                state.Instructions.Clear();
            }
        }

        /// <summary>
        /// Each instruction that FindInputReferences reports for physicalId is removed from the
        /// state it belongs to, leaving the referencing inputs themselves in place.
        /// </summary>
        public void ClearReferences( byte physicalId ) {
            foreach ( var findReference in FindInputReferences( physicalId ) ) {
                foreach ( var instructionDisplayHelper in findReference.InstructionDisplayHelpers ) {
                    findReference.State.Instructions.Remove( instructionDisplayHelper.Instruction );
                }
            }
        }

        #endregion

        #region Input Object Creation

        private void CreateAnalogInputs() {
            // The order in which inputs are added here is the order in which GetConfigurationTable
            // writes them into every table.
            Inputs.Add( CoreInput.CreateAnalogInput( "LM", "Load Management", 51, 54 ) );
            Inputs.Add( CoreInput.CreateAnalogInput( "An1", "J17 #05", 52, 31 ) );
            Inputs.Add( CoreInput.CreateAnalogInput( "An2", "J17 #13", 53, 32 ) );
            Inputs.Add( CoreInput.CreateAnalogInput( "An3", "J17 #06", 54, 33 ) );
            Inputs.Add( CoreInput.CreateAnalogInput( "Lb Ls", "LB light sensor", 55, 55 ) );
        }

        private void CreateLogicInputs() {
            Inputs.Add( CoreInput.CreateLogicInput( "LI 1", "J17 #01", 32, 23 ) );
            Inputs.Add( CoreInput.CreateLogicInput( "LI 2", "J17 #02", 33, 24 ) );
            Inputs.Add( CoreInput.CreateLogicInput( "LI 3", "J17 #03", 34, 25 ) );
            Inputs.Add( CoreInput.CreateLogicInput( "LI 4", "J17 #04", 35, 26 ) );
            // LI 6, LI 8 and LI 7 come before LI 5 on purpose of table order: creation order, not
            // label number, fixes each input's position in the generated tables.
            Inputs.Add( CoreInput.CreateLogicInput( "LI 6", "J17 #10", 36, 27 ) );
            Inputs.Add( CoreInput.CreateLogicInput( "LI 8", "J17 #12", 37, 28 ) );
            Inputs.Add( CoreInput.CreateLogicInput( "LI 7", "J17 #11", 38, 29 ) );
            Inputs.Add( CoreInput.CreateLogicInput( "PTT", "Push To Talk", 39, 34 ) );
            Inputs.Add( CoreInput.CreateLogicInput( "LI 5", "J17 #09", 40, 30 ) );
        }

        #endregion

        #region Write Methods

        /// <summary>
        /// Builds the table without refreshing the software version, then serializes it with Bytes
        /// so the header checksum is read only after serialization; the serialized bytes themselves
        /// are discarded.
        /// </summary>
        public int GetChecksum( ByteOrder byteOrder ) {
            ConfigurationTable<CantrolGuiTable> configurationTable = GetConfigurationTable( byteOrder, false );
            configurationTable.Bytes( byteOrder );
            return configurationTable.Header.Checksum;
        }

        /// <summary>
        /// The input tables are built in step: each input's configuration gets the current
        /// StateTable count, and its state offsets get the current OperationTable count, both taken
        /// before its own entries are appended. For example, if the first input adds four state
        /// entries and ten operation entries, the second input is built with 4 and 10.
        /// </summary>
        private ConfigurationTable<CantrolGuiTable> GetConfigurationTable( ByteOrder byteOrder, bool updateSoftwareVersion ) {
            var configurationTable = new ConfigurationTable<CantrolGuiTable> { GuiTable = { SoftwareVersionNumber = GetSoftwareVersionBytes( updateSoftwareVersion ) } };
            foreach ( CoreInput input in Inputs ) {
                configurationTable.InputConfigurationTable.Add( input.BuildConfiguration( configurationTable.StateTable.Count ) );
                configurationTable.StateTable.AddRange( input.BuildStateTableOffsets( byteOrder, configurationTable.OperationTable.Count ) );
                configurationTable.OperationTable.AddRange( input.BuildOperationTableBytes() );
                configurationTable.GuiTable.InputAbbreviations.AddRange( input.BuildAbbreviationBytes() );
                configurationTable.GuiTable.InputNames.AddRange( input.BuildNameBytes() );
                configurationTable.GuiTable.InputImageIndexes.Add( input.ImageLabelIndex );
            }

            // The traffic advisor positions go in first, ahead of every output's positions, so
            // output positions follow it in Outputs order.
            configurationTable.GuiTable.OutputSimulatorPositions.AddRange( TrafficAdvisor.BuildSimulatorPositionBytes() );
            foreach ( CoreOutput output in Outputs ) {
                configurationTable.GuiTable.OutputNames.AddRange( output.BuildUserDescriptionBytes() );
                configurationTable.GuiTable.OutputTypes.Add( (byte)output.OutputType );
                configurationTable.GuiTable.OutputSimulatorPositions.AddRange( output.BuildSimulatorPositionBytes() );
            }

            configurationTable.PriorityTable.AddRange( BuildPriorityTable() );
            // Module ids follow a fixed order: control head, then lightbar, accessory one,
            // accessory two and siren, each of the last four only when present.
            configurationTable.ModuleTable.Add( (byte)ControlHeadDeviceIdentifier );
            if ( HasLightbar ) {
                configurationTable.ModuleTable.Add( Lightbar.DeviceId );
                configurationTable.GuiTable.LightbarBytes.AddRange( Lightbar.Bytes() );
            }

            if ( AccessoryOne != null ) {
                configurationTable.ModuleTable.Add( (byte)AccessoryOne.DeviceId );
            }

            if ( AccessoryTwo != null ) {
                configurationTable.ModuleTable.Add( (byte)AccessoryTwo.DeviceId );
            }

            if ( HasExternalSiren ) {
                configurationTable.ModuleTable.Add( (byte)DeviceId.Siren );
            }
            // Built from the whole SirenSequences list, including sequences appended later by
            // GetSirenSequenceIndex.
            configurationTable.SirenTable = new SirenTable( SirenSequences );

            configurationTable.GuiTable.ArmStyle = (byte)ArmIdentifier;
            configurationTable.GuiTable.ControlHeadStyle = (byte)ControlHeadIdentifier;
            // Set to 0 first, so the flag is 1 only when HasExpansionOption is true.
            configurationTable.GuiTable.Expansion = 0;
            if ( HasExpansionOption ) {
                configurationTable.GuiTable.Expansion = 1;
            }

            // An empty slot still writes one zero byte, so each accessory section is never empty.
            if ( AccessoryOne == null ) {
                configurationTable.GuiTable.AccessoryOneBytes.Add( 0 );
            }
            else {
                configurationTable.GuiTable.AccessoryOneBytes.AddRange( AccessoryOne.Bytes() );
            }

            if ( AccessoryTwo == null ) {
                configurationTable.GuiTable.AccessoryTwoBytes.Add( 0 );
            }
            else {
                configurationTable.GuiTable.AccessoryTwoBytes.AddRange( AccessoryTwo.Bytes() );
            }

            configurationTable.GuiTable.CustomerInfoBytes.AddRange( CustomerInfo.Bytes() );
            configurationTable.GuiTable.PatternListBytes.AddRange( BuildPatternListBytes() );
            // Unlike the accessory slots, no placeholder byte is written when there is no input
            // accessory.
            if ( InputAccessory != null ) {
                configurationTable.GuiTable.InputAccessoryBytes.AddRange( InputAccessory.GetConfigBytes() );
            }

            return configurationTable;
        }

        /// <summary>
        /// Tries the sources in order: input accessory, then the expansion ids if the option is on,
        /// then the virtual list, then a remote number. Ids 31 and 42 to 48 appear in both the
        /// expansion and virtual lists, so 31 is EI1 with expansion on, and otherwise VI8 (VI6 on
        /// Cantrol4Stripline). Accessory and expansion numbers start at 1, but virtual numbers
        /// start at 0.
        /// </summary>
        public Tuple<string, string> GetDefaultNameAndAbbreviation( byte physicalId ) {
            string name;
            string abbreviation;
            if ( InputAccessory != null && InputAccessory.GetInputIndexes().Contains( physicalId ) ) {
                // The accessory index is zero-based, so the first listed id is named with suffix
                // 1.
                int i = Array.IndexOf( InputAccessory.GetInputIndexes(), physicalId );
                name = string.Format( CultureInfo.CurrentCulture, InputAccessory.DefaultInputName + "{0}", i + 1 );
                abbreviation = string.Format( CultureInfo.CurrentCulture, InputAccessory.DefaultInputAbbreviation + "{0}", i + 1 );
            }
            else {
                int index;
                if ( HasExpansionOption && ( index = ExpansionPhysicalIds.IndexOf( physicalId ) ) != -1 ) {
                    name = string.Format( CultureInfo.CurrentCulture, "ExpansionInput{0}", index + 1 );
                    abbreviation = string.Format( CultureInfo.CurrentCulture, "EI{0}", index + 1 );
                }
                else if ( ( index = VirtualInputPhysicalIds.IndexOf( physicalId ) ) != -1 ) {
                    name = string.Format( CultureInfo.CurrentCulture, "VirtualInput{0}", index );
                    abbreviation = string.Format( CultureInfo.CurrentCulture, "VI{0}", index );
                }
                else { //remote inputs
                    // Remote numbering counts from id 31, so id 35, which is in neither virtual
                    // list, becomes RemoteInput4 and R4.
                    name = string.Format( CultureInfo.CurrentCulture, "RemoteInput{0}", physicalId - 31 );
                    abbreviation = string.Format( CultureInfo.CurrentCulture, "R{0}", physicalId - 31 );
                }
            }

            return new Tuple<string, string>( name, abbreviation );
        }

        /// <summary>
        /// Finds the named default sequence and throws unless exactly one default matches; the
        /// Radio, Wail, Yelp and Piercer lookups below follow the same pattern with the same
        /// message.
        /// </summary>
        private SirenSequence GetPASequence() {
            var sequenceType = SirenToneCollection.DefaultSirenSequences.Where( sequence => sequence.Name == Strings.SequenceNamePA );
            if ( sequenceType.Count() != 1 ) {
                throw new ArgumentException( Strings.PASequenceCountParameter );
            }

            return sequenceType.ElementAt( 0 );
        }

        private SirenSequence GetRadioSequence() {
            var sequenceType = SirenToneCollection.DefaultSirenSequences.Where( sequence => sequence.Name == "Radio" );
            if ( sequenceType.Count() != 1 ) {
                throw new ArgumentException( Strings.PASequenceCountParameter );
            }

            return sequenceType.ElementAt( 0 );
        }

        private SirenSequence GetWailSequence() {
            var sequenceType = SirenToneCollection.DefaultSirenSequences.Where( sequence => sequence.Name == "Wail" );
            if ( sequenceType.Count() != 1 ) {
                throw new ArgumentException( Strings.PASequenceCountParameter );
            }

            return sequenceType.ElementAt( 0 );
        }

        private SirenSequence GetYelpSequence() {
            var sequenceType = SirenToneCollection.DefaultSirenSequences.Where( sequence => sequence.Name == "Yelp" );
            if ( sequenceType.Count() != 1 ) {
                throw new ArgumentException( Strings.PASequenceCountParameter );
            }

            return sequenceType.ElementAt( 0 );
        }

        private SirenSequence GetPiercerSequence() {
            var sequenceType = SirenToneCollection.DefaultSirenSequences.Where( sequence => sequence.Name == "Piercer" );
            if ( sequenceType.Count() != 1 ) {
                throw new ArgumentException( Strings.PASequenceCountParameter );
            }

            return sequenceType.ElementAt( 0 );
        }

        public byte GetSirenSequenceIndex( SirenSequence sequenceToAdd ) {
            // Sequences whose UniqueIndex is null never match, so a sequence with a null index is
            // always appended as a new entry.
            var matchingSequences = SirenSequences.Where( sequence => sequence.UniqueIndex != null && sequence.UniqueIndex.Equals( sequenceToAdd.UniqueIndex ) );
            if ( matchingSequences.Count() > 0 ) {
                // Returns the position of the first match, so duplicates already in the list
                // resolve to the earliest one.
                return (byte)SirenSequences.IndexOf( matchingSequences.ElementAt( 0 ) );
            }

            SirenSequences.Add( sequenceToAdd );
            // The new sequence's position: with three sequences already listed and no match, it is
            // appended and 3 is returned. The cast to byte wraps once the list passes 256 entries.
            return (byte)( SirenSequences.Count - 1 );
        }

        private void InitializeCustomerInformation() {
            // Every text field starts as an empty string, so CustomerInfo.Bytes in
            // GetConfigurationTable has values to serialize before the user enters any details.
            CustomerInfo = new Alrano.WPF.CustomerInfo { BillingAddress = { CompanyName = string.Empty, FirstName = string.Empty, LastName = string.Empty }, PhoneNumber = string.Empty, PhoneNumberExtension = string.Empty, EmailAddress = string.Empty };
        }

        public bool IsInputAccessory( byte physicalId ) {
            if ( InputAccessory == null ) {
                return false;
            }

            // Returns false when there is no input accessory or when it reports no index array;
            // otherwise the result is whether the id is in that array.
            var physicalIdCollection = InputAccessory.GetInputIndexes();
            return ( physicalIdCollection == null ) ? false : physicalIdCollection.Contains( physicalId );
        }

        #endregion
    }
}
