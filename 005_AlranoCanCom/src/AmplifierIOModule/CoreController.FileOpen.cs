#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Alrano.CanCom.ControlHead;
using Alrano.CanCom.Input;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.Properties;
using Alrano.CanCom.Siren;
using Alrano.CanCom.State;
using Alrano.Infrastructure;
using Alrano.Inputs.Enums;
using Alrano.Utilities;
using Alrano.Utilities.Enums;
using Alrano.Utilities.ExtensionMethods;
using Constraint = Alrano.CanCom.Constraint;

#endregion

namespace Alrano.CanCom.AmplifierIOModule
{
    /// <summary>
    ///     The main point of entry for CanCom2.0
    /// </summary>
    public partial class CoreController : IDisposable, INotifyPropertyChanged
    {
        #region Module Table

        /// <summary>
        ///     A static method to maintain an array that is being used as the module table
        /// </summary>
        /// <param name="deviceId">The byte device id</param>
        /// <param name="addOrRemove">enum to know if to add or remove to the module list</param>
        private static void UpdateModuleList(byte deviceId, AddOrRemove addOrRemove)
        {
            switch (addOrRemove)
            {
                case AddOrRemove.Add:

                    #region Update Head IDs in table

                    if (deviceId !=
                        TellarelInstruction.DeviceId(DeviceNames.TellarelBar))
                    {
                        if (ModuleTable.Contains
                            (TellarelInstruction.DeviceId
                                 (DeviceNames.LargeControlHead)))
                        {
                            ModuleTable.Remove
                                (TellarelInstruction.DeviceId
                                     (DeviceNames.LargeControlHead));
                        }

                        if (ModuleTable.Contains
                            (TellarelInstruction.DeviceId
                                 (DeviceNames.HandHeldControlHead)))
                        {
                            ModuleTable.Remove
                                (TellarelInstruction.DeviceId
                                     (DeviceNames.HandHeldControlHead));
                        }

                        if (ModuleTable.Contains
                            (TellarelInstruction.DeviceId
                                 (DeviceNames.SixAndSlideControlHead)))
                        {
                            ModuleTable.Remove
                                (TellarelInstruction.DeviceId
                                     (DeviceNames.SixAndSlideControlHead));
                        }
                    }

                    #endregion

                    if (!ModuleTable.Contains(deviceId))
                    {
                        ModuleTable.Add(deviceId);
                    }

                    break;

                case AddOrRemove.Remove:
                    if (ModuleTable.Contains(deviceId))
                    {
                        ModuleTable.Remove(deviceId);
                    }

                    break;
            }
        }

        #endregion

        #region Methods

        #region File Open

