/*
 * Builds the controller's default configurations and searches existing states for references to an
 * input, output, siren tone or constrained value. Each of the three static factories creates a
 * controller and fills its input hosts and output hosts from the builder methods below. The
 * output-host builders first reset the shared static OutputNames.Names table, then fill it from
 * each output's BitmapIndex and ConnectorDesignator as the outputs are created. Every
 * FindAllReferences overload walks Inputs and their States, clearing and refilling each state's
 * InputReferenceObjects. It then returns only the inputs that have at least one matching state.
 * The event handlers keep Inputs, the module list and lightbar-related state patterns in step with
 * input hosts, control heads and lightbars.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using Alrano.Utilities.ExtensionMethods;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Input;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.Lightbar;
using Alrano.CanCom.Output;
using Alrano.CanCom.Siren;
using Alrano.CanCom.State;
using Alrano.Infrastructure;

namespace Alrano.CanCom.AmplifierIOModule
{
    public partial class CoreController : IDisposable, INotifyPropertyChanged
    {
        #region Public Methods
        /// <summary>
        /// Find All References from an Input
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public ObservableCollection<CoreFindReference> FindAllReferences(CoreInput input)
        {
            // Results are gathered in a plain list and wrapped in an ObservableCollection only at
            // the end, so no change notifications fire while the search runs.
            var references = new List<CoreFindReference>();
            foreach (var inputToCheck in Inputs)
            {
                var stateReferences = new CoreFindReference();
                foreach (var state in inputToCheck.States)
                {
                    // Every state of every input is cleared here, not only the matching ones, so
                    // after the call InputReferenceObjects holds the results of this search alone
                    // and anything from an earlier search is lost.
                    state.InputReferenceObjects.Clear();
                    var objectsConstrainedByInput = new List<IConstrained>();
                    // Each finder gets the searched input's PhysicalId and looks inside the
                    // current state, or its OutputsMaster collection, for objects constrained by
                    // that id. The thirteen results are concatenated, so an object returned by two
                    // finders appears twice.
                    objectsConstrainedByInput.AddRange(FindInputActions(input.PhysicalId, state));
                    objectsConstrainedByInput.AddRange(FindInputConstraintedInputActions(input.PhysicalId, state));
                    objectsConstrainedByInput.AddRange(FindInputConstraintedPatternFromCollection(input.PhysicalId, state.OutputsMaster));
                    objectsConstrainedByInput.AddRange(FindInputConstrainedSirenTone(input.PhysicalId, state));
                    objectsConstrainedByInput.AddRange(FindInputConstraintedCruiseModeFromCollection(input.PhysicalId, state.OutputsMaster));
                    objectsConstrainedByInput.AddRange(FindInputConstraintedPowerModeFromCollection(input.PhysicalId, state.OutputsMaster));
                    objectsConstrainedByInput.AddRange(FindInputConstrainedArmTaPattern(input.PhysicalId, state));
                    objectsConstrainedByInput.AddRange(FindInputConstrainedFrontLightbarTaPattern(input.PhysicalId, state));
                    objectsConstrainedByInput.AddRange(FindInputConstrainedRearLightbarTaPattern(input.PhysicalId, state));
                    objectsConstrainedByInput.AddRange(FindInputConstrainedBacklightIntensity(input.PhysicalId, state));
                    objectsConstrainedByInput.AddRange(FindInputConstrainedIndicatorIntensity(input.PhysicalId, state));
                    objectsConstrainedByInput.AddRange(FindInputConstrainedCruiselightIntensity(input.PhysicalId, state));
                    objectsConstrainedByInput.AddRange(FindInputConstrainedActivityTone(input.PhysicalId, state));
                    // The gathered objects are stored on the state itself, which is how callers
                    // later see what matched inside each state returned in the result.
                    state.InputReferenceObjects.AddRange(objectsConstrainedByInput.ToArray());

                    // A state counts as a reference only if at least one finder returned
                    // something. With zero matches the state is left out, but its reference list
                    // stays cleared.
                    if (state.InputReferenceObjects.Count > 0)
                    {
                        stateReferences.States.Add(state);
                    }
                }

                // An input whose states all had no matches is skipped entirely, so the result
                // never holds a CoreFindReference with an empty States list.
                if (stateReferences.States.Count > 0)
                {
                    stateReferences.Input = inputToCheck;
                    references.Add(stateReferences);
                }
            }
            // An empty result means no state of any input refers to the searched input; the result
            // is never null.
            return new ObservableCollection<CoreFindReference>(references);
        }
        /// <summary>
        /// Find All References from a Constrained Object
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public ObservableCollection<CoreFindReference> FindAllReferences(IConstrained item)
        {
            // The runtime type picks the search. A SirenSequence goes to the private name-matching
            // overload, and a ConstrainedPrimitiveType<bool> is searched by its PropertyName. The
            // SirenSequence check runs first, so it wins if an object matches both.
            if (item is SirenSequence)
            {
                return FindAllReferences(item as SirenSequence);
            }
            // The cast result is used without a null check, which is sound here only because the
            // preceding is test guarantees the type.
            if (item is ConstrainedPrimitiveType<bool>)
            {
                return FindAllReferences((item as ConstrainedPrimitiveType<bool>).PropertyName);
            }
            // Any other IConstrained type returns an empty collection without touching any state's
            // InputReferenceObjects.
            return new ObservableCollection<CoreFindReference>();
        }
        /// <summary>
        /// Find All References in an List of CoreState
        /// </summary>
        /// <param name="output"></param>
        /// <returns></returns>
        public ObservableCollection<CoreFindReference> FindAllReferences(CoreOutput output)
        {
            // Works like the input search, but matches by the output's BitmapIndex.
            // AddOutputReferences fills InputReferenceObjects for states that contain that output.
            var references = new List<CoreFindReference>();
            foreach (var inputToCheck in Inputs)
            {
                var stateReferences = new CoreFindReference();
                foreach (var state in inputToCheck.States)
                {
                    // Clearing happens before the lookup, so a state without the output ends with
                    // an empty list and is excluded below.
                    state.InputReferenceObjects.Clear();
                    // The state is asked for its arm output at this bitmap index. Null means the
                    // state does not use the output, and the reference step is skipped.
                    var armOutput = state.FindArmOutput(output.BitmapIndex);
                    if (armOutput != null)
                    {
                        AddOutputReferences(state, armOutput);
                    }
                    if (state.InputReferenceObjects.Count > 0)
                    {
                        stateReferences.States.Add(state);
                    }
                }

                if (stateReferences.States.Count > 0)
                {
                    stateReferences.Input = inputToCheck;
                    references.Add(stateReferences);
                }
            }
            return new ObservableCollection<CoreFindReference>(references);
        }
        /// <summary>
        /// Find All References in an List of CoreState using ImportLightbarOutput
        /// </summary>
        /// <param name="output"></param>
        /// <returns></returns>
        public ObservableCollection<CoreFindReference> FindAllReferences(ImportLightbarOutput output)
        {
            var references = new List<CoreFindReference>();
            foreach (var inputToCheck in Inputs)
            {
                var stateReferences = new CoreFindReference();
                foreach (var state in inputToCheck.States)
                {
                    state.InputReferenceObjects.Clear();
                    // Same flow as the CoreOutput overload, except the lookup goes through the
                    // state's bar outputs, using the lightbar output's BitmapIndex.
                    var barOutput = state.FindBarOutput(output.BitmapIndex);
                    if (barOutput != null)
                    {
                        AddOutputReferences(state, barOutput);
                    }
                    if (state.InputReferenceObjects.Count > 0)
                    {
                        stateReferences.States.Add(state);
                    }
                }

                if (stateReferences.States.Count > 0)
                {
                    stateReferences.Input = inputToCheck;
                    references.Add(stateReferences);
                }
            }
            return new ObservableCollection<CoreFindReference>(references);
        }
        #endregion

        #region Private Methods
        /// <summary>
        ///     Create the Relay 2 output.
        /// </summary>
        private static CoreOutput CreateRelay2Output()
        {
            // BitmapIndex 25 is also the slot this output's connector designator takes in the
            // 56-entry OutputNames.Names table once the LED outputs are built.
            return new CoreOutput
            {
                ConnectorDesignator = "J4 #01, LC Aux 1",
                BitmapIndex = 25,
                ShowOnCruise = false,
                WireColor = Utilities.Enums.WireColors.Orange
            };
        }

        /// <summary>
        ///     Initialize a controller without a TA port.
        /// </summary>
        /// <returns> </returns>
        private static CoreController InitializeCoreCanCom()
        {
            // This variant has no TA port, and its only output host is the LED host.
            var controller = new CoreController {HasTaPort = false};

            // InputHosts must already exist on a new controller, because it is appended to here
            // rather than assigned. OutputHosts, by contrast, is replaced outright.
            controller.InputHosts.AddRange(InitializeCoreCanComInputHosts());
            // Building the output hosts also resets the static OutputNames.Names and may create
            // the simulator position list, so each controller built this way overwrites the names
            // table left by the previous one.
            controller.OutputHosts = InitializeCoreCanComOutputHosts();
            return controller;
        }

        /// <summary>
        ///  Initialize a controller with a TA port and high current outputs.
        /// </summary>
        /// <returns></returns>
        private static CoreController InitializeCanComTaWithHcOutputs()
        {
            var controller = new CoreController {HasTaPort = true};
            controller.InputHosts.AddRange(InitializeCanComTaWithHcOutputsInputHosts());
            controller.OutputHosts = InitializeCanComTaWithHcOutputsOutputHosts();
            return controller;
        }

        /// <summary>
        /// Initialize a controller with a TA port and no high current outputs.
        /// </summary>
        /// <returns></returns>
        private static CoreController InitializeCanComTa()
        {
            var controller = new CoreController { HasTaPort = true };
            // The TA variant reuses the input-host builder of the TA-with-high-current variant, so
            // both TA controllers get the same inputs and differ only in their output hosts.
            controller.InputHosts.AddRange(InitializeCanComTaWithHcOutputsInputHosts());
            controller.OutputHosts = InitializeCanComTaOutputHosts();
            return controller;
        }

        /// <summary>
        /// Initialiaze the InputHost for a Core Controller
        /// </summary>
        /// <returns></returns>
        private static ObservableCollection<InputHost> InitializeCoreCanComInputHosts()
        {
            // Host order is logic inputs, PTT, then virtual inputs.
            // CoreControlHead_NewControllerEvent relies on this, because it reaches the PTT input
            // as InputHosts[1].Inputs[0].
            var retValue = new ObservableCollection<InputHost>();
            retValue.Add(new InputHost(InitializeCanComLogicInputs()) { HostType = Input.Enums.InputHostType.LogicInputs });
            retValue.Add(new InputHost(InitializeCanComPttInput()) { HostType = Input.Enums.InputHostType.Ptt });
            retValue.Add(new InputHost(InitializeCanComVirtualInputs()) { HostType = Input.Enums.InputHostType.VirtualInputs });

            return retValue;
        }

        /// <summary>
        /// Initialize virtual inputs
        /// </summary>
        /// <returns></returns>
        static ObservableCollection<CoreInput> InitializeCanComVirtualInputs()
        {
            // The virtual inputs use PhysicalIds 23 to 31, 41 to 51 and 55. Priorities rise by one
            // per entry from 35 to 54, and the last entry takes MAX_NUMBER_OF_INPUTS instead.
            var retValue = new ObservableCollection<CoreInput>();
            // The handsfree buffer and the software inputs cannot have labels (CanHaveLabel is
            // false) but are shown in the UI.
            retValue.Add(new CoreInput
            {
                PhysicalId = 23,
                Priority = 35,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "Handsfree Buffer",
                    Abbreviation = "HBuff",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 24,
                Priority = 36,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 1",
                    Abbreviation = "SI 1",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 25,
                Priority = 37,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 2",
                    Abbreviation = "SI 2",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 26,
                Priority = 38,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 3",
                    Abbreviation = "SI 3",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 27,
                Priority = 39,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 4",
                    Abbreviation = "SI 4",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 28,
                Priority = 40,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 5",
                    Abbreviation = "SI 5",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 29,
                Priority = 41,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 6",
                    Abbreviation = "SI 6",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 30,
                Priority = 42,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 7",
                    Abbreviation = "SI 7",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 31,
                Priority = 43,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 8",
                    Abbreviation = "SI 8",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            // PhysicalIds jump from 31 to 41 here while Priority continues from 43 to 44. Id and
            // priority are independent, so neither can be derived from the other.
            retValue.Add(new CoreInput
            {
                PhysicalId = 41,
                Priority = 44,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 9",
                    Abbreviation = "SI 9",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 42,
                Priority = 45,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 10",
                    Abbreviation = "SI 10",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 43,
                Priority = 46,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 11",
                    Abbreviation = "SI 11",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 44,
                Priority = 47,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 12",
                    Abbreviation = "SI 12",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 45,
                Priority = 48,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 13",
                    Abbreviation = "SI 13",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 46,
                Priority = 49,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 14",
                    Abbreviation = "SI 14",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 47,
                Priority = 50,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 15",
                    Abbreviation = "SI 15",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 48,
                Priority = 51,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 16",
                    Abbreviation = "SI 16",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 49,
                Priority = 52,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 17",
                    Abbreviation = "SI 17",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            retValue.Add(new CoreInput
            {
                PhysicalId = 50,
                Priority = 53,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "SoftwareInput 18",
                    Abbreviation = "SI 18",
                    ShowOnUI = true,
                    CanHaveLabel = false
                }
            });
            // Battery Sense is built as an AnalogInput and enables the analog radio button, unlike
            // the plain CoreInput entries above it.
            retValue.Add(new AnalogInput
            {
                PhysicalId = 51,
                Priority = 54,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "Battery Sense",
                    Abbreviation = "Batt",
                    ShowOnUI = true,
                    EnableAnalogRadioButton = true,
                    CanHaveLabel = false
                }
            });
            // This input is hidden from the UI (ShowOnUI is false), and its priority is
            // MAX_NUMBER_OF_INPUTS rather than the next value in the sequence.
            retValue.Add(new AnalogInput
            {
                PhysicalId = 55,
                Priority = MAX_NUMBER_OF_INPUTS,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "LB light sensor",
                    Abbreviation = "Lb Ls",
                    ShowOnUI = false,
                    EnableAnalogRadioButton = true,
                    CanHaveLabel = false
                }
            });

            return retValue;
        }

        /// <summary>
        /// Initialialize output hosts for core canCom
        /// </summary>
        /// <returns></returns>
        static ObservableCollection<OutputHost> InitializeCoreCanComOutputHosts()
        {
            // The names table is replaced with 56 null entries before any output builder runs,
            // because those builders write OutputNames.Names[BitmapIndex]. Any BitmapIndex outside
            // 0 to 55 would throw here.
            OutputNames.Names = new ObservableCollection<string>(new string[56]);
            // The simulator positions list is created only if it is still null, so positions set
            // up by an earlier initialization survive a rebuild.
            InitializeSimulatorObjects();
            var outputHosts = new ObservableCollection<OutputHost>();
            //LED outputs
            outputHosts.Add(new OutputHost(InitializeCanComLedOutputs()) { HostType = Output.Enums.OutputHostType.LedOutputHost });
            return outputHosts;
        }

        /// <summary>
        /// Initialiaze the InputHost for a Ta with HC Controller
        /// </summary>
        /// <returns></returns>
        private static ObservableCollection<InputHost> InitializeCanComTaWithHcOutputsInputHosts()
        {
            var retValue = new ObservableCollection<InputHost>();
            retValue.Add(new InputHost(InitializeCanComLogicInputs()) { HostType = Input.Enums.InputHostType.LogicInputs });
            retValue.Add(new InputHost(InitializeCanComPttInput()) { HostType = Input.Enums.InputHostType.Ptt });
            retValue.Add(new InputHost(InitializeCanComVirtualInputs()) { HostType = Input.Enums.InputHostType.VirtualInputs });
            return retValue;
        }

        /// <summary>
        /// Initialialize output hosts for Ta With HC controller
        /// </summary>
        /// <returns></returns>
        static ObservableCollection<OutputHost> InitializeCanComTaWithHcOutputsOutputHosts()
        {
            OutputNames.Names = new ObservableCollection<string>(new string[56]);
            InitializeSimulatorObjects();
            var outputHosts = new ObservableCollection<OutputHost>();
            //LED outputs
            outputHosts.Add(new OutputHost(InitializeCanComLedOutputs()) { HostType = Output.Enums.OutputHostType.LedOutputHost });
            //TA Port outputs
            outputHosts.Add(new OutputHost(InitializeCanComTaOutputs()) { HostType = Output.Enums.OutputHostType.TaPortOutputHost });
            //LED 2 outputs
            outputHosts.Add(new OutputHost(InitializeCanComLedOutputs17To32()) { HostType = Output.Enums.OutputHostType.Led2OutputHost });
            //High Current outputs
            outputHosts.Add(new OutputHost(InitializeCanComHighCurrentOutputs()) { HostType = Output.Enums.OutputHostType.HighCurrentOutputHost });
            return outputHosts;
        }

        /// <summary>
        /// Initialialize output hosts for Ta controller without HC outputs
        /// </summary>
        /// <returns></returns>
        static ObservableCollection<OutputHost> InitializeCanComTaOutputHosts()
        {
            OutputNames.Names = new ObservableCollection<string>(new string[56]);
            InitializeSimulatorObjects();
            var outputHosts = new ObservableCollection<OutputHost>();
            //LED outputs
            outputHosts.Add(new OutputHost(InitializeCanComLedOutputs()) { HostType = Output.Enums.OutputHostType.LedOutputHost });
            //TA Port outputs
            outputHosts.Add(new OutputHost(InitializeCanComTaOutputs()) { HostType = Output.Enums.OutputHostType.TaPortOutputHost });
            return outputHosts;
        }
        /// <summary>
        ///     Initialize the logic inputs
        /// </summary>
        /// <returns> </returns>
        private static ObservableCollection<CoreInput> InitializeCanComLogicInputs()
        {
            return new ObservableCollection<CoreInput>
            {
                CreateGeneralInput0(),
                CreateGeneralInput1(),
                CreateGeneralInput2(),
                CreateGeneralInput3(),
                CreateGeneralInput4(),
                CreateGeneralInput5(),
                CreateHornRingInput(),
                CreateBacklightInput(),
                CreateAnalogInput1(),
                CreateAnalogInput2(),
                CreateAnalogInput3()
            };
        }

        /// <summary>
        /// Initialize Ptt Input for CoreCanCom controller
        /// </summary>
        /// <returns></returns>
        private static ObservableCollection<CoreInput> InitializeCanComPttInput()
        {
            return new ObservableCollection<CoreInput>
            {
                CreatePushToTalkInput()
            };
        }

        /// <summary>
        /// Initialize the LED outputs
        /// </summary>
        /// <returns></returns>
        static ObservableCollection<CoreOutput> InitializeCanComLedOutputs()
        {
            var outputs = new ObservableCollection<CoreOutput>();
            outputs.Add(CreateLedOutput1());
            outputs.Add(CreateLedOutput2());
            outputs.Add(CreateLedOutput3());
            outputs.Add(CreateLedOutput4());
            outputs.Add(CreateLedOutput5());
            outputs.Add(CreateLedOutput6());
            outputs.Add(CreateLedOutput7());
            outputs.Add(CreateLedOutput8());
            outputs.Add(CreateLedOutput9());
            outputs.Add(CreateLedOutput10());
            outputs.Add(CreateLedOutput11());
            outputs.Add(CreateLedOutput12());
            outputs.Add(CreateLedOutput13());
            outputs.Add(CreateLedOutput14());
            outputs.Add(CreateLedOutput15());
            outputs.Add(CreateLedOutput16());
            outputs.Add(CreateHornSirenOutput());
            outputs.Add(CreateRelay1Output());
            outputs.Add(CreateRelay2Output());
            // After sorting, the list order follows the connector designator text, not the order
            // of the Create calls above.
            outputs = SortOutputListByConnectorDesignator(outputs);
            foreach (var output in outputs)
            {
                // The table is keyed by BitmapIndex, not by position in the list. For example, the
                // relay 2 output writes its designator into slot 25. Two outputs with the same
                // index would leave the later one's name in place.
                OutputNames.Names[output.BitmapIndex] = output.ConnectorDesignator;
            }
            return outputs;
        }

        /// <summary>
        /// Builds the second group of sixteen LED outputs, sorted and registered in
        /// OutputNames.Names the same way as the first group. Callers must have reset the names
        /// table first.
        /// </summary>
        static ObservableCollection<CoreOutput> InitializeCanComLedOutputs17To32()
        {
            var outputs = new ObservableCollection<CoreOutput>();
            outputs.Add(CreateLedOutput17());
            outputs.Add(CreateLedOutput18());
            outputs.Add(CreateLedOutput19());
            outputs.Add(CreateLedOutput20());
            outputs.Add(CreateLedOutput21());
            outputs.Add(CreateLedOutput22());
            outputs.Add(CreateLedOutput23());
            outputs.Add(CreateLedOutput24());
            outputs.Add(CreateLedOutput25());
            outputs.Add(CreateLedOutput26());
            outputs.Add(CreateLedOutput27());
            outputs.Add(CreateLedOutput28());
            outputs.Add(CreateLedOutput29());
            outputs.Add(CreateLedOutput30());
            outputs.Add(CreateLedOutput31());
            outputs.Add(CreateLedOutput32());
            outputs = SortOutputListByConnectorDesignator(outputs);
            foreach (var output in outputs)
            {
                OutputNames.Names[output.BitmapIndex] = output.ConnectorDesignator;
            }
            return outputs;
        }

        /// <summary>
        /// Builds the eight TA port outputs, sorts them by designator and records each designator
        /// at its bitmap index in the shared names table.
        /// </summary>
        static ObservableCollection<CoreOutput> InitializeCanComTaOutputs()
        {
            var outputs = new ObservableCollection<CoreOutput>();
            outputs.Add(CreateTaOutput1());
            outputs.Add(CreateTaOutput2());
            outputs.Add(CreateTaOutput3());
            outputs.Add(CreateTaOutput4());
            outputs.Add(CreateTaOutput5());
            outputs.Add(CreateTaOutput6());
            outputs.Add(CreateTaOutput7());
            outputs.Add(CreateTaOutput8());
            outputs = SortOutputListByConnectorDesignator(outputs);
            foreach (var output in outputs)
            {
                OutputNames.Names[output.BitmapIndex] = output.ConnectorDesignator;
            }
            return outputs;
        }

        /// <summary>
        /// Builds the eight high-current outputs the same way. Only the TA-with-high-current host
        /// builder uses it.
        /// </summary>
        static ObservableCollection<CoreOutput> InitializeCanComHighCurrentOutputs()
        {
            var outputs = new ObservableCollection<CoreOutput>();
            outputs.Add(CreateHighCurrentOutput1());
            outputs.Add(CreateHighCurrentOutput2());
            outputs.Add(CreateHighCurrentOutput3());
            outputs.Add(CreateHighCurrentOutput4());
            outputs.Add(CreateHighCurrentOutput5());
            outputs.Add(CreateHighCurrentOutput6());
            outputs.Add(CreateHighCurrentOutput7());
            outputs.Add(CreateHighCurrentOutput8());
            outputs = SortOutputListByConnectorDesignator(outputs);
            foreach (var output in outputs)
            {
                OutputNames.Names[output.BitmapIndex] = output.ConnectorDesignator;
            }
            return outputs;
        }
        /// <summary>
        /// Add default output simulator positions and read the Lightbar and Traffic Advisor positions
        /// </summary>
        static void InitializeSimulatorObjects()
        {
            // Each new list starts as 56 default points (0,0), one per possible bitmap index,
            // matching the size of OutputNames.Names.
            if (SimulatorItemsPositions.OutputPositions == null)
            {
                SimulatorItemsPositions.OutputPositions = new ObservableCollection<Point>(new Point[56]);
            }
            var taPort = SimulatorItemsPositions.TrafficAdvisorPosition;
            var lightbar = SimulatorItemsPositions.LightbarPosition;
        }
        /// <summary>
        ///     Sort the output list by the Connector Designator
        /// </summary>
        /// <param name="outputs"> </param>
        /// <returns> </returns>
        private static ObservableCollection<CoreOutput> SortOutputListByConnectorDesignator(ObservableCollection<CoreOutput> outputs)
        {
            // The sort works on a copy, so the collection passed in keeps its original order, and
            // a new ObservableCollection is returned.
            var listOutputs = new List<CoreOutput>(outputs);
            // A culture-aware string comparison sorts digits as text, so a designator containing
            // "10" sorts before one containing "2" at the same position. List.Sort is not stable,
            // so equal designators may come out in either order.
            listOutputs.Sort(
                (output1, output2) => String.Compare(output1.ConnectorDesignator,
                                                     output2.ConnectorDesignator,
                                                     StringComparison.CurrentCulture));
            return new ObservableCollection<CoreOutput>(listOutputs);
        }

        private void CoreControlHead_NewControllerEvent(object sender, EventArgs e)
        {
            // Events from any other sender skip the module-list and PTT updates, but the state
            // references are still refreshed below.
            var controlHead = sender as ControlHead.CoreControlHead;
            if (controlHead != null)
            {
                UpdateModuleList(controlHead.DeviceId, Utilities.Enums.AddOrRemove.Add);
                // The count check guards the fixed index below against a controller with fewer
                // than two input hosts. With the builders above, host 1 is the PTT host, and its
                // first input is the push-to-talk input.
                if (InputHosts.Count > 1)
                {
                    // The PTT input is shown for any control head except one identified as a
                    // traffic advisor, and hidden for that one.
                    InputHosts[1].Inputs[0].DisplayProperty.ShowOnUI = controlHead.ControlHeadIdentifier != Utilities.Enums.ControlHeadIdentifier.TrafficAdvisor;
                }
            }
            // This runs for every event, whatever the sender, so the state input references always
            // match the current InputHosts.
            UpdateCoreStateInputsReference(InputHosts);
        }
        private void InputHosts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The flat Inputs list is rebuilt from every host whenever the host collection
            // changes. All FindAllReferences overloads iterate that list, so they see only what
            // this rebuild produced.
            Inputs = InputHostsToCoreInputIList(InputHosts);
        }
        private void LightbarPage_LightbarAddedEvent(object sender, LightbarEventArgs e)
        {
            // Only a LightbarControl sender updates the stored length and auto high/low setting
            // and adds the bar's device id to the module list; any other sender is ignored.
            if (sender is LightbarControl)
            {
                _lightbarLength = e.LightbarLength;
                _autoHighLow = e.AutoHighLow;
                UpdateModuleList(TellarelInstruction.DeviceId(DeviceNames.TellarelBar), Utilities.Enums.AddOrRemove.Add);
            }
        }
        private void LightbarPage_LightbarRemovedEvent(object sender, EventArgs e)
        {
            var barControl = sender as LightbarControl;
            if (barControl != null)
            {
                // A length of zero is stored on removal, unlike the added handler, which stores
                // e.LightbarLength. The _autoHighLow value set when the lightbar was added is not
                // reset here.
                _lightbarLength = 0;
                foreach (var input in Inputs)
                {
                    foreach (var state in input.States)
                    {
                        // Every state of every input loses its front lightbar pattern. It is
                        // replaced with a new NoFlash pattern that has InvertTAPattern set and
                        // Location None, so no state keeps a reference to the removed bar's
                        // patterns.
                        state.FrontLightbarTAFlashPattern = new TAFlashPattern
                        {
                            PatternType = FlashPattern.PatternType.NoFlash,
                            InvertTAPattern = true,
                            Location = Utilities.Enums.TALocation.None
                        };
                        // The rear pattern is reset to a pattern type of Off, leaving its other
                        // settings at whatever a new TAFlashPattern starts with.
                        state.RearLightbarTAFlashPattern = new TAFlashPattern
                        {
                            PatternType = FlashPattern.PatternType.Off
                        };
                    }
                }
                // The module is removed only after the states are reset. The device id comes from
                // the same DeviceId call used when the bar was added, so add and remove refer to
                // the same module.
                UpdateModuleList(TellarelInstruction.DeviceId(DeviceNames.TellarelBar), Utilities.Enums.AddOrRemove.Remove);
            }
        }
        private ObservableCollection<CoreFindReference> FindAllReferences(SirenSequence tone)
        {
            // Matches siren tones by Name rather than by object identity. Any state whose selected
            // tone has the same name as the given tone counts as a reference, even if it is a
            // different SirenSequence instance.
            var references = new List<CoreFindReference>();
            foreach (var inputToCheck in Inputs)
            {
                var stateReferences = new CoreFindReference();
                foreach (var state in inputToCheck.States)
                {
                    state.InputReferenceObjects.Clear();
                    // States with no tone selected are skipped by the null check before the name
                    // is read. The matching state gets its own tone object added as its single
                    // reference.
                    if (state.SirenToneToActivate != null && state.SirenToneToActivate.Name == tone.Name)
                    {
                        state.InputReferenceObjects.Add(state.SirenToneToActivate);
                    }

                    // Because the list was just cleared and at most one tone was added, a state
                    // here has either zero references or exactly one.
                    if (state.InputReferenceObjects.Count > 0)
                    {
                        stateReferences.States.Add(state);
                    }
                }

                if (stateReferences.States.Count > 0)
                {
                    stateReferences.Input = inputToCheck;
                    references.Add(stateReferences);
                }
            }
            return new ObservableCollection<CoreFindReference>(references);
        }
        #endregion
    }
}
