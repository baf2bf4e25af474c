namespace Alrano.CanCom.AmplifierIOModule
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using Alrano.CanCom.ControlHead;
    using System.Deployment.Application;
    using Alrano.CanCom.Output;
    using Alrano.CanCom.Properties;
    using Alrano.Infrastructure;
    using Alrano.CanCom.Siren;
    using Alrano.CanCom.Input;
    using Alrano.CanCom.Constraint;
    using Alrano.CanCom.State;
    using System.Reflection;
    using Alrano.Utilities;
    using Alrano.Utilities.Checksums;
    using Alrano.Protocols.Usb;
    using Alrano.Utilities.Enums;
    using Alrano.Utilities.ExtensionMethods;

    /// <summary>
    /// Class is critical to production.
    /// </summary>
    public partial class CoreController : IDisposable, INotifyPropertyChanged
    {
        #region Interface
        /// <summary>
        /// Creates the amplifier io module.
        /// </summary>
        /// <param name="armType">Type of the arm.</param>
        /// <param name="checksum">The checksum.</param>
        /// <returns></returns>
        public static CoreController CreateAmplifierIOModule(ArmIdentifier armType, int checksum)
        {
            // Only the three known arm types get a fully set-up controller. Any other value
            // returns a bare controller straight away, so no shared state is refreshed and
            // CurrentChecksum stays unset.
            CoreController coreController;
            switch (armType)
            {
                case ArmIdentifier.Core:
                    coreController = InitializeCoreCanCom();
                    break;

                case ArmIdentifier.CoreTa:
                    coreController = InitializeCanComTaWithHcOutputs();
                    break;

                case ArmIdentifier.Ta:
                    coreController = InitializeCanComTa();
                    break;
                default:
                    return new CoreController();
            }

            // ArmIdentifier is set before any handler runs, so a handler that reads the controller
            // already sees the right arm type.
            coreController.ArmIdentifier = armType;

            if (NewArmEvent != null)
            {
                NewArmEvent(coreController, new EventArgs());
            }

            // The shared CoreState and CoreConstraint lists are rebuilt from this new controller's
            // hosts, replacing whatever an earlier controller left there.
            UpdateCoreStateInputsReference(coreController.InputHosts);
            UpdateCoreStateOutputsReference(coreController.OutputHosts);

            // Lightbar outputs are cleared here and are not reloaded, so the lightbar block stays
            // empty until something fills CoreState.LightbarOutputs again.
            CoreState.LightbarOutputs.Clear();

            if (UpdateLightbarNonEditablePropertyEvent != null)
            {
                UpdateLightbarNonEditablePropertyEvent(null, null);
            }

            if (ControlHeadDeviceIdEvent != null)
            {
                var controlHeadEventArgs = new ControlHeadEventArgs();
                ControlHeadDeviceIdEvent(coreController, controlHeadEventArgs);

                // The module id reported through the event args is added to the module list, and
                // ModuleTable later goes into the image.
                UpdateModuleList(controlHeadEventArgs.ControlHeadDeviceId, AddOrRemove.Add);
            }

            // The checksum passed in is stored last, after all the shared state has been
            // refreshed.
            coreController.CurrentChecksum = checksum;

            return coreController;
        }

        /// <summary>
        /// Extracts this instance.
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<byte> Extract()
        {
            // VendorId is cast to short, so the read and Send use the same 16-bit vendor id.
            return new ReadOnlyCollection<byte>(TellarelUsbCommunication.ReadDataFile((short)VendorId, ProductId));
        }
        #endregion

        /// <summary>
        /// This is called whenever a new plugin is prepared for sending to the hardware.
        /// </summary>
        /// <param name="enableMessaging">Whether to call the events which showing what is being built in the loading screen.</param>
        /// <returns></returns>
        public ReadOnlyCollection<byte> Build(bool enableMessaging)
        {
            var dataHeader = new GuiDataHeader();
            var coreHeader = new CoreHeader();
            var builderList = new List<byte>();
            var headerList = new List<byte>();

            if (enableMessaging)
            {
                // Report that the priority table is being initialized.
                Build_MessageEvent(this, new MessagedProgressChangedEventArgs(0) { Message = "Initializing tables." });
            }
            // Example: Priority Table: #33, #32, #31, #30, #29, #28, #27, #26, ... #57, #0
            var priorityTable = new List<byte>(BuildPriorityTable());
            var inputStateList = new List<byte>();
            // The on-time is stored high byte first: 0x07 * 256 + 0xd0 = 2000. These three bytes
            // always open the operation table, so per-input state offsets are counted from 3
            // onward.
            var inputBytes = new byte[3] { 0x07, 0xd0, 0x01 };  // The two first bytes are hardcoded for 2000 ms on, the third byte is hardcoded for flash.
            var operationList = new List<byte>(inputBytes);
            var patternList = new List<byte>();
            var fiveForward = new StringBuilder();
            var fiveAbbreviation = new StringBuilder();
            var getUploadData = new List<byte>();
            var importOutputList = new List<byte>();
            var fileNameList = new List<byte>();
            var sirenTable = new Collection<byte>();

            // Each module will have a module id associated with it and it has to be added to its respective table.
            if (enableMessaging)
            {
                Build_MessageEvent(this, new MessagedProgressChangedEventArgs(0) { Message = "Building tables." });
            }

            // Depending on the value of physicalId, the module identifier gets put into 1 of 4 possible lists.
            var sortedInputs = from input in Inputs orderby input.PhysicalId select input;
            foreach (var currentInput in sortedInputs)
            {
                // Each module will have module identifier that needs to be stored in a table,
                // so that peopeller builder can parse through them to enable the buttons.
                int percentComplete = (100 * Inputs.IndexOf(currentInput)) / Inputs.Count;
                // Build the input's configuration bytes.
                if (enableMessaging)
                {
                    Build_MessageEvent(this, new MessagedProgressChangedEventArgs(percentComplete, currentInput) { Message = "Adding " + currentInput + "'s config data." });
                }

                // The current length of inputStateList is this input's state offset. It has to be
                // read before this input's state bytes are appended below.
                builderList.AddRange(currentInput.BuildInputConfiguration(inputStateList.Count, ByteOrder));

                // Build input's state offset bytes.
                if (enableMessaging)
                {
                    Build_MessageEvent(this, new MessagedProgressChangedEventArgs(percentComplete, currentInput) { Message = "Adding " + currentInput + "'s state data." });
                }

                // The Collection wraps operationList (it does not copy it), so this input's state
                // operations are appended to the operation table that gets written.
                inputStateList.AddRange(currentInput.BuildInputStateOffset(new Collection<byte>(operationList), ByteOrder).ToArray());

                // Build GUI data.
                // Because a the five forward is limited to only so many characters for the filename and additionally,
                // saving is based on check boxes the checkboxes are limited due to the filename.
                // This chunk of code adds to filename if the module was the first adding of it for the outputs, so we do not require duplicates!
                if (enableMessaging)
                {
                    Build_MessageEvent(this, new MessagedProgressChangedEventArgs(percentComplete, currentInput) { Message = "Adding " + currentInput + "'s GUI data." });
                }

                // Needs to be at maximum 16 unicode.
                if (currentInput.DisplayProperty.Text.Length <= 16)
                {
                    fiveForward.Append(currentInput.DisplayProperty.Text.PadRight(16));
                }
                else
                {
                    fiveForward.Append(currentInput.DisplayProperty.Text.Substring(0, 16));
                }

                // Required for both the 5 forward and the GUI.
                if (currentInput.DisplayProperty.Abbreviation.Length <= 5)
                {
                    fiveAbbreviation.Append(currentInput.DisplayProperty.Abbreviation.PadRight(5));
                }
                else
                {
                    fiveAbbreviation.Append(currentInput.DisplayProperty.Abbreviation.Substring(0, 5));
                }

                // One byte per input, in the same order as the labels.
                getUploadData.Add(currentInput.DisplayProperty.GuiButtonId);
            }

            sirenTable = SirenToneCollection.CreateSirenTableForBuildBytes(ByteOrder);

            var guiEvent = new ControlHeadEventArgs();
            if (QueryControlHeadIdentifierEvent != null)
            {
                QueryControlHeadIdentifierEvent(this, guiEvent);
            }

            var activationKeyEventArgs = new ActivationKeyEventArgs();
            if (ActivationKeyEvent != null)
            {
                ActivationKeyEvent(this, activationKeyEventArgs);
            }

            // Will ultimately hold all data in between GUI block and customer info.
            if (CoreState.LightbarOutputs.Count() > 0)
            {
                // Lightbar length.
                importOutputList.Add((byte)(_lightbarLength & 0xff));
                importOutputList.Add((byte)(_lightbarLength >> 8));

                // Auto high/low flag.
                importOutputList.Add(Convert.ToByte(_autoHighLow));

                // Number of bytes per lightbar output.
                importOutputList.Add(14);

                foreach (var outputItem in CoreState.LightbarOutputs)
                {
                    importOutputList.Add((byte)(outputItem.LayoutRectangle.X & 0xff));
                    importOutputList.Add((byte)(outputItem.LayoutRectangle.X >> 8));

                    importOutputList.Add((byte)(outputItem.LayoutRectangle.Y & 0xff));
                    importOutputList.Add((byte)(outputItem.LayoutRectangle.Y >> 8));

                    // Width and height keep only their low 8 bits.
                    importOutputList.Add((byte)(outputItem.LayoutRectangle.Width));
                    importOutputList.Add((byte)(outputItem.LayoutRectangle.Height));

                    importOutputList.Add((byte)(outputItem.Rotation & 0xff));
                    importOutputList.Add((byte)(outputItem.Rotation >> 8));

                    importOutputList.Add((byte)outputItem.Color.Color);
                    importOutputList.Add(outputItem.BitmapIndex);

                    importOutputList.Add(outputItem.FlashingMaximumDutyCycle);
                    importOutputList.Add(outputItem.SteadyMaximumDutyCycle);
                    importOutputList.Add(outputItem.LowPowerDutyCycle);
                    importOutputList.Add(outputItem.EceLowPowerDutyCycle);
                }
            }

            var customerInfoBytes = CustomerInfo.GetGuiCustomerInfoBytes();
            var outputNamesAndPositions = OutputNames.GetOutputNamesBytes();
            var simulatorItemsPositonsBytes = SimulatorItemsPositions.GetSimulatorItemsPositionsBytes();

            // MUST BE CALLED AFTER ALL OF THIS.
            string progVersionString;
            // A ClickOnce install reports the deployment version. Otherwise the calling assembly's
            // version is used. Either way, the version string length moves every offset that
            // follows.
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                progVersionString = ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
            }
            else
            {
                progVersionString = Assembly.GetCallingAssembly().GetName().Version.ToString();
            }

            // Data Header should be at the beginning!  Was otherwise incorrectly added in topmost function.
            dataHeader.SoftwareVersionNumberOffset = dataHeader.Size;
            dataHeader.ButtonLabelAbbreviationsStart = dataHeader.SoftwareVersionNumberOffset + progVersionString.Length;
            dataHeader.InputNameFullTextStart = dataHeader.ButtonLabelAbbreviationsStart + fiveAbbreviation.Length;
            dataHeader.InputImageIndexStart = dataHeader.InputNameFullTextStart + fiveForward.Length;
            dataHeader.LightbarIndexStart = dataHeader.InputImageIndexStart + getUploadData.Count;
            dataHeader.OutputNamesStart = dataHeader.LightbarIndexStart + importOutputList.Count;
            dataHeader.CustomerInfoStart = dataHeader.OutputNamesStart + outputNamesAndPositions.Count;
            dataHeader.ControlHeadStyle = (byte)guiEvent.ControlHeadIdentifier;
            dataHeader.ArmStyle = (byte)ArmIdentifier;
            dataHeader.ActivationKeyStart = dataHeader.CustomerInfoStart + customerInfoBytes.Count;
            dataHeader.SimulatorPositionsStart = dataHeader.ActivationKeyStart + activationKeyEventArgs.ActivationKey.Length;

            // Memory manipulation section.
            foreach (var nibble in progVersionString) { fileNameList.Add((byte)nibble); }
            foreach (var nibble in fiveAbbreviation.ToString()) { fileNameList.Add((byte)nibble); }
            foreach (var nibble in fiveForward.ToString()) { fileNameList.Add((byte)nibble); }
            fileNameList.AddRange(getUploadData.ToArray());
            fileNameList.AddRange(importOutputList.ToArray());
            fileNameList.AddRange(outputNamesAndPositions.ToArray());
            fileNameList.AddRange(customerInfoBytes.ToArray());
            foreach (var nibble in activationKeyEventArgs.ActivationKey) { fileNameList.Add((byte)nibble); }
            fileNameList.AddRange(simulatorItemsPositonsBytes.ToArray());

            // Size grows by the payload before the header bytes are taken, so the checksum covers
            // the final size along with the payload.
            dataHeader.Size += fileNameList.Count;
            headerList.AddRange(dataHeader.HeaderFreeBytes(ByteOrder));
            headerList.AddRange(fileNameList);
            dataHeader.Checksum = CumulativeCrc16.CalculateCrc(headerList);

            // Insertion of header must be done last after size and checksum recalculation are complete!
            fileNameList.InsertRange(0, dataHeader.Bytes(ByteOrder));

            // The core header offsets follow the same rule and match the AddRange order below. The
            // module table is one byte per module, so its length equals ModuleTable.Count.
            coreHeader.InputConfigStart = coreHeader.Size;
            coreHeader.InputPriorityStart = coreHeader.InputConfigStart + builderList.Count;
            coreHeader.InputStateStart = coreHeader.InputPriorityStart + priorityTable.Count;
            coreHeader.OperationStart = coreHeader.InputStateStart + inputStateList.Count;
            coreHeader.PatternStart = coreHeader.OperationStart + operationList.Count;
            coreHeader.NumberOfInputs = (byte)Inputs.Count;
            coreHeader.NumberOfTAPatterns = 0; // No Core has multiple patterns, meaning all have 0.
            coreHeader.LowPowerDutyCycle = LowPowerDutyCycle;
            coreHeader.ModuleCount = (byte)ModuleTable.Count;
            coreHeader.ModuleListOffset = coreHeader.PatternStart + patternList.Count;
            coreHeader.SirenDataOffset = coreHeader.ModuleListOffset + ModuleTable.Count;
            coreHeader.GuiDataOffset = coreHeader.SirenDataOffset + sirenTable.Count;
            coreHeader.FiveForwardFileOffset = coreHeader.GuiDataOffset + fileNameList.Count;

            // This order must not change without also changing the offsets computed above.
            builderList.AddRange(priorityTable.ToArray());
            builderList.AddRange(inputStateList.ToArray());
            builderList.AddRange(operationList.ToArray());
            builderList.AddRange(patternList.ToArray());
            builderList.AddRange(ModuleTable.ToArray());
            builderList.AddRange(sirenTable.ToArray());
            builderList.AddRange(fileNameList.ToArray());

            // Insertion of header must be done last after size and checksum recalculation are complete!!
            headerList.Clear();
            headerList.AddRange(coreHeader.HeaderFreeBytes(ByteOrder));
            headerList.AddRange(builderList);

            // Includes the file extension, which is necessary to pass information down to the AIO.
            var fileName = String.Format("{0:x8}", CumulativeCrc16.CalculateCrc(headerList)) + ".xml" + '\0';
            builderList.AddRange(fileName.Select(character => (byte)character));

            // Size and checksum are computed again because the name bytes changed the payload. As
            // a result, the name's CRC never includes itself and differs from the final checksum.
            coreHeader.Size += builderList.Count;
            headerList.Clear();
            headerList.AddRange(coreHeader.HeaderFreeBytes(ByteOrder));
            headerList.AddRange(builderList); // Do not move this.  Must be run after inserting the filename.

            // BE VERY CAREFUL WITH WHEN YOU HIT THIS PART OF THE CODE WHEN YOU WALK AWAY FROM DEBUGGING!
            coreHeader.Checksum = CumulativeCrc16.CalculateCrc(headerList);

            // The final checksum is kept for the caller.
            TemporaryChecksum = coreHeader.Checksum;

            // Insertion of header must be done last after size and checksum recalculation are complete!
            builderList.InsertRange(0, coreHeader.Bytes(ByteOrder));

            // The limit applies to the whole image, core header included.
            if (builderList.Count > MAX_SIZE)
            {
                GlobalFunctions.DisplayOutputMessage(AlertType.Error, "Error: Too many instructions.");
                throw new ArgumentOutOfRangeException("Error: Too many instructions.");
            }

            // The trailing zero is dropped for the name on disk, so the XML file matches the name
            // stored in the image.
            ProcessFiveForward(fileName.TrimEnd('\0'));
            return new ReadOnlyCollection<byte>(builderList);
        }

        /// <summary>
        /// Builds and sends all at the same time.
        /// </summary>
        public void BuildAndSend()
        {
            var buildCollection = new List<byte>(Build(true));
            Send(buildCollection.ToArray());
        }

        #region BuildPriority

        /// <summary>
        /// Creates the priority table which stores input data in some kind of order,
        /// where input #33 has a priority of 57, and has a physical identifier of 33.
        /// Ultimately, we trust the priority value, and we are storing by physical ID.
        /// This gives us a sorted by priority list of physical identifiers for the AIO to look at, so that it only simulates the
        /// highest priority input.
        /// </summary>
        /// <returns>A collection of byte identifiers, sorted by priority, but they only hold physical values!</returns>
        protected internal virtual Collection<byte> BuildPriorityTable()
        {
            // The capacity is only a starting size. The table holds one byte per input, ordered by
            // priority from highest down. Inputs with the same priority keep their order from
            // Inputs.
            var orderedList = new List<byte>(MAX_NUMBER_OF_INPUTS + 1);
            var sortedInputs = from input in Inputs orderby input.Priority descending select input.PhysicalId;

            foreach (var input in sortedInputs)
            {
                orderedList.Add(input);
            }

            return new Collection<byte>(orderedList);
        }
        #endregion

        /// <summary>
        /// Applies the input copy paste rules.
        /// </summary>
        /// <param name="targetInput">The target input.</param>
        /// <param name="coreControlHead">The core control head.</param>
        /// <returns></returns>
        public CoreInput PasteInput(CoreInput targetInput, CoreControlHead coreControlHead)
        {
            if (targetInput == null)
            {
                throw new ArgumentNullException("targetInput", "Parameter cannot be null.");
            }

            if (coreControlHead == null)
            {
                throw new ArgumentNullException("coreControlHead", "Parameter cannot be null.");
            }

            var selectedInputList = from target in Inputs where target.PhysicalId == targetInput.PhysicalId select target;
            // Nothing is replaced unless exactly one input has the target's PhysicalId. With no
            // match or with duplicates, targetInput is returned unchanged.
            if (selectedInputList.Count() == 1)
            {
                var inputState = ApplyInputCopyPasteRules(Inputs[Inputs.IndexOf(selectedInputList.ElementAt(0))], CopyInput.SwitchValues.InputMode, CopyInput.States) as CoreInput;

                if (inputState != null)
                {
                    Inputs[Inputs.IndexOf(selectedInputList.ElementAt(0))] = inputState;

                    // Control-head hosts are searched before this controller's own hosts. Only the
                    // first host holding a single match is updated, and its stored entry is
                    // returned.
                    foreach (var inputHost in coreControlHead.InputHosts)
                    {
                        var selectedMatch = inputHost.Inputs.Where(target => target.PhysicalId == targetInput.PhysicalId);
                        if (selectedMatch.Count() == 1)
                        {
                            inputHost.Inputs[inputHost.Inputs.IndexOf(selectedMatch.ElementAt(0))] = inputState;
                            return inputHost.Inputs[inputHost.Inputs.IndexOf(selectedMatch.ElementAt(0))];
                        }
                    }

                    foreach (var inputHost in InputHosts)
                    {
                        var selectedMatch = inputHost.Inputs.Where(target => target.PhysicalId == targetInput.PhysicalId);
                        if (selectedMatch.Count() == 1)
                        {
                            inputHost.Inputs[inputHost.Inputs.IndexOf(selectedMatch.ElementAt(0))] = inputState;
                            return inputHost.Inputs[inputHost.Inputs.IndexOf(selectedMatch.ElementAt(0))];
                        }
                    }
                }
            }

            // This is also reached when the rules return something that is not a CoreInput, or
            // when no host holds the input.
            return targetInput;
        }

        /// <summary>
        /// Builds all communication and writes data to silicon.
        /// </summary>
        /// <param name="data">The data.</param>
        public void Send(IEnumerable<byte> data)
        {
            TellarelUsbCommunication.WriteDataFile(data, (short)VendorId, ProductId);
        }

        #region Input Processing

        /// <summary>
        /// Updates the core inputs reference only after the core state has been referenced.
        /// </summary>
        /// <param name="inputHosts">The input hosts.</param>
        private static void UpdateCoreStateInputsReference(IList<InputHost> inputHosts)
        {
            // Control-head inputs come first, then the given hosts, and both shared lists get the
            // same collection.
            var coreInputList = InputHostsToCoreInputIList(inputHosts);

            CoreState.Inputs.Clear();
            CoreState.Inputs.AddRange(coreInputList);

            CoreConstraint.SourceInputs.Clear();
            CoreConstraint.SourceInputs.AddRange(coreInputList);
        }

        /// <summary>
        /// Inputs the hosts to core input i list.
        /// </summary>
        /// <param name="inputHosts">The input hosts.</param>
        /// <returns></returns>
        private static ObservableCollection<CoreInput> InputHostsToCoreInputIList(IList<InputHost> inputHosts)
        {
            var coreInputsList = new ObservableCollection<CoreInput>();

            var controlHeadInputEvent = new ControlHeadEventArgs();
            if (ControlHeadInputsEvent != null)
            {
                ControlHeadInputsEvent(null, controlHeadInputEvent);
            }

            foreach (var inputHost in controlHeadInputEvent.InputHosts)
            {
                foreach (var input in inputHost.Inputs)
                {
                    coreInputsList.Add(input);
                }
            }

            // A null host list is allowed here and yields only the control-head inputs.
            if (inputHosts != null)
            {
                foreach (var inputHost in inputHosts)
                {
                    foreach (var input in inputHost.Inputs)
                    {
                        coreInputsList.Add(input);
                    }
                }
            }

            return coreInputsList;
        }
        #endregion

        #region Output Processing

        /// <summary>
        /// Updates the outputs to core state.
        /// </summary>
        /// <param name="outputHosts">The output hosts.</param>
        private static void UpdateCoreStateOutputsReference(IList<OutputHost> outputHosts)
        {
            // Host positions are fixed: 0 LED 1-16, 1 TA, 2 LED 17-32, 3 high current. Host 0 must
            // exist. The others are cleared and only filled when present.
            CoreState.LedOutput1To16.Clear();
            CoreState.LedOutput1To16.AddRange(outputHosts[0].Outputs);

            CoreState.TAOutputs.Clear();
            if (outputHosts.Count >= 2)
            {
                CoreState.TAOutputs.AddRange(outputHosts[1].Outputs);
            }

            CoreState.LedOutput17To32.Clear();
            if (outputHosts.Count >= 3)
            {
                CoreState.LedOutput17To32.AddRange(outputHosts[2].Outputs);
            }

            CoreState.HighCurrentOutputs.Clear();
            if (outputHosts.Count >= 4)
            {
                CoreState.HighCurrentOutputs.AddRange(outputHosts[3].Outputs);
            }
        }
        #endregion

        #region 5 Forward Processing

        /// <summary>
        /// Processes the 5 Forward file.
        /// Do NOT change this code.  It will work UNLESS someone else programs wrong!
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        private void ProcessFiveForward(string fileName)
        {
            var appDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The resource path is joined by plain concatenation, so it has to carry its own
            // separators.
            if (!Directory.Exists(appDataDirectory + Resources.FiveForwardDirectory))
            {
                var folder = Directory.CreateDirectory(appDataDirectory + Resources.FiveForwardDirectory);
                folder.Attributes = FileAttributes.Directory | FileAttributes.Normal;
            }

            var controlHeadEvent = new ControlHeadEventArgs();
            // The XML is written only when both handlers are attached. Otherwise no file is
            // produced.
            if (QueryControlHeadIdentifierEvent != null && ControlHeadInputsEvent != null)
            {
                ControlHeadInputsEvent(this, controlHeadEvent);
                QueryControlHeadIdentifierEvent(this, controlHeadEvent);

                var memoryStream = new MemoryStream();
                XmlTextWriter xmlWriter = null;

                xmlWriter = new XmlTextWriter(memoryStream, null);
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement(controlHeadEvent.ControlHeadIdentifier.ToString());
                xmlWriter.WriteStartElement("Inputs");

                var xmlOrder = new List<int>
                                {
                                    0,
                                    1,
                                    2,
                                    3,
                                    4,
                                    5,
                                    6,
                                    7,
                                    8,
                                    9,
                                    10,
                                    11,
                                    12,
                                    13,
                                    14,
                                    15,
                                    16,
                                    17,
                                    18,
                                    19,
                                    20,
                                    21,
                                    22,
                                    32,
                                    33,
                                    34,
                                    35,
                                    36,
                                    37,
                                    38,
                                    39,
                                    40,
                                    52,
                                    53,
                                    54,
                                    MAX_NUMBER_OF_INPUTS
                                };

                // These are positions in Inputs, not PhysicalIds, so Inputs needs at least
                // MAX_NUMBER_OF_INPUTS + 1 entries or this throws.
                foreach (var xmlCounter in xmlOrder)
                {
                    AppendXmlInputData(Inputs[xmlCounter], xmlWriter);
                }

                xmlWriter.WriteFullEndElement(); // End You with the last </item> 
                xmlWriter.WriteEndDocument(); // End the file document gracefully for no further element tags. 
                xmlWriter.Close();

                var filePath = appDataDirectory + Resources.FiveForwardDirectory + fileName;
                // If the file does not exist, put it in there! 
                if (!File.Exists(filePath))
                {
                    var data = memoryStream.ToArray();
                    using (var stream = File.Create(filePath))
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
            }
        }
        #endregion
    }
}