        /// <summary>
        ///     Takes all elements of a byte array from File Open and gets the data from the core header, checks the checksum,
        ///     then builds all siren sequences, then gets the GUI data and checks its checksum, activation key, set the simulator
        ///     positions, default core settings, and then starts creating control heads
        /// </summary>
        /// <param name="bytes">byte array created by deserializing the file open</param>
        public static void InstantiateCanComObjectsFromFile(byte[] bytes)
        {
            List<byte> byteList = new List<byte>(bytes);  
            CoreHeader coreHeader = new CoreHeader();
            SirenTonesHeader sirenTonesHeaderObject = new SirenTonesHeader();
            List<SirenSequence> sirenSequenceCollection = new List<SirenSequence>();
            GuiDataHeader guiDataHeader = new GuiDataHeader();

            //Sets the generic header object from the byte array passed in from core myCom file open
            if (VerifySignature(coreHeader, byteList[0], byteList[1]))
            {
                coreHeader = InitializeCoreHeader(byteList);

                ModuleTable = InitializeModuleTable(byteList, coreHeader.ModuleListOffset, coreHeader.ModuleCount);

                sirenTonesHeaderObject =
                    InitializeSirenHeader(byteList, coreHeader.SirenDataOffset);

                sirenSequenceCollection =
                    InitializeSirenTonesIndexBlockCollection(byteList, coreHeader.SirenDataOffset + sirenTonesHeaderObject.IndexBlockOffset, coreHeader.GuiDataOffset);

                SirenToneCollection.YourMasterTonesList.Clear();
                SirenToneCollection.YourMasterTonesList.AddRange(sirenSequenceCollection);

                guiDataHeader =
                    InitializeGuiHeader(byteList, coreHeader.GuiDataOffset);

                List<string> abbreviations = InitializeButtonAbbreviations
                    (byteList, guiDataHeader, coreHeader.GuiDataOffset);

                List<string> fulltext = InitializeButtonText
                    (byteList, guiDataHeader, coreHeader.GuiDataOffset);

                List<byte> guibuttons = InitializeGuiButtonIds
                    (byteList, guiDataHeader, coreHeader.GuiDataOffset);

                List<byte> lightBarData = InitializeLightbarData
                    (byteList, guiDataHeader, coreHeader.GuiDataOffset);

                ObservableCollection<string> outputNames = InitializeOutputNames
                    (byteList, guiDataHeader, coreHeader.GuiDataOffset);

                CustomerInfo customerInfo = InitializeCustomerInfo
                    (byteList, guiDataHeader, coreHeader.GuiDataOffset, coreHeader.FiveForwardFileOffset);

                InitializeSimulatorPositions(byteList, guiDataHeader, coreHeader.GuiDataOffset, coreHeader.FiveForwardFileOffset);

                List<InputConfig> inputConfigs = InitializeInputConfigurations
                    (byteList, coreHeader.InputConfigStart, coreHeader.InputPriorityStart);

                List<byte> priorities = InitializePrioritiesTable
                    (byteList, coreHeader.InputPriorityStart, coreHeader.InputStateStart);

                List<List<int>> stateOffsetsTable = InitializeStateOffsets
                    (byteList, coreHeader.InputStateStart, coreHeader.OperationStart, inputConfigs);

                List<List<List<byte>>> instructions = InitializeInstructions
                    (byteList, coreHeader.OperationStart, coreHeader.ModuleListOffset, inputConfigs, stateOffsetsTable);

                ControlHeadIdentifier controlHeadType = ((ControlHeadIdentifier)Enum.Parse(typeof(ControlHeadIdentifier), int.Parse(guiDataHeader.ControlHeadStyle.ToString(), 
                    CultureInfo.CurrentCulture).ToString()));
                ArmIdentifier armType = ((ArmIdentifier)Enum.Parse(typeof(ArmIdentifier), int.Parse(guiDataHeader.ArmStyle.ToString(), 
                    CultureInfo.CurrentCulture).ToString()));

                ObjectFileOpenEventArgs openArgs = new ObjectFileOpenEventArgs
                                                       {
                                                           Abbreviations = abbreviations,
                                                           ArmIdentifier = armType,
                                                           Checksum = coreHeader.Checksum,
                                                           ControlHeadIdentifier = controlHeadType,
                                                           Customerinfo = customerInfo,
                                                           FullButtonText = fulltext,
                                                           GuiButtonIds = guibuttons,
                                                           InputConfigs = inputConfigs,
                                                           Instructions = instructions,
                                                           LightbarData = lightBarData,
                                                           OutputNames = outputNames,
                                                           Priorities = priorities,
                                                           SirenSequences = sirenSequenceCollection,
                                                           StateOffsets = stateOffsetsTable
                                                       };

                CoreControlHead.CreateNewControlHead(controlHeadType);       

                CoreController megaController = CreateAmplifierIOModule(armType, coreHeader.Checksum);
                megaController.ConfigurationVersion = InitializeConfigurationVersionNumber(byteList, guiDataHeader, coreHeader.GuiDataOffset);
                megaController.ConfigurationActivationKey = InitializeActivationKey(byteList, guiDataHeader, coreHeader.GuiDataOffset, coreHeader.FiveForwardFileOffset);
               
                UpdateInputsCollectionFromFileOpen(megaController, openArgs);

                if (RefreshPrioritiesEvent != null)
                {
                    RefreshPrioritiesEvent(null, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Returns a string of what should be the activation key for the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="guiHeader">Gui Header object</param>
        /// <param name="baseAddress">Gui base offset</param>
        /// <param name="fiveForwardFileOffset">File offset of the 5 Forward file, for 4.5.0.5 and newer versions</param>
        /// <returns>string from the value found at the Activation Key section of the file open</returns>
        private static string InitializeActivationKey(List<byte> bytes, GuiDataHeader guiHeader, int baseAddress, int fiveForwardFileOffset)
        {
            StringBuilder activationKeyString = new StringBuilder();
            List<byte> activationKeyParts = new List<byte>();

            // if 4.5.0.0
            if (guiHeader.Signature == 61440)
            {
                return Resources.unregistered;
            }
            // if 4.5.0.5
            if (guiHeader.Signature == 61441)
            {
                activationKeyParts = new List<byte>(bytes.GetRange(guiHeader.ActivationKeyStart + baseAddress,
                    fiveForwardFileOffset - (guiHeader.ActivationKeyStart + baseAddress)));
            }
            // if newer than 4.5.0.5
            else
            {    
                activationKeyParts = new List<byte>(bytes.GetRange(guiHeader.ActivationKeyStart + baseAddress,
                    guiHeader.SimulatorPositionsStart - guiHeader.ActivationKeyStart));
            }
            
            // convert byte list to string
            foreach (byte letterOrNumberByte in activationKeyParts)
            {
                activationKeyString.Append((char)letterOrNumberByte);
            }
            return activationKeyString.ToString();
        }

        /// <summary>
        /// Gets list of button abbreviation from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="guiHeader">Gui Header object</param>
        /// <param name="baseAddress">Gui base offset</param>
        /// <returns>List of strings for all of the button abbreviations</returns>
        private static List<string> InitializeButtonAbbreviations(List<byte> bytes, GuiDataHeader guiHeader, 
            int baseAddress)
        {
            List<string> abbreviations = new List<string>();
            List<byte> abbreviationArray =
                bytes.GetRange(guiHeader.ButtonLabelAbbreviationsStart + baseAddress,
                guiHeader.InputNameFullTextStart - guiHeader.ButtonLabelAbbreviationsStart);

            List<byte> bytesBuilder = new List<byte>(5);

            for (int i = 0; i < abbreviationArray.Count(); i = i + 5)
            {
                bytesBuilder = new List<byte>(abbreviationArray.GetRange(i, 5));
                abbreviations.Add(Encoding.ASCII.GetString(bytesBuilder.ToArray()).Trim());
            }
            return abbreviations;
        }

        /// <summary>
        /// Gets list of button text from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="guiHeader">Gui Header object</param>
        /// <param name="baseAddress">Gui base offset</param>
        /// <returns>List of strings for all of the button text</returns>
        private static List<string> InitializeButtonText(List<byte> bytes, GuiDataHeader guiHeader, int baseAddress)
        {
            List<string> text = new List<string>();
            List<byte> textArray = bytes.GetRange(guiHeader.InputNameFullTextStart + baseAddress,
                guiHeader.InputImageIndexStart - guiHeader.InputNameFullTextStart);

            List<byte> bytesBuilder = new List<byte>(16);

            for (int i = 0; i < textArray.Count(); i = i + 16)
            {
                bytesBuilder = new List<byte>(textArray.GetRange(i, 16));
                text.Add(Encoding.ASCII.GetString(bytesBuilder.ToArray()).Trim());
            }
            return text;
        }

        /// <summary>
        /// Gets the customer information from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="guiHeader">Gui Header object</param>
        /// <param name="baseAddress">Gui base offset</param>
        /// <param name="fiveForwardFileOffset">File offset of the 5 Forward file, for 4.5.0.5 and newer versions</param>
        /// <returns>Customer Information object</returns>
        private static CustomerInfo InitializeCustomerInfo(List<byte> bytes, GuiDataHeader guiHeader, 
            int baseAddress, int fiveForwardFileOffset)
        {
            CustomerInfo info = new CustomerInfo();
            List<byte> customerInfoParts;

            if (guiHeader.Signature == 61440)
            {
                customerInfoParts = new List<byte>(bytes.GetRange(guiHeader.CustomerInfoStart + baseAddress, fiveForwardFileOffset - (guiHeader.CustomerInfoStart + baseAddress)));
            }
            else
            {
                customerInfoParts = new List<byte>(bytes.GetRange(guiHeader.CustomerInfoStart + baseAddress, guiHeader.ActivationKeyStart - guiHeader.CustomerInfoStart));
            }
            

            info.OrderDate = Encoding.ASCII.GetString(customerInfoParts.GetRange(0, 10).ToArray()).Trim();
            customerInfoParts.RemoveRange(0, 10);

            info.ProjectName = Encoding.ASCII.GetString(customerInfoParts.GetRange(0, 25).ToArray()).Trim();
            customerInfoParts.RemoveRange(0, 25);

            info.PurchaseOrder = Encoding.ASCII.GetString(customerInfoParts.GetRange(0, 25).ToArray()).Trim();
            customerInfoParts.RemoveRange(0, 25);

            info.CustomerName = Encoding.ASCII.GetString(customerInfoParts.GetRange(0, 25).ToArray()).Trim();
            customerInfoParts.RemoveRange(0, 25);

            info.Address1 = Encoding.ASCII.GetString(customerInfoParts.GetRange(0, 25).ToArray()).Trim();
            customerInfoParts.RemoveRange(0, 25);

            info.Address2 = Encoding.ASCII.GetString(customerInfoParts.GetRange(0, 25).ToArray()).Trim();
            customerInfoParts.RemoveRange(0, 25);

            info.City = Encoding.ASCII.GetString(customerInfoParts.GetRange(0, 25).ToArray()).Trim();
            customerInfoParts.RemoveRange(0, 25);

            info.ZipCode = Encoding.ASCII.GetString(customerInfoParts.GetRange(0, 10).ToArray()).Trim();
            customerInfoParts.RemoveRange(0, 10);

            info.PhoneNumber = Encoding.ASCII.GetString(customerInfoParts.GetRange(0, 12).ToArray()).Trim();
            customerInfoParts.RemoveRange(0, 12);

            info.PhoneNumberExtension = Encoding.ASCII.GetString(customerInfoParts.GetRange(0, 6).ToArray()).Trim();
            customerInfoParts.RemoveRange(0, 6);

            info.ContactPerson = Encoding.ASCII.GetString(customerInfoParts.GetRange(0, 25).ToArray()).Trim();
            customerInfoParts.RemoveRange(0, 25);

            info.State = Encoding.ASCII.GetString(customerInfoParts.GetRange(0, 2).ToArray()).Trim();
            customerInfoParts.RemoveRange(0, 2);

            info.StateIndex = info.GetStateIndex(info.State);

            return info;
        }

        /// <summary>
        /// Gets list of button ids from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="guiHeader">Gui Header object</param>
        /// <param name="baseAddres">Gui base offset</param>
        /// <returns>List of byte for all of the button ids</returns>
        private static List<byte> InitializeGuiButtonIds(List<byte> bytes, GuiDataHeader guiHeader, int baseAddres)
        {
            return bytes.GetRange(guiHeader.InputImageIndexStart + baseAddres, guiHeader.LightbarIndexStart
                - guiHeader.InputImageIndexStart);
        }

        /// <summary>
        /// Returns the string of the configuration version number from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="guiHeader">Gui Header object</param>
        /// <param name="baseAddress">Gui base offset</param>
        /// <returns>string version info</returns>
        private static string InitializeConfigurationVersionNumber(List<byte> bytes, GuiDataHeader guiHeader,
            int baseAddress)
        {
            List<byte> version = new List<byte>(bytes.GetRange(guiHeader.SoftwareVersionNumberOffset + baseAddress,
                 guiHeader.ButtonLabelAbbreviationsStart - guiHeader.SoftwareVersionNumberOffset));

            return Encoding.ASCII.GetString(version.ToArray()).Trim();
        }

        /// <summary>
        /// Creates the Core Header object from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <returns>Core Header Object</returns>
        private static CoreHeader InitializeCoreHeader(List<byte> bytes)
        {
            return new CoreHeader
            {
                Checksum = (bytes[NumbersThatMatter.THREE] << NumbersThatMatter.EIGHT) + 
                    bytes[NumbersThatMatter.TWO],

                Size = (bytes[NumbersThatMatter.FIVE] << NumbersThatMatter.EIGHT) + 
                    bytes[NumbersThatMatter.FOUR],

                InputConfigStart = (bytes[NumbersThatMatter.SEVEN] << NumbersThatMatter.EIGHT) + 
                    bytes[NumbersThatMatter.SIX],

                InputPriorityStart = (bytes[NumbersThatMatter.NINE] << NumbersThatMatter.EIGHT) + 
                    bytes[NumbersThatMatter.EIGHT],

                InputStateStart = (bytes[NumbersThatMatter.ELEVEN] << NumbersThatMatter.EIGHT) + 
                    bytes[NumbersThatMatter.TEN],

                OperationStart = (bytes[NumbersThatMatter.THIRTEEN] << NumbersThatMatter.EIGHT) + 
                    bytes[NumbersThatMatter.TWELVE],

                PatternStart = (bytes[NumbersThatMatter.FIFTEEN] << NumbersThatMatter.EIGHT) + 
                    bytes[NumbersThatMatter.FOURTEEN],

                NumberOfInputs = bytes[NumbersThatMatter.SIXTEEN],

                NumberOfTAPatterns = bytes[NumbersThatMatter.SEVENTEEN],

                LowPowerDutyCycle = bytes[NumbersThatMatter.EIGHTEEN],

                ModuleCount = bytes[NumbersThatMatter.NINETEEN],

                ModuleListOffset = (bytes[NumbersThatMatter.TWENTYONE] << NumbersThatMatter.EIGHT) + 
                    bytes[NumbersThatMatter.TWENTY],

                SirenDataOffset = (bytes[NumbersThatMatter.TWENTYTHREE] << NumbersThatMatter.EIGHT) + 
                    bytes[NumbersThatMatter.TWENTYTWO],

                GuiDataOffset = (bytes[NumbersThatMatter.TWENTYFIVE] << NumbersThatMatter.EIGHT) + 
                    bytes[NumbersThatMatter.TWENTYFOUR],

                FiveForwardFileOffset = (bytes[NumbersThatMatter.TWENTYSEVEN] << NumbersThatMatter.EIGHT) + 
                    bytes[NumbersThatMatter.TWENTYSIX]
            };
        }

        /// <summary>
        /// Initializes an empty gui header object and fills it with information from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="baseAddress">Gui base offset</param>
        /// <returns>Gui Header Object</returns>
        private static GuiDataHeader InitializeGuiHeader(List<byte> bytes, int baseAddress)
        {
            GuiDataHeader guiHeader = new GuiDataHeader
            {
                Signature = (bytes[baseAddress + 1] << NumbersThatMatter.EIGHT) + bytes[baseAddress + 0],
                Checksum = (bytes[baseAddress + 3] << NumbersThatMatter.EIGHT) + bytes[baseAddress + 2],
                Size = (bytes[baseAddress + 5] << NumbersThatMatter.EIGHT) + bytes[baseAddress + 4],

                SoftwareVersionNumberOffset = (bytes[baseAddress + 7] << NumbersThatMatter.EIGHT) +
                    bytes[baseAddress + 6],

                ButtonLabelAbbreviationsStart = (bytes[baseAddress + 9] << NumbersThatMatter.EIGHT) +
                    bytes[baseAddress + 8],

                InputNameFullTextStart = (bytes[baseAddress + 11] << NumbersThatMatter.EIGHT) +
                    bytes[baseAddress + 10],

                InputImageIndexStart = (bytes[baseAddress + 13] << NumbersThatMatter.EIGHT) +
                    bytes[baseAddress + 12],

                LightbarIndexStart = (bytes[baseAddress + 15] << NumbersThatMatter.EIGHT) + 
                    bytes[baseAddress + 14],

                OutputNamesStart = (bytes[baseAddress + 17] << NumbersThatMatter.EIGHT) + 
                    bytes[baseAddress + 16],

                CustomerInfoStart = (bytes[baseAddress + 19] << NumbersThatMatter.EIGHT) + 
                    bytes[baseAddress + 18],

                ControlHeadStyle = bytes[baseAddress + 20],

                ArmStyle = bytes[baseAddress + 21]
            };

            if (guiHeader.Signature > 61440)
            {
                guiHeader.ActivationKeyStart = (bytes[baseAddress + 23] << NumbersThatMatter.EIGHT) +
                    bytes[baseAddress + 22];
            }

            if (guiHeader.Signature > 61441)
            {
                guiHeader.SimulatorPositionsStart = (bytes[baseAddress + 25] << NumbersThatMatter.EIGHT) +
                    bytes[baseAddress + 24];
            }

            return guiHeader;
        }

        /// <summary>
        /// Gets the input config data from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="baseAddress">Gui base offset</param>
        /// <param name="endAddress">End address of the data stored in the file open for a section of the core structure</param>
        /// <returns>List of input configurations</returns>
        private static List<InputConfig> InitializeInputConfigurations(List<byte> bytes, int baseAddress,
            int endAddress)
        {
           List<InputConfig> configs = new List<InputConfig>();
           List<byte> configBytes = bytes.GetRange(baseAddress, endAddress - baseAddress);

           InputConfig inputConfig = new InputConfig();

           for (int currentByte = 0; currentByte < configBytes.Count(); )
           {
               inputConfig = new InputConfig
               {
                   // bits 0,1,2,3 of configBytes[currentByte]
                   Operation = configBytes[currentByte] & 15, 

                   // bit 4 of configBytes[currentByte]
                   ActiveLow = (configBytes[currentByte] & 16) == 16 ? 1 : 0,

                   // bit 5 of configBytes[currentByte]
                   SaveState = (configBytes[currentByte] & 32) == 32 ? 1 : 0, 
                     
                   // bit 6 of configBytes[currentByte]
                   NoWrapping = (configBytes[currentByte] & 64) == 64 ? 1 : 0, 

                   // bit 7 of configBytes[currentByte]
                   Enabled = (configBytes[currentByte] & 128) == 128 ? 1 : 0,

                   // bit 7 of configBytes[currentByte + 1]
                   ReportHardActivation = (configBytes[currentByte + 1] & 128) == 128 ? 1 : 0,

                   // bit 0,1,2,3,4,5,6 of configBytes[currentByte + 1]
                   HardActivationTarget = configBytes[currentByte + 1] & 127, 

                   // configBytes[currentByte + 2]
                   NumberOfStates = configBytes[currentByte + 2],

                   // configBytes[currentByte + 4] bits [0:7] concatenate with configBytes[currentByte + 3] bits [0:7]
                   DoubleTime = (configBytes[currentByte + 4] << NumbersThatMatter.EIGHT) + 
                    configBytes[currentByte + 3],

                   // configBytes[currentByte + 6] bits[0:7] concatenate with configBytes[currentByte + 5] bits[0:7]
                   HoldTime = (configBytes[currentByte + 6] << NumbersThatMatter.EIGHT) + 
                    configBytes[currentByte + 5], 

                   // configBytes[currentByte + 8] bits[0:7] concatenate with configBytes[currentByte + 7] bits[0:7]
                   StateTableOffset = (configBytes[currentByte + 8] << NumbersThatMatter.EIGHT) + 
                    configBytes[currentByte + 7]
               };

               configs.Add(inputConfig.Clone() as InputConfig);

               currentByte += inputConfig.Size; 
           }
           return configs;
        }

        /// <summary>
        /// Decodes all messages by message type and the parameter lists
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="baseAddress">Gui base offset</param>
        /// <param name="endAddress">End address of the data stored in the file open for a section of the core structure</param>
        /// <param name="inputConfigs">List of input configs from the file open</param>
        /// <param name="stateOffsetsTable">2D list of state offsets from the file open</param>
        /// <returns>3D list containing List of states from inputs</returns>
        private static List<List<List<byte>>> InitializeInstructions(List<byte> bytes, int baseAddress, int endAddress,
            List<InputConfig> inputConfigs, List<List<int>> stateOffsetsTable)
        {
            List<byte> operationsArray = new List<byte>(bytes.GetRange(baseAddress, endAddress - baseAddress));
            List<int> stateOffsets = RemoveAnalogDataFromStateOffsets(inputConfigs, stateOffsetsTable);

            List<List<List<byte>>> stateInstructions = new List<List<List<byte>>>();

            for (int input = 0; input < inputConfigs.Count; input++)
            {
                List<List<byte>> instructionsInState = new List<List<byte>>();
                    
                for (int state = 0; state <= inputConfigs[input].NumberOfStates; state++)
                {
                    if (stateOffsets[0] == 0)
                    {
                        instructionsInState.Add(null);
                    }
                    else
                    {
                        List<byte> instructions = new List<byte>();

                        int startIndex = stateOffsets[0];
                        int tempOff;

                        int index2 = 1;
                        if (index2 != stateOffsets.Count)
                        {
                            tempOff = stateOffsets[index2];

                            while (tempOff == 0 && index2 < stateOffsets.Count - Constants.ONE)
                            {
                                index2++; tempOff = stateOffsets[index2];
                            }

                            if (tempOff == Constants.ZERO)
                            {
                                tempOff = operationsArray.Count;
                            }
                        }
                        else
                        {
                            tempOff = operationsArray.Count;
                        }

                        instructions.AddRange(operationsArray.GetRange(startIndex, tempOff - startIndex));
                        instructionsInState.Add(instructions);
                    }
                    stateOffsets.RemoveAt(0);
                }

                stateInstructions.Add(instructionsInState);
            }

            return stateInstructions;
        }

        /// <summary>
        /// Gets the lightbar data the from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="guiHeader">Gui Header object</param>
        /// <param name="baseAddress">Gui base offset</param>
        /// <returns>List of byte for the lightbar data</returns>
        private static List<byte> InitializeLightbarData(List<byte> bytes, GuiDataHeader guiHeader, int baseAddress)
        {
            return new List<byte>(bytes.GetRange(guiHeader.LightbarIndexStart + baseAddress,
                guiHeader.OutputNamesStart - guiHeader.LightbarIndexStart));
        }

        /// <summary>
        /// Gets the module table from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="baseAddress">GUI base offset</param>
        /// <param name="count">Number of modules in the module list</param>
        /// <returns>List of bytes for module IDs</returns>
        private static List<byte> InitializeModuleTable(List<byte> bytes, int baseAddress, int count)
        {
            return new List<byte>(bytes.GetRange(baseAddress, count));
        }

        /// <summary>
        /// Gets the output names from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="guiHeader">Gui Header object</param>
        /// <param name="baseAddress">Gui base offset</param>
        /// <returns>Oberservable list of strings for output names</returns>
        private static ObservableCollection<string> InitializeOutputNames(List<byte> bytes, GuiDataHeader guiHeader,
            int baseAddress)
        {
            ObservableCollection<string> names = new ObservableCollection<string>();
            List<byte> storage = new List<byte>(bytes.GetRange(guiHeader.OutputNamesStart + baseAddress, 
                guiHeader.CustomerInfoStart - guiHeader.OutputNamesStart));

            List<byte> bytesBuilder = new List<byte>(16);

            for (int i = 0; i < storage.Count(); i += 16)
            {
                bytesBuilder = new List<byte>(storage.GetRange(i, 16));
                names.Add(Encoding.ASCII.GetString(bytesBuilder.ToArray()).Trim());
            }
            return names;
        }

        /// <summary>
        /// Gets the priority table from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="baseAddress">Priority base offset</param>
        /// <param name="endAddress">End of the priority table</param>
        /// <returns>List of byte from priority table</returns>
        private static List<byte> InitializePrioritiesTable(List<byte> bytes, int baseAddress, int endAddress)
        {
            return new List<byte>(bytes.GetRange(baseAddress, endAddress - baseAddress));
        }

        /// <summary>
        /// Sets the simulator positions from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="guiHeader">Gui Header object</param>
        /// <param name="baseAddress">Gui base offset</param>
        /// <param name="endAddress">End of the data in the file open</param>
        private static void InitializeSimulatorPositions(List<byte> bytes, GuiDataHeader guiHeader, 
            int baseAddress, int endAddress)
        {
            if (guiHeader.Signature < 61442)
            {
                SimulatorItemsPositions.UpdateSimulatorPositionsFromFileOpen(); 
            }
            else
            {
                List<byte> simulatorPositions = new List<byte>(bytes.GetRange(guiHeader.SimulatorPositionsStart + 
                    baseAddress, endAddress - (guiHeader.SimulatorPositionsStart + baseAddress)));

                SimulatorItemsPositions.UpdateSimulatorPositionsFromFileOpen(simulatorPositions); 
            }
        }

        /// <summary>
        /// Creates a Siren header object and fills it with the information from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="baseAddress">Siren base offset</param>
        /// <returns>Siren header object</returns>
        private static SirenTonesHeader InitializeSirenHeader(List<byte> bytes, int baseAddress)
        {
            return new SirenTonesHeader
            {
                Checksum = (bytes[baseAddress + 3] << NumbersThatMatter.EIGHT) + bytes[baseAddress + 2],
                Size = (bytes[baseAddress + 5] << NumbersThatMatter.EIGHT) + bytes[baseAddress + 4],
                ConstantTonesOffset = (bytes[baseAddress + 7] << NumbersThatMatter.EIGHT) + bytes[baseAddress + 6],
                SirenTonesOffset = (bytes[baseAddress + 9] << NumbersThatMatter.EIGHT) + bytes[baseAddress + 8],
                SirenSequencesOffset = (bytes[baseAddress + 11] << NumbersThatMatter.EIGHT) + bytes[baseAddress + 10],
                ConstantToneCount = bytes[baseAddress + 12],
                SirenToneCount = bytes[baseAddress + 13],
                IndexBlockOffset = (bytes[baseAddress + 15] << NumbersThatMatter.EIGHT) + bytes[baseAddress + 14]
            };
        }

        /// <summary>
        /// Gets the siren tone data from the file open
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="baseAddress">Siren base offset</param>
        /// <param name="endAddress">End of the siren data in the file open</param>
        /// <returns>List of siren sequences</returns>
        private static List<SirenSequence> InitializeSirenTonesIndexBlockCollection(List<byte> bytes, 
            int baseAddress, int endAddress)
        {
            List<byte> indexBlock = new List<byte>(bytes.GetRange(baseAddress, endAddress - baseAddress));

            List<SirenSequence> collection = new List<SirenSequence>();
            for (int i = 0; i < indexBlock.Count(); i += 2)
            {
                List<byte> temp = new List<byte>();

                temp.Add(indexBlock[i + 1]);
                temp.Add(indexBlock[i + 0]);

                if (((temp[1] << NumbersThatMatter.EIGHT) + temp[0]) != 0)
                {
                    collection.Add(SirenToneCollection.GetSirenSequenceFromIndex(temp));
                }
            }
            return collection;
        }

        /// <summary>
        /// Gets the state offset data from the file open for every input in every state
        /// </summary>
        /// <param name="bytes">List of byte from file open</param>
        /// <param name="baseAddress">State offset base offset</param>
        /// <param name="endAddress">End of the state offset data section in the file open</param>
        /// <param name="inputConfigs">List of input configs from the file open</param>
        /// <returns>2D List of state offsets</returns>
        private static List<List<int>> InitializeStateOffsets(List<byte> bytes, 
            int baseAddress, int endAddress, List<InputConfig> inputConfigs)
        {
            List<byte> offsets = bytes.GetRange(baseAddress, endAddress - baseAddress);
            List<byte> storage = new List<byte>();
            List<List<int>> tables = new List<List<int>>();

            foreach (InputConfig config in inputConfigs)
            {
                List<int> subtable = new List<int>();

                if (config.Operation == 15)
                {
                    storage = offsets.GetRange(0, ((config.NumberOfStates + 1) * Constants.TWO) + config.NumberOfStates * Constants.TWO);
                    for (int i = 0; i < storage.Count; i += Constants.TWO)
                    {
                        subtable.Add((storage[i + 1] << NumbersThatMatter.EIGHT) + storage[i]);
                    }

                    tables.Add(subtable);
                    offsets.RemoveRange(0, ((config.NumberOfStates + 1) * Constants.TWO) + config.NumberOfStates * Constants.TWO);
                }
                else
                {
                    storage = offsets.GetRange(0, (config.NumberOfStates + Constants.ONE) * Constants.TWO);
                    for (int index = 0; index < storage.Count; index += Constants.TWO)
                    {
                        subtable.Add((storage[index + 1] << NumbersThatMatter.EIGHT) + storage[index]);
                    }

                    tables.Add(subtable);
                    offsets.RemoveRange(0, (config.NumberOfStates + Constants.ONE) * Constants.TWO);
                }

            }
            return tables;
        }
        #endregion

        #region Constraint

        /// <summary>
        /// Determines if the message type in question is a constraint type message type
        /// </summary>
        /// <param name="instruction">The instruction being looked at</param>
        /// <returns>true if the is the constraint type, false if it is not</returns>
        private static bool IsConstraintCommand(InstructionMaster instruction)
        {
            return instruction.InstructionType == InstructionTypes.ArmIf ||
                        instruction.InstructionType == InstructionTypes.ArmIfNot;
        }

        /// <summary>
        /// Initializes an object of type constraint from the parameters of the message passed in
        /// </summary>
        /// <param name="instruction">The instruction being looked at</param>
        /// <param name="controller">The core controller object</param>
        /// <returns>CoreConstraint object</returns>
        private static Constraint.CoreConstraint CreateConstraint(InstructionMaster instruction, 
            CoreController controller)
        {
            Constraint.CoreConstraint constraint = new Constraint.CoreConstraint()
            {
                EqualityOperator = instruction.InstructionType == InstructionTypes.ArmIf ? 
                Constraint.EqualityOperator.Equals : instruction.InstructionType == InstructionTypes.ArmIfNot ? 
                Constraint.EqualityOperator.NotEquals : Constraint.EqualityOperator.None
            };

            var selectedInput = from foundInput in controller.Inputs 
                                where foundInput.PhysicalId == instruction.Bytes[Constants.THREE] 
                                select foundInput;

            if (selectedInput.Count() == 1)
            {
                constraint.SelectedInput = selectedInput.ElementAt(0);

                if (instruction.Bytes[Constants.FOUR] >= 0 && 
                    instruction.Bytes[Constants.FOUR] < constraint.SelectedInput.States.Count)
                {
                    constraint.SelectedState = constraint.SelectedInput.States[instruction.Bytes[Constants.FOUR]];
                    return constraint;
                }
                return null;
            }
            return null;
        }
        #endregion

        #region Trigger

        /// <summary>
        /// Updates arm and activation status based on trigger parameters
        /// </summary>
        /// <param name="coreState">A reference to the core state</param>
        /// <param name="parameters">parameter List</param>
        /// <param name="inputAction">Activate or deactivate input action</param>
        /// <param name="constraint">Constraint Condition</param>
        private static void PerformArmActivateDeactivateUpdates(CoreState coreState, List<byte> parameters,
                         InputAction inputAction, Constraint.CoreConstraint constraint)
        {
            var thisInput = from inputInteraction in coreState.InputInteractions
                            where inputInteraction.Input.PhysicalId == parameters[Constants.ZERO]
                            select inputInteraction;

            if (thisInput.Count() == Constants.ONE)
            {
                thisInput.ElementAt(Constants.ZERO).InputAction =
                    inputAction;

                thisInput.ElementAt(Constants.ZERO).Constraint = constraint;
            }
        }

        #endregion

        #endregion        
    }
}
