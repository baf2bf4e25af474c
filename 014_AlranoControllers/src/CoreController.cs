using Alrano.CanTables;
using Alrano.Controllers.Properties;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.IO.Siren;
using Alrano.WPF;
using Alrano.WPF.Enums;
using Alrano.Utilities.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Deployment.Application;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Alrano.Controllers
{
    /// <summary>
    /// Represents the core controller.
    /// </summary>
    public abstract partial class CoreController : IDisposable
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreController"/> class.
        /// </summary>
        protected CoreController()
        {
        }

        #endregion

        #region Fields

        /// <summary>
        /// Gets or sets the collection of inputs.
        /// </summary>
        private ObservableCollection<CoreInput> _inputs = new ObservableCollection<CoreInput>();

        /// <summary>
        /// Gets or sets the collection of outputs.
        /// </summary>
        private ObservableCollection<CoreOutput> _outputs = new ObservableCollection<CoreOutput>();

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the accessory one interface.
        /// </summary>
        public IAccessory AccessoryOne { get; set; }

        /// <summary>
        /// Gets the accessory two interface.
        /// </summary>
        public IAccessory AccessoryTwo { get; set; }

        /// <summary>
        /// Gets the accessories fitted to this controller.
        /// </summary>
        public Collection<IAccessory> Accessories { get; } = new Collection<IAccessory>();

        /// <summary>
        /// Gets or sets the arm identifier.
        /// </summary>
        public virtual ArmIdentifier ArmIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the control head identifier.
        /// </summary>
        /// <value>
        /// The control head identifier.
        /// </value>
        public ControlHeadIdentifier ControlHeadIdentifier
        {
            get
            {
                return _controlHeadIdentifier;
            }

            protected set
            {
                // Assigning the same head again does not recompute the device identifier.
                if (value == _controlHeadIdentifier)
                {
                    return;
                }

                _controlHeadIdentifier = value;
                UpdateControlHeadDeviceIdentifier();
            }
        }

        /// <summary>
        /// Gets the control head device identifier.
        /// </summary>
        /// <value>
        /// The control head device identifier.
        /// </value>
        public DeviceId ControlHeadDeviceIdentifier { get; private set; }

        /// <summary>
        /// Gets or sets the CRC of the configuration.
        /// </summary>
        public int CurrentCrc { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether this controller has an expansion option.
        /// </summary>
        public bool HasExpansionOption { get; set; }

        /// <summary>
        /// Gets a value indicating whether this controller has a lightbar.
        /// </summary>
        public bool HasLightbar
        {
            get
            {
                // A lightbar object with no lightheads counts as no lightbar.
                return Lightbar != null && Lightbar.Lightheads.Count > 0;
            }
        }

        /// <summary>
        /// Gets the input sequence.
        /// </summary>
        public ObservableCollection<CoreInput> Inputs
        {
            get
            {
                return _inputs;
            }
        }

        /// <summary>
        /// Gets the lightbar.
        /// </summary>
        public Lightbar Lightbar { get; protected set; }

        /// <summary>
        /// Gets the output sequence.
        /// </summary>
        public ObservableCollection<CoreOutput> Outputs
        {
            get
            {
                return _outputs;
            }
        }

        /// <summary>
        /// Gets or sets the siren sequences.
        /// </summary>
        public SirenSequenceCollection SirenSequences { get; private set; }

        /// <summary>
        /// Gets or sets the software version.
        /// </summary>
        public string SoftwareVersion { get; protected set; }

        /// <summary>
        /// Gets the traffic advisor.
        /// </summary>
        public TrafficAdvisor TrafficAdvisor { get; set; }

        /// <summary>
        /// Gets or sets the project type; Challenger instructions keep their own bitmap size.
        /// </summary>
        public ProjectType ProjectType { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the programmed flash patterns for a controller.
        /// </summary>
        /// <returns></returns>
        public List<CoreFlashPattern> GetProgrammedFlashPatternCollection()
        {
            List<CoreFlashPattern> flashPatternCollection = new List<CoreFlashPattern>();

            var flashPatternInstructionCollection = Inputs
                .SelectMany(input => input.States, (input, state) => new { input, state })
                .SelectMany(c => c.state.Instructions, (c, instruction) => new { c, instruction })
                .Where(c => c.instruction is PatternMaskInstruction || c.instruction is SingleBytePatternInstruction)
                .Select(c => c.instruction)
                .Distinct()
                .ToList();

            foreach (InstructionBase instruction in flashPatternInstructionCollection)
            {
                PatternMaskInstruction patternMask = instruction as PatternMaskInstruction;
                SingleBytePatternInstruction singleBytePattern = instruction as SingleBytePatternInstruction;

                if (patternMask != null)
                {
                    CoreFlashPattern pattern = PatternReader.GetFlashPatternCloneById((FlashPatternId)patternMask.Pattern);

                    // Distinct above compares instruction objects, not pattern numbers, so
                    // duplicates by pattern id are filtered here.
                    if (!flashPatternCollection.Any(pattern1 => pattern1?.Id == (FlashPatternId)patternMask.Pattern))
                    {
                        // Pattern 0 is kept at the front as it is found; other patterns are
                        // appended and ordered by the sort below.
                        if (pattern != null && pattern.Id == 0)
                        {
                            flashPatternCollection.Insert(0, pattern);
                        }
                        else if (pattern != null)
                        {
                            flashPatternCollection.Add(pattern);
                        }
                    }
                }
                else if (singleBytePattern != null)
                {
                    // Single-byte patterns are looked up in the traffic advisor table first and
                    // fall back to the flash pattern table.
                    CoreFlashPattern pattern = PatternReader.GetTAPatternCloneById((FlashPatternId)singleBytePattern.Pattern) ?? PatternReader.GetFlashPatternCloneById((FlashPatternId)singleBytePattern.Pattern);

                    if (flashPatternCollection.All(pattern1 => pattern1?.Id != (FlashPatternId)singleBytePattern.Pattern))
                    {
                        if (pattern != null && pattern.Id == 0)
                        {
                            flashPatternCollection.Insert(0, pattern);
                        }
                        else if (pattern != null)
                        {
                            flashPatternCollection.Add(pattern);
                        }
                    }
                }
            }

            // Sorting compares the ids as text, not as numbers, so ids 1, 2 and 10 end up in the
            // order 1, 10, 2. The steps below then force pattern 0 to the front and pattern 1 to
            // the second slot, whatever the sort gave.
            flashPatternCollection.Sort((b1, b2) => string.Compare(Convert.ToString((int)b1.Id), Convert.ToString((int)b2.Id), StringComparison.CurrentCulture));

            // Pattern 0 is added only when at least one pattern was found. An input set with no
            // pattern instructions returns an empty list, not a list holding just pattern 0.
            if (!flashPatternCollection.Exists(pattern => pattern != null && pattern.Id == (FlashPatternId)0) && flashPatternCollection.Count > 0)
            {
                flashPatternCollection.Insert(0, PatternReader.GetFlashPatternCloneById((FlashPatternId)0));
            }

            // When pattern 1 is present, pattern 0 is also present at this point, so the list has
            // at least two entries and inserting at index 1 is in range.
            if (flashPatternCollection.Exists(pattern => pattern != null && pattern.Id == (FlashPatternId)1))
            {
                CoreFlashPattern pattern = flashPatternCollection.Find(pattern1 => pattern1 != null && pattern1.Id == (FlashPatternId)1);
                flashPatternCollection.Remove(pattern);
                flashPatternCollection.Insert(1, pattern);
            }

            return flashPatternCollection;
        }

        /// <summary>
        /// Gets the software version bytes.
        /// </summary>
        /// <returns></returns>
        protected Collection<byte> GetSoftwareVersionBytes(bool updateSoftwareVersion)
        {
            Collection<byte> bytes = new Collection<byte>();

            if (updateSoftwareVersion)
            {
                // A ClickOnce deployment reports its deployment version; otherwise the calling
                // assembly's version is used.
                SoftwareVersion = ApplicationDeployment.IsNetworkDeployed ? ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString() : Assembly.GetCallingAssembly().GetName().Version.ToString();
            }

            string version = SoftwareVersion;

            foreach (char character in version)
            {
                // Each character becomes one byte, which holds exactly for the digits and dots of
                // a version string.
                bytes.Add((byte)character);
            }

            return bytes;
        }

        /// <summary>
        /// Imports device related instructions from default presets.
        /// </summary>
        /// <param name="defaultController">The default controller.</param>
        public void ImportDeviceRelatedInstructions(CoreController defaultController)
        {
            foreach (CoreInput input in defaultController.Inputs)
            {
                // This assumes this controller has inputs and states at the same physical ids and
                // state indexes as the default controller.
                CoreInput controllerInput = Inputs[input.PhysicalId];

                foreach (CoreState state in input.States)
                {
                    // Only instructions for the default controller's lightbar device are copied.
                    // They are appended after the instructions already present.
                    List<InstructionBase> instructions = state.Instructions.Where(instruction => instruction.DeviceId == defaultController.Lightbar.DeviceId).ToList();

                    if (instructions.Any())
                    {
                        controllerInput.States[state.Index].Instructions.AddRange(instructions);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a particular device's instructions (or deviceId).
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        public void RemoveDeviceRelatedInstructions(byte deviceId)
        {
            foreach (CoreInput input in Inputs)
            {
                foreach (CoreState state in input.States)
                {
                    List<InstructionBase> instructions = state.Instructions.Where(instruction => instruction.DeviceId == deviceId).ToList();
                    Collection<InstructionBase> instructionsToAdd = new Collection<InstructionBase>();

                    // Display and helper instructions that directly follow a removed instruction
                    // are collected as well, so that they are not left behind on their own.
                    for (int index = 0; index < instructions.Count(); index++)
                    {
                        int indexOfInstruction = state.Instructions.IndexOf(instructions[index]);

                        if (indexOfInstruction + 1 < state.Instructions.Count && state.Instructions[indexOfInstruction + 1].GetType() == typeof(TaDisplayInstruction))
                        {
                            instructionsToAdd.Add(state.Instructions[indexOfInstruction + 1]);
                        }

                        if (indexOfInstruction + 1 < state.Instructions.Count && state.Instructions[indexOfInstruction + 1].GetType() == typeof(GuiTaHelperInstruction))
                        {
                            instructionsToAdd.Add(state.Instructions[indexOfInstruction + 1]);
                        }
                    }

                    // Everything is gathered before any removal, because removing shifts the
                    // positions in state.Instructions.
                    foreach (InstructionBase instructionToAdd in instructionsToAdd)
                    {
                        instructions.Add(instructionToAdd);
                    }

                    if (instructions.Count() > 0)
                    {
                        foreach (InstructionBase instruction in instructions)
                        {
                            // The index is looked up again for each removal, since every earlier
                            // removal moves the later instructions down.
                            state.RemoveRulesAndInstruction(state.Instructions.IndexOf(instruction));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the flash pattern identifier from a list of flash patterns.
        /// </summary>
        /// <param name="patternList">The pattern list.</param>
        public void SetFlashPatternId(List<CoreFlashPattern> patternList)
        {
            var flashPatternInstructionCollection = Inputs
                .SelectMany(input => input.States, (input, state) => new { input, state })
                .SelectMany(c => c.state.Instructions, (c, instruction) => new { c, instruction })
                .Where(c => c.instruction is PatternMaskInstruction || c.instruction is SingleBytePatternInstruction)
                .Select(c => c.instruction)
                .Distinct()
                .ToList();

            foreach (InstructionBase instruction in flashPatternInstructionCollection)
            {
                PatternMaskInstruction patternMask = instruction as PatternMaskInstruction;
                SingleBytePatternInstruction singleBytePattern = instruction as SingleBytePatternInstruction;

                if (patternMask != null)
                {
                    CoreFlashPattern pattern = patternList.Find(pattern1 => (int)pattern1.Id == patternMask.Pattern);
                    // PatternId becomes the pattern's position in patternList, not its id. It
                    // therefore depends on the order built by GetProgrammedFlashPatternCollection:
                    // pattern 0 gets 0, and pattern 1, when present, gets 1.
                    patternMask.PatternId = (byte)patternList.IndexOf(pattern);
                }
                else if (singleBytePattern != null)
                {
                    CoreFlashPattern pattern = patternList.Find(pattern1 => (int)pattern1.Id == singleBytePattern.Pattern);
                    singleBytePattern.PatternId = (byte)patternList.IndexOf(pattern);
                }
            }
        }

        /// <summary>
        /// Sets the flash pattern id of each pattern instruction to its pattern.
        /// </summary>
        public void SetFlashPatternId()
        {
            var flashPatternInstructionCollection = Inputs
                .SelectMany(input => input.States, (input, state) => new { input, state })
                .SelectMany(c => c.state.Instructions, (c, instruction) => new { c, instruction })
                .Where(c => c.instruction is PatternMaskInstruction || c.instruction is SingleBytePatternInstruction)
                .Select(c => c.instruction)
                .Distinct()
                .ToList();

            foreach (InstructionBase instruction in flashPatternInstructionCollection)
            {
                PatternMaskInstruction patternMask = instruction as PatternMaskInstruction;
                SingleBytePatternInstruction singleBytePattern = instruction as SingleBytePatternInstruction;

                if (patternMask != null)
                {
                    // This overload makes the stored id equal to the pattern number itself, while
                    // the list overload uses the list position. Callers pick one of the two
                    // numbering schemes.
                    patternMask.PatternId = (byte)patternMask.Pattern;
                }
                else if (singleBytePattern != null)
                {
                    singleBytePattern.PatternId = (byte)singleBytePattern.Pattern;
                }
            }
        }

        /// <summary>
        /// Determines whether the physicalId corresponds to the push to talk input.
        /// </summary>
        /// <param name="physicalId">physicalId of input</param>
        /// <returns>true if the input is the push to talk input.</returns>
        public bool IsPushToTalk(byte physicalId)
        {
            switch (ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.Cyber:
                    // The Cyber head uses input 12 for push-to-talk; every other head uses 39.
                    return physicalId == 12;
                default:
                    return physicalId == 39;
            }
        }

        /// <summary>
        /// Determines whether the physicalId corresponds to the slide switch buffer input.
        /// </summary>
        /// <param name="physicalId">physicalId of input</param>
        /// <returns>true if the input is the slide switch buffer.</returns>
        public bool IsSlideSwitchBuffer(byte physicalId)
        {
            switch (ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.Cyber:
                    return physicalId.Equals(20);

                case ControlHeadIdentifier.CommandCenterPlusSirenOnly:
                case ControlHeadIdentifier.CommandCenterPlus:
                case ControlHeadIdentifier.V3050:
                case ControlHeadIdentifier.CommandCenterPlusHd:
                    return physicalId.Equals(18);

                case ControlHeadIdentifier.SlimlineVisionRule100:
                case ControlHeadIdentifier.SlimlineVision5:
                    return physicalId.Equals(30);

                case ControlHeadIdentifier.Legacy54S:
                    return physicalId.Equals(20);

                // Heads not listed have no slide switch buffer input.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines whether the physicalId corresponds to a slide switch input.
        /// </summary>
        /// <param name="physicalId">physicalId of input</param>
        /// <returns><c>true</c> if the specified physical identifier is slide switch input; otherwise, <c>false</c>.</returns>
        public bool IsSlideSwitchInput(byte physicalId)
        {
            switch (ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.Cyber:
                    switch (physicalId)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 20:
                        case 24:
                            return true;
                    }

                    return false;
                case ControlHeadIdentifier.CommandCenterPlusSirenOnly:
                    return false;
                case ControlHeadIdentifier.V3050:
                    switch (physicalId)
                    {
                        case 18:
                        case 19:
                        case 20:
                        case 21:
                        case 22:
                            return true;
                        default:
                            return false;
                    }
                case ControlHeadIdentifier.CommandCenterPlus:
                    switch (physicalId)
                    {
                        case 18:
                        case 20:
                        case 21:
                        case 22:
                        case 24:
                            return true;
                        default:
                            return false;
                    }
                case ControlHeadIdentifier.CommandCenterPlusHd:
                    switch (physicalId)
                    {
                        case 6:
                        case 7:
                        case 8:
                        case 13:
                        case 18:
                            return true;
                    }

                    return false;
                case ControlHeadIdentifier.SlimlineVisionRule100:
                    switch (physicalId)
                    {
                        case 13:
                        case 14:
                        case 15:
                        case 24:
                        case 30:
                            return true;
                    }

                    return false;
            }

            // Heads not listed here, including SlimlineVision5 and Legacy54S, report no slide
            // switch inputs.
            return false;
        }

        /// <summary>
        /// Determines whether the physical id corresponds to a rotary knob input.
        /// </summary>
        /// <param name="physicalId">The physical identifier.</param>
        /// <returns><c>true</c> if the specified physical identifier is rotary knob input; otherwise, <c>false</c>.</returns>
        public bool IsRotaryKnobInput(byte physicalId)
        {
            bool isRotaryKnobInput = false;
            // Only the SlimlineVisionRule100 head has rotary knob inputs.
            if (ControlHeadIdentifier == ControlHeadIdentifier.SlimlineVisionRule100)
            {
                switch (physicalId)
                {
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                        isRotaryKnobInput = true;
                        break;
                }
            }

            return isRotaryKnobInput;
        }

        /// <summary>
        /// Builds the binary image.
        /// </summary>
        /// <param name="byteOrder">The byte order.</param>
        /// <param name="updateCrc">Updates the CRC if set to <c>true</c>.</param>
        /// <param name="updateSoftwareVersion">Updates the software version if set to <c>true</c>.</param>
        public abstract Collection<byte> Build(ByteOrder byteOrder, bool updateCrc, bool updateSoftwareVersion);

        /// <summary>
        /// Gets the abbreviation an input takes from an <see cref="Abbreviation"/> member: its name cut
        /// to the five characters an input abbreviation (and its slot in the GUI table) holds.
        /// </summary>
        /// <param name="abbreviation">The abbreviation member.</param>
        public static string GetAbbreviationText(Abbreviation abbreviation)
        {
            string text = abbreviation.ToString();
            return text.Length > Constants.MAXIMUM_INPUT_ABBREVIATION_CHARACTERS ? text.Substring(0, Constants.MAXIMUM_INPUT_ABBREVIATION_CHARACTERS) : text;
        }

        /// <summary>
        /// Builds the binary image, keeping the stored software version.
        /// </summary>
        /// <param name="byteOrder">The byte order.</param>
        /// <param name="updateCrc">Updates the CRC if set to <c>true</c>.</param>
        public Collection<byte> Build(ByteOrder byteOrder, bool updateCrc = true)
        {
            return Build(byteOrder, updateCrc, false);
        }

        /// <summary>
        /// Gets the fitted accessory with this device id: Cantrol's slot one or two, or one of Sapphire's accessories.
        /// </summary>
        private IAccessory GetAccessory(byte deviceId)
        {
            return Accessories.Concat(new[] { AccessoryOne, AccessoryTwo }).FirstOrDefault(item => item != null && (byte)item.DeviceId == deviceId);
        }

        /// <summary>
        /// Gets the outputs of one device: the controller's own, an accessory's or the lightbar's lightheads.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        public List<CoreOutput> GetOutputsListForDeviceId(byte deviceId)
        {
            if (deviceId == (byte)ControllerId)
            {
                return new List<CoreOutput>(Outputs);
            }

            IAccessory accessory = GetAccessory(deviceId);
            if (accessory is ExpansionModule expansionModule)
            {
                return expansionModule.Outputs.ToList();
            }

            if (accessory is InnerEdge innerEdge)
            {
                return innerEdge.Lightheads.Cast<CoreOutput>().ToList();
            }

            return Lightbar != null && Lightbar.DeviceId == deviceId ? Lightbar.Lightheads.Cast<CoreOutput>().ToList() : new List<CoreOutput>();
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Builds a priority table.
        /// </summary>
        /// <returns>Array Of bytes.</returns>
        protected virtual Collection<byte> BuildPriorityTable()
        {
            // Inputs come out highest priority first, and only physical ids are written.
            // UpdatePriorities reads this order back by position.
            return new Collection<byte>(Inputs.OrderByDescending(input => input.Priority).Select(input => input.PhysicalId).ToList());
        }

        /// <summary>
        /// Creates the controller inputs.
        /// </summary>
        public abstract void CreateInputs();

        /// <summary>
        /// Creates the output collection.
        /// </summary>
        public abstract void CreateOutputs();

        /// <summary>
        /// Gets the controller unique DeviceId.
        /// </summary>
        public abstract DeviceId ControllerId { get; }

        /// <summary>
        /// Gets the associated ProductId of this controller - 4 byte hex number.
        /// </summary>
        public abstract short ProductId { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the siren tone collection.
        /// </summary>
        /// <param name="sirenTone">The siren tone.</param>
        /// <returns></returns>
        public virtual byte GetSirenToneIndex(string sirenTone)
        {
            if (sirenTone == null)
            {
                throw new ArgumentNullException(Strings.SirenToneParameter);
            }

            var sirenToneByName = from tone in SirenSequences
                where tone.Name.Equals(sirenTone)
                select tone;

            // Exactly one match returns its index. No match returns 255, and more than one match
            // with the same name is an error.
            if (sirenToneByName.Count() == 1)
            {
                return (byte)SirenSequences.IndexOf(sirenToneByName.ElementAt(0));
            }

            if (sirenToneByName.Count() > 1)
            {
                throw new ArgumentException(Strings.ToneIndexErrorMessage);
            }

            // 255 is the value returned when no tone has this name.
            return byte.MaxValue;
        }

        /// <summary>
        /// Serializes the CoreController object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return GetType().ToString();
        }

        #endregion

        #region New Collection Handling

        /// <summary>
        /// Creates the control head inputs.
        /// </summary>
        /// <param name="setPriorities">Sets priorities for the inputs if set to <c>true</c>.</param>
        /// <param name="physicalIdStartIndex">The physical identifier start index.</param>
        /// <param name="physicalIdStopIndex">The physical identifier stop index.</param>
        protected void CreateControlHeadInputs(bool setPriorities, int physicalIdStartIndex, int physicalIdStopIndex)
        {
            for (int i = physicalIdStartIndex; i <= physicalIdStopIndex; i++)
            {
                // Control head inputs use their physical id as priority, or 255 when priorities
                // are not set. Their display names are 1-based, so id 0 is "SW1".
                byte priority = setPriorities ? (byte)i : byte.MaxValue;
                Inputs?.Add(CoreInput.CreateInput(string.Format(CultureInfo.CurrentCulture, "SW{0}", i + 1), string.Format(CultureInfo.CurrentCulture, "Switch{0}", i + 1), (byte)i, priority));
            }
        }

        /// <summary>
        /// Creates the software inputs range.
        /// </summary>
        /// <param name="physicalIdStartIndex">The physical identifier start index.</param>
        /// <param name="physicalIdStopIndex">The physical identifier stop index.</param>
        /// <param name="softwareInputStartIndex">The software input start index.</param>
        protected void CreateSoftwareInputsRange(int physicalIdStartIndex, int physicalIdStopIndex, int softwareInputStartIndex)
        {
            for (int i = physicalIdStartIndex; i <= physicalIdStopIndex; i++)
            {
                // Each created input takes the next software input number, starting at
                // softwareInputStartIndex.
                Inputs?.Add(CoreInput.CreateSoftwareInput((byte)i, byte.MaxValue, softwareInputStartIndex++));
            }
        }

        /// <summary>
        /// Creates the software inputs range.
        /// </summary>
        /// <param name="physicalIdStartIndex">The physical identifier start index.</param>
        /// <param name="physicalIdStopIndex">The physical identifier stop index.</param>
        /// <param name="priorityStartIndex">The priority start index.</param>
        /// <param name="softwareInputStartIndex">The software input start index.</param>
        protected void CreateSoftwareInputsRange(int physicalIdStartIndex, int physicalIdStopIndex, int priorityStartIndex, int softwareInputStartIndex)
        {
            for (int i = physicalIdStartIndex; i <= physicalIdStopIndex; i++)
            {
                Inputs?.Add(CoreInput.CreateSoftwareInput((byte)i, (byte)priorityStartIndex++, softwareInputStartIndex++));
            }
        }

        /// <summary>
        /// Initializes the siren sequences.
        /// </summary>
        protected void InitializeSirenSequences()
        {
           SirenSequences = new SirenSequenceCollection();
        }

        /// <summary>
        /// Updates the analog properties.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="inputConfiguration">The input configuration.</param>
        /// <param name="tripObjects">The trip objects.</param>
        internal void UpdateAnalogProperties(int index, InputConfiguration inputConfiguration, Collection<int> tripObjects)
        {
            (Inputs[index] as AnalogInput).Update = inputConfiguration.DoubleTime;
            (Inputs[index] as AnalogInput).Average = inputConfiguration.HoldTime;
            (Inputs[index] as AnalogInput).TripPointObjects.Clear();

            // The first NumberOfStates + 1 entries of the row are consumed and dropped, which
            // changes the caller's collection. The entries that remain are trip points.
            for (int outputObject = 0; outputObject <= inputConfiguration.NumberOfStates; outputObject++)
            {
                tripObjects.RemoveAt(0);
            }

            // Each trip point is packed into an int, with the low byte as the first value and the
            // next byte as the second. For example, 0x0305 gives (5, 3).
            foreach (int tripObject in tripObjects)
            {
                (Inputs[index] as AnalogInput).TripPointObjects.Add(new TripPointObject((byte)(tripObject & 0xFF), (byte)(tripObject >> 8)));
            }
        }

        /// <summary>
        /// Updates the image label indexes.
        /// </summary>
        /// <param name="imageIndexes">The image indexes.</param>
        internal void UpdateImageLabelIndexes(Collection<byte> imageIndexes)
        {
            for (int i = 0; i < imageIndexes.Count; i++)
            {
                Inputs[i].ImageLabelIndex = imageIndexes[i];
            }
        }

        /// <summary>
        /// Updates the input abbreviations.
        /// </summary>
        /// <param name="abbreviations">The abbreviations.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">inputAbbreviations</exception>
        internal void UpdateInputAbbreviations(Collection<byte> abbreviations)
        {
            // The abbreviation block is a fixed 280 bytes: 56 inputs times 5 ASCII bytes each.
            // Each 5-byte slot is trimmed of padding spaces.
            if (abbreviations.Count != 280)
            {
                throw new ArgumentOutOfRangeException(Strings.AbbreviationsParameter);
            }

            for (int inputIndex = 0; inputIndex < abbreviations.Count; inputIndex += 5)
            {
                Inputs[inputIndex / 5].Abbreviation = Encoding.ASCII.GetString(abbreviations.GetRange(inputIndex, 5).ToArray()).Trim();
            }
        }

        /// <summary>
        /// Updates the input names.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">names</exception>
        internal void UpdateInputNames(Collection<byte> names)
        {
            // The name block is a fixed 896 bytes: 56 inputs times 16 ASCII bytes. Inputs must
            // therefore already hold at least 56 entries.
            if (names.Count != 896)
            {
                throw new ArgumentOutOfRangeException(Strings.NamesParameter);
            }

            for (int inputIndex = 0; inputIndex < names.Count; inputIndex += 16)
            {
                Inputs[inputIndex / 16].Name = Encoding.ASCII.GetString(names.GetRange(inputIndex, 16).ToArray()).Trim();
            }
        }

        /// <summary>
        /// Updates the input properties.
        /// </summary>
        /// <param name="inputConfigurationTable">The input configuration table.</param>
        /// <param name="stateTable">The state table.</param>
        internal void UpdateInputProperties(Collection<InputConfiguration> inputConfigurationTable, Collection<Collection<int>> stateTable)
        {
            int inputIndex = 0;

            foreach (InputConfiguration inputConfiguration in inputConfigurationTable)
            {
                // PackedActivation: bit 7 reports hard activations, and bits 0 to 6 hold the
                // target.
                Inputs[inputIndex].ReportHardActivations = (inputConfiguration.PackedActivation & 0x80) == 0x80;
                Inputs[inputIndex].HardActivationTarget = (byte)(inputConfiguration.PackedActivation & 0x7F);

                // PackedInputProperties: bits 0 to 3 hold the mode, bit 4 selects active low,
                // bit 5 saves the state, bit 6 wraps, and bit 7 enables the input.
                Inputs[inputIndex].InputMode = (InputMode)(inputConfiguration.PackedInputProperties & 0x0F);
                Inputs[inputIndex].ActivationType = (inputConfiguration.PackedInputProperties & 0x10) == 0x10 ? ActivationType.ActiveLow : ActivationType.ActiveHigh;
                Inputs[inputIndex].SaveState = (inputConfiguration.PackedInputProperties & 0x20) == 0x20;
                Inputs[inputIndex].Wrapping = (inputConfiguration.PackedInputProperties & 0x40) == 0x40;
                Inputs[inputIndex].Enabled = (inputConfiguration.PackedInputProperties & 0x80) == 0x80;

                Inputs[inputIndex].HoldTime = inputConfiguration.HoldTime;
                Inputs[inputIndex].DoubleClickTime = inputConfiguration.DoubleTime;

                // States are resized before the analog update, which reads the same state count.
                UpdateStatesCollection(Inputs[inputIndex], inputConfiguration.NumberOfStates);

                if (Inputs[inputIndex].InputMode == InputMode.Analog)
                {
                    UpdateAnalogProperties(inputIndex, inputConfiguration, stateTable[inputIndex]);
                }

                inputIndex++;
            }
        }

        /// <summary>
        /// Gets the instructions.
        /// </summary>
        /// <param name="instructions">The instructions.</param>
        internal void UpdateInstructions(Collection<Collection<Collection<InstructionBase>>> instructions)
        {
            for (int inputIndex = 0; inputIndex < instructions.Count; inputIndex++)
            {
                for (int stateIndex = 0; stateIndex < instructions[inputIndex].Count; stateIndex++)
                {
                    // Empty state lists are skipped. Non-empty ones are appended to whatever the
                    // state already holds.
                    if (instructions[inputIndex][stateIndex].Count > 0)
                    {
                        Inputs[inputIndex].States[stateIndex].Instructions.AddRange(instructions[inputIndex][stateIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the lightbar.
        /// </summary>
        /// <param name="lightbarBytes">The lightbar bytes.</param>
        /// <exception cref="System.ArgumentNullException">lightbarBytes</exception>
        internal void UpdateLightbar(Collection<byte> lightbarBytes)
        {
            switch (lightbarBytes)
            {
                case null:
                    throw new ArgumentNullException(Strings.LightbarBytesParameter);

                default:
                {
                    // An empty byte block leaves the lightbar unchanged.
                    if (lightbarBytes.Count == 0)
                    {
                        return;
                    }

                    // process internal lightbar properties first.
                    Lightbar.DeviceId = lightbarBytes[0];
                    // Multi-byte fields are little-endian, low byte first. For example, bytes[1] =
                    // 0x34 and bytes[2] = 0x12 give a Length of 0x1234.
                    Lightbar.Length = (lightbarBytes[2] << 8) + lightbarBytes[1];

                    Lightbar.AutoHighLow = Convert.ToBoolean(lightbarBytes[3]);
                    Lightbar.PortMappingTableKey = (PortMappingTableKey)lightbarBytes[4];

                    Lightbar.Left = (lightbarBytes[6] << 8) + lightbarBytes[5];
                    Lightbar.Top = (lightbarBytes[8] << 8) + lightbarBytes[7];

                    // Byte 9 gives the size of each lighthead record, and records start at byte
                    // 10. Only the 22-byte record carries the location and control head output
                    // bytes at offsets 18 to 21.
                    int lightheadStructureSize = lightbarBytes[9];

                    Lightbar.InternalSequenceSupported = lightheadStructureSize == 22;

                    // process lightheads
                    for (int index = 10; index < lightbarBytes.Count;)
                    {
                        // Byte 9 of the record is passed to the constructor. Later reads use
                        // lighthead.BitmapIndex, which comes from that constructor.
                        CoreLighthead lighthead = new CoreLighthead(lightbarBytes[index + 9], (OutputType)0)
                        {
                            Left = (lightbarBytes[index + 1] << 8) + lightbarBytes[index],
                            Top = (lightbarBytes[index + 3] << 8) + lightbarBytes[index + 2],
                            Width = lightbarBytes[index + 4],
                            Height = lightbarBytes[index + 5],
                            Angle = (lightbarBytes[index + 7] << 8) + lightbarBytes[index + 6],
                            Color = (LightheadColors)lightbarBytes[index + 8],
                            FlashingMaximumDutyCycle = lightbarBytes[index + 10],
                            SteadyMaximumDutyCycle = lightbarBytes[index + 11],
                            LowPowerDutyCycle = lightbarBytes[index + 12],
                            EceLowPowerDutyCycle = lightbarBytes[index + 13],
                            LightingGroup = !lightbarBytes[index + 14].Equals(byte.MaxValue) ? lightbarBytes[index + 14] : -1,
                            DualPortIndex = lightbarBytes[index + 15],
                            LightType = (LightType)lightbarBytes[index + 16],
                            TALocation = (TALocation)lightbarBytes[index + 17],
                        };

                        Lightbar.Lightheads.Add(lighthead);

                        if (lightheadStructureSize == 22)
                        {
                            BarLocation location = (BarLocation)lightbarBytes[index + 18];
                            Collection<byte> controlHeadOutput = new Collection<byte>(lightbarBytes.GetRange(index + 19, 3).ToList());
                            Lightbar.CreateOutputHelper(location, lighthead.BitmapIndex, controlHeadOutput);
                        }

                        // The loop advances by the declared record size, so a shorter or longer
                        // record layout still lines up as long as byte 9 matches it.
                        index += lightheadStructureSize;
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Updates the output types.
        /// </summary>
        /// <param name="outputTypes">The output types.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">outputs</exception>
        internal void UpdateOutputTypes(Collection<byte> outputTypes)
        {
            // The byte count must equal the number of outputs already created, so CreateOutputs
            // has to run before this.
            if (outputTypes.Count != Outputs.Count)
            {
                throw new ArgumentOutOfRangeException(Strings.OutputTypesParameter);
            }

            for (int outputIndex = 0; outputIndex < outputTypes.Count; outputIndex++)
            {
                Outputs[outputIndex].OutputType = (OutputType)outputTypes[outputIndex];
            }
        }

        /// <summary>
        /// Updates the output simulator positions.
        /// </summary>
        /// <param name="outputSimulatorPositions">The output simulator positions.</param>
        internal void UpdateOutputSimulatorPositions(Collection<byte> outputSimulatorPositions)
        {
            // The layout is 4 bytes of traffic advisor position followed by 4 bytes (Left, Top,
            // each little-endian) per output. For example, 10 outputs need 44 bytes.
            if (outputSimulatorPositions.Count != Outputs.Count * 4 + 4)
            {
                throw new ArgumentOutOfRangeException(Strings.OutputSimulatorPositionsParameter);
            }

            TrafficAdvisor.Left = (outputSimulatorPositions[1] << 8) + outputSimulatorPositions[0];
            TrafficAdvisor.Top = (outputSimulatorPositions[3] << 8) + outputSimulatorPositions[2];

            for (int i = 4; i < outputSimulatorPositions.Count; i += 4)
            {
                // i = 4 is output 0, i = 8 is output 1, and so on, because the first 4 bytes
                // belong to the traffic advisor.
                int outputIndex = (i / 4) - 1;
                Outputs[outputIndex].Left = ((outputSimulatorPositions[i + 1]) << 8) + outputSimulatorPositions[i];
                Outputs[outputIndex].Top = ((outputSimulatorPositions[i + 3]) << 8) + outputSimulatorPositions[i + 2];
            }
        }

        /// <summary>
        /// Updates the output user descriptions.
        /// </summary>
        /// <param name="outputUserDescriptions">The output user descriptions.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">outputUserDescriptions</exception>
        internal void UpdateOutputUserDescriptions(Collection<byte> outputUserDescriptions)
        {
            // Each output description takes a fixed 16 ASCII bytes, trimmed of padding.
            if (outputUserDescriptions.Count != Outputs.Count * 16)
            {
                throw new ArgumentOutOfRangeException(Strings.OutputUserDescriptionsParameter);
            }

            for (int descriptionoIndex = 0; descriptionoIndex < outputUserDescriptions.Count; descriptionoIndex += 16)
            {
                Outputs[descriptionoIndex / 16].Description = Encoding.ASCII.GetString(outputUserDescriptions.GetRange(descriptionoIndex, 16).ToArray()).Trim();
            }
        }

        /// <summary>
        /// Updates the priorities.
        /// </summary>
        /// <param name="priorities">The priorities.</param>
        internal void UpdatePriorities(Collection<byte> priorities)
        {
            foreach (CoreInput input in Inputs)
            {
                // This maps a position in the priority table back to a priority. Position 0 gives
                // 55 and position 55 gives 0, which inverts the descending order written by
                // BuildPriorityTable. An id missing from the table has IndexOf -1, which gives 56.
                input.Priority = (byte)Math.Abs(55 - priorities.IndexOf(input.PhysicalId));
            }
        }

        /// <summary>
        /// Updates the siren sequences.
        /// </summary>
        /// <param name="sirenSequences">The siren sequences.</param>
        internal void UpdateSirenSequences(SirenSequenceCollection sirenSequences)
        {
            SirenSequences = sirenSequences;
            // Index 0 is always the added "None" entry, so a real tone's index is one past its
            // position in the loaded data. The collection passed in is modified and kept, not
            // copied.
            SirenSequences.Insert(0, new SirenSequence { Name = Strings.None });
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Updates the states collection.
        /// </summary>
        /// <param name="input">The input object.</param>
        /// <param name="numberOfStates">The number of states.</param>
        private static void UpdateStatesCollection(CoreInput input, int numberOfStates)
        {
            // An input with N configured states keeps N + 1 states, indexed 0..N. States are added
            // or trimmed at the end so that existing states keep their index.
            while (input.States.Count < numberOfStates + 1)
            {
                input.States.Add(new CoreState(input.States.Count));
            }

            while (input.States.Count > numberOfStates + 1)
            {
                input.States.RemoveAt(input.States.Count - 1);
            }
        }

        /// <summary>
        /// Updates the control head device identifier.
        /// </summary>
        private void UpdateControlHeadDeviceIdentifier()
        {
            // A head not listed here leaves ControlHeadDeviceIdentifier at its previous value.
            switch (ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.None:
                    ControlHeadDeviceIdentifier = DeviceId.Null;
                    break;
                case ControlHeadIdentifier.Cyber:
                    ControlHeadDeviceIdentifier = DeviceId.CoreDeviceId;
                    break;
                case ControlHeadIdentifier.CommandCenterPlusSirenOnly:
                case ControlHeadIdentifier.CommandCenterPlus:
                case ControlHeadIdentifier.V3050:
                case ControlHeadIdentifier.SlimlineVisionRule100:
                case ControlHeadIdentifier.SlimlineVision5:
                    ControlHeadDeviceIdentifier = DeviceId.SecondDevice;
                    break;
                case ControlHeadIdentifier.CommandCenterPlusHd:
                    ControlHeadDeviceIdentifier = DeviceId.ThirdDevice;
                    break;
                case ControlHeadIdentifier.Legacy54S:
                    ControlHeadDeviceIdentifier = DeviceId.SixthDevice;
                    break;
            }
        }

        #endregion

        #region IDisposable Members

        #region Fields

        /// <summary>
        /// Object Disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The control head device identifier.
        /// </summary>
        private ControlHeadIdentifier _controlHeadIdentifier;

        #endregion

        #region Public Methods

        public void Dispose()
        {
            // Dispose of the unmanaged and managed resources.
            this.Dispose(true);

            // Finalization is suppressed because the work is already done here.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; <see langword="false" />to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Dispose of other objects owned by this class.
                foreach (CoreInput input in Inputs)
                {
                    input.Dispose();
                }
            }

            this.disposed = true;
        }

        #endregion

        #endregion
    }
}
