/*
 * Rebuilds a controller's inputs and their per-state output settings from the data carried by a
 * file-open event. UpdateInputsCollectionFromFileOpen makes two passes over the inputs. The first
 * pass copies each input's switch, timing, label and priority settings and appends empty states.
 * The second pass decodes each state's byte instructions through
 * UpdateCurrentInputsStatesCollection. That method turns a state's bytes into a stack of
 * instructions and folds constraint instructions, and the gotos after them, into a CoreConstraint.
 * It hands every other instruction, with a clone of that constraint, to
 * ProcessCurrentStatesInstructionSet, which looks up its header in
 * CoreInstruction.instructionDictionary and dispatches it. Lightbar geometry is decoded into the
 * static CoreState.LightbarOutputs and the static _lightbarLength and _autoHighLow fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Schema;
using Alrano.CanCom.ControlHead;
using Alrano.CanCom.Input;
using Alrano.CanCom.Input.Enums;
using Alrano.CanCom.Output;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.FlashPattern.Enums;
using Alrano.CanCom.State;
using Alrano.CanCom.Siren;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.Constraint;
using Alrano.Utilities;
using Alrano.Utilities.Converters.Binding;
using Alrano.Utilities.ExtensionMethods;
using Alrano.Utilities.Enums;
using Alrano.Infrastructure;
using System.Windows;

namespace Alrano.CanCom.AmplifierIOModule
{
    public partial class CoreController : IDisposable, INotifyPropertyChanged
    {
        #region Private Methods

        #region Instruction Handlers

        /// <summary>
        /// Applies one single-byte pattern command to the outputs whose BitmapIndex equals
        /// parameters[4]. The parameters list must hold at least five bytes: pattern id, delay,
        /// phase, a duty/target byte and the bitmap index. For ArmSingleBytePattern the four output
        /// groups are searched independently, so one index can update an output in each group. A
        /// group is changed only when exactly one of its outputs matches.
        /// </summary>
        private static void PerformSingleBytePatternUpdates(CoreState coreState, List<byte> parameters, InstructionTypes cmdType, CoreConstraint constraint)
        {
            var outputs = new List<CoreOutput>();

            if (cmdType == InstructionTypes.ArmSingleBytePattern)
            {
                // Only LED outputs 1-16 are searched here; zero or several matches leave this
                // group unchanged.
                outputs = coreState.LedOutput1To16Patterns.Where(output => output.BitmapIndex == parameters[4]).ToList();
                if (outputs.Count() == 1)
                {
                    // A lookup that returns an id of None is treated as no regular pattern, and
                    // this group is left alone.
                    var flashReference = PatternReader.GetFlashPatternCloneById((FlashPatternTellarelId)parameters[0]);
                    if (flashReference.FlashPatternId != FlashPatternTellarelId.None) //not canceled
                    {
                        outputs.ElementAt(0).OutputPattern = flashReference;
                        outputs.ElementAt(0).OutputPattern.Delay = parameters[1];
                        outputs.ElementAt(0).OutputPattern.Phase = (PatternPhase)parameters[2];
                        // The duty byte is split by nibble without shifting. For 0xA5, the
                        // flashing and steady maximums both get 0xA0 (160) and low power gets
                        // 0x05. The same byte also yields the target output type below.
                        outputs.ElementAt(0).FlashingMaximumDutyCycle = (byte)(parameters[3] & 0xF0); 
                        outputs.ElementAt(0).SteadyMaximumDutyCycle = (byte)(parameters[3] & 0xF0);
                        outputs.ElementAt(0).LowPowerDutyCycle = (byte)(parameters[3] & 0x0F);
                        outputs.ElementAt(0).OutputPattern.TargetOutputType = UpdateTargetOutputType(parameters[3]);
                        // The same constraint object is assigned in every group this command
                        // updates, so a later change to it is seen by all of them.
                        outputs.ElementAt(0).OutputPattern.Constraint = constraint;
                    }
                }
                // Same update for LED outputs 17-32, from the same parameters.
                outputs = coreState.LedOutput17To32Patterns.Where(output => output.BitmapIndex == parameters[4]).ToList();
                if (outputs.Count() == 1)
                {
                    var flashReference = PatternReader.GetFlashPatternCloneById((FlashPatternTellarelId)parameters[0]);
                    if (flashReference.FlashPatternId != FlashPatternTellarelId.None) //not canceled
                    {
                        outputs.ElementAt(0).OutputPattern = flashReference;
                        outputs.ElementAt(0).OutputPattern.Delay = parameters[1];
                        outputs.ElementAt(0).OutputPattern.Phase = (PatternPhase)parameters[2];
                        outputs.ElementAt(0).FlashingMaximumDutyCycle = (byte)(parameters[3] & 0xF0); 
                        outputs.ElementAt(0).SteadyMaximumDutyCycle = (byte)(parameters[3] & 0xF0);
                        outputs.ElementAt(0).LowPowerDutyCycle = (byte)(parameters[3] & 0x0F);
                        outputs.ElementAt(0).OutputPattern.TargetOutputType = UpdateTargetOutputType(parameters[3]);
                        outputs.ElementAt(0).OutputPattern.Constraint = constraint;
                    }
                }
                // Same update for the high-current outputs.
                outputs = coreState.HighCurrentOutputsPatterns.Where(output => output.BitmapIndex == parameters[4]).ToList();
                if (outputs.Count() == 1)
                {
                    var flashReference = PatternReader.GetFlashPatternCloneById((FlashPatternTellarelId)parameters[0]);
                    if (flashReference.FlashPatternId != FlashPatternTellarelId.None) //not canceled
                    {
                        outputs.ElementAt(0).OutputPattern = flashReference;
                        outputs.ElementAt(0).OutputPattern.Delay = parameters[1];
                        outputs.ElementAt(0).OutputPattern.Phase = (PatternPhase)parameters[2];
                        outputs.ElementAt(0).FlashingMaximumDutyCycle = (byte)(parameters[3] & 0xF0); 
                        outputs.ElementAt(0).SteadyMaximumDutyCycle = (byte)(parameters[3] & 0xF0);
                        outputs.ElementAt(0).LowPowerDutyCycle = (byte)(parameters[3] & 0x0F);
                        outputs.ElementAt(0).OutputPattern.TargetOutputType = UpdateTargetOutputType(parameters[3]);
                        outputs.ElementAt(0).OutputPattern.Constraint = constraint;
                    }
                }
                // The TA group differs when exactly one TA output matches. A regular pattern also
                // changes the shared TA arm pattern settings. An id that resolves only as a TA
                // pattern replaces the whole ArmTAFlashPattern instead of one output's pattern.
                outputs = coreState.TAOutputsPatterns.Where(output => output.BitmapIndex == parameters[4]).ToList();
                if (outputs.Count() == 1)
                {
                    var flashReference = PatternReader.GetFlashPatternCloneById((FlashPatternTellarelId)parameters[0]);
                    if (flashReference.FlashPatternId != FlashPatternTellarelId.None) //not canceled
                    {
                        outputs.ElementAt(0).OutputPattern = flashReference;
                        outputs.ElementAt(0).OutputPattern.Delay = parameters[1];
                        outputs.ElementAt(0).OutputPattern.Phase = (PatternPhase)parameters[2];
                        outputs.ElementAt(0).FlashingMaximumDutyCycle = (byte)(parameters[3] & 0xF0); 
                        outputs.ElementAt(0).SteadyMaximumDutyCycle = (byte)(parameters[3] & 0xF0);
                        outputs.ElementAt(0).LowPowerDutyCycle = (byte)(parameters[3] & 0x0F);
                        outputs.ElementAt(0).OutputPattern.TargetOutputType = UpdateTargetOutputType(parameters[3]);
                        outputs.ElementAt(0).OutputPattern.Constraint = constraint;
                        // Sets UseOutputPagePatterns and enables every TA output, not just the one
                        // matched by bitmap index.
                        coreState.ArmTAFlashPattern.UseOutputPagePatterns = true;
                        foreach (var ta in coreState.TAOutputsPatterns)
                        {
                            ta.TaOutputEnabled = true;
                        }
                    }
                    else
                    {
                        var taFlashReference = PatternReader.GetTaFlashPatternCloneById((FlashPatternTellarelId)parameters[0]);
                        if (taFlashReference != null)
                        {
                            // The current constraint is cloned before ArmTAFlashPattern is
                            // replaced, so a non-empty existing constraint survives the
                            // replacement. It then takes precedence over the one passed in.
                            var PreserveConstraint = coreState.ArmTAFlashPattern.Constraint.Clone() as CoreConstraint;
                            coreState.ArmTAFlashPattern = taFlashReference;
                            coreState.ArmTAFlashPattern.Constraint = PreserveConstraint;
                            // Only a duty/target byte of exactly 164 gives AmberOnly; any other
                            // value gives WhiteOnly, unlike the nibble split used for regular
                            // patterns.
                            coreState.ArmTAFlashPattern.TargetOutputType = parameters[3] == 164? TargetOutputType.AmberOnly : TargetOutputType.WhiteOnly;
                            // The command's constraint is used only when the preserved one has no
                            // children.
                            if (coreState.ArmTAFlashPattern.Constraint.Children.Count == 0)
                            {
                                coreState.ArmTAFlashPattern.Constraint = constraint;
                            }
                        }
                    }
                }
            }
            else if (cmdType == InstructionTypes.LbSingleBytePattern)
            {
                // Lightbar outputs come from coreState.LightbarPatterns. Unlike the arm branch,
                // duty cycles are left unchanged and only the pattern, delay, phase, target type
                // and constraint are set.
                var outputsE = coreState.LightbarPatterns.Where(output => output.BitmapIndex == parameters[4]).ToList();
                if (outputsE.Count() == 1)
                {
                    var flashReference = PatternReader.GetFlashPatternCloneById((FlashPatternTellarelId)parameters[0]);
                    if (flashReference.FlashPatternId != FlashPatternTellarelId.None) //not canceled
                    {
                        outputsE.ElementAt(0).OutputPattern = flashReference;
                        outputsE.ElementAt(0).OutputPattern.Delay = parameters[1];
                        outputsE.ElementAt(0).OutputPattern.Phase = (PatternPhase)parameters[2];
                        outputsE.ElementAt(0).OutputPattern.TargetOutputType = UpdateTargetOutputType(parameters[3]);
                        outputsE.ElementAt(0).OutputPattern.Constraint = constraint;
                    }
                    else
                    {
                        // When the id resolves only as a TA pattern, the matched output must be a
                        // front or rear TA lamp; otherwise nothing changes.
                        var taFlashReference = PatternReader.GetTaFlashPatternCloneById((FlashPatternTellarelId)parameters[0]);
                        if (taFlashReference != null)
                        {
                            if (outputsE.ElementAt(0).IsFrontTA)
                            {
                                // Only the display name is copied into the shared front TA
                                // pattern, whose object is kept. Its constraint is replaced only
                                // if it has no children.
                                coreState.FrontLightbarTAFlashPattern.DisplayName = taFlashReference.DisplayName;
                                if (coreState.FrontLightbarTAFlashPattern.Constraint.Children.Count == 0)
                                {
                                    coreState.FrontLightbarTAFlashPattern.Constraint = constraint;
                                }
                                // Marks the matched output as the selected front lamp; the rear
                                // branch below does the same with RearLightbarTAFlashPattern and
                                // RearLampSelected.
                                outputsE.ElementAt(0).FrontLampSelected = true;
                            }
                            else if (outputsE.ElementAt(0).IsRearTA)
                            {
                                coreState.RearLightbarTAFlashPattern.DisplayName = taFlashReference.DisplayName;
                                if (coreState.RearLightbarTAFlashPattern.Constraint.Children.Count == 0)
                                {
                                    coreState.RearLightbarTAFlashPattern.Constraint = constraint;
                                }
                                outputsE.ElementAt(0).RearLampSelected = true;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Decodes one instruction. Bytes[0] is its total length, including a three-byte header,
        /// and the bytes after the header become the parameters.
        /// </summary>
        private static void ProcessCurrentStatesInstructionSet(CoreController controller, CoreInput coreInput, CoreState coreState,
                                                       InstructionMaster instruction, List<SirenSequence> sirenSequences,
                                                       CoreConstraint constraint)
        {
            var parameters = new List<byte>();
            var byteSize = instruction.Bytes[0];
            // A length of 0 means a bare header with no parameters. A length of 1 or 2 gives
            // GetRange a negative count, which throws.
            if (byteSize == 0)
            {
                byteSize = 3;
            }
            else
            {
                // For example, Bytes[0] = 8 gives GetRange(3, 5), which is five parameter bytes.
                parameters = instruction.Bytes.GetRange(3, byteSize - 3);
            }
            // The whole three-byte header, length byte included, is the lookup key, so headers
            // differing only in length are separate entries. Headers missing from
            // instructionDictionary are skipped without error.
            var key = new CoreInstruction(instruction.Bytes[0], instruction.Bytes[1], instruction.Bytes[2]);
            if (CoreInstruction.instructionDictionary.ContainsKey(key))
            {
                var cmdType = CoreInstruction.instructionDictionary[key];
                UpdatePropertiesAndGuiBasedOnInstructionType(controller, coreInput, coreState, cmdType, parameters, sirenSequences, constraint);
            }
        }

        /// <summary>
        /// Decodes lightbar geometry. A four-byte header (length in bytes 0-1, auto high/low flag
        /// in byte 2, group length in byte 3) is followed by one fixed-length group per output. The
        /// list passed in is consumed: the header and each group are removed as they are read, so
        /// the caller's list is shortened.
        /// </summary>
        private static void ProcessLightbarData(CoreState coreState, List<byte> lightbarData)
        {
            var lightbarOutputs = new ObservableCollection<ImportLightbarOutput>();
            // Little-endian: header bytes 0x2C, 0x01 give (1 << 8) + 0x2C = 300.
            _lightbarLength = (lightbarData[1] << 8) + lightbarData[0];
            _autoHighLow = lightbarData[2] != 0;
            var groupLength = (byte)lightbarData[3];
            lightbarData.RemoveRange(0, 4);
            var lightbarByteSize = lightbarData.Count();
            // Integer division leaves trailing bytes that do not fill a whole group in the list; a
            // group length of 0 throws DivideByZeroException.
            var numberOfInputs = lightbarByteSize/groupLength;
            for (var i = 0; i < numberOfInputs; i++)
            {
                // Each group holds X and Y as little-endian 16-bit values, one-byte width and
                // height, a pixel count in bytes 6-7, then colour, bitmap index and four duty
                // cycles in bytes 8-13. Reads always start at index 0 because each group is
                // removed after use, so groupLength must be at least 14.
                var rectangle = new System.Drawing.Rectangle((lightbarData[1] << 8) + lightbarData[0], (lightbarData[3] << 8) + lightbarData[2],
                                                             lightbarData[4], lightbarData[5]);
                var numberOfPixels = (lightbarData[7] << 8) + lightbarData[6];
                var importLightbarOutput = new ImportLightbarOutput
                {
                    Color = new AlranoColor((AlranoColor.Colors)lightbarData[8]),
                    BitmapIndex = lightbarData[9],
                    FlashingMaximumDutyCycle = lightbarData[10],
                    SteadyMaximumDutyCycle = lightbarData[11],
                    LowPowerDutyCycle = lightbarData[12],
                    EceLowPowerDutyCycle = lightbarData[13]
                };
                // The previously built output is passed as the reference; the first output is
                // passed itself because none precedes it.
                importLightbarOutput.RefactorOutputForFileOpen(numberOfPixels, rectangle,
                                                               (lightbarOutputs.Count > 0)
                                                                   ? lightbarOutputs[lightbarOutputs.Count - 1]
                                                                   : importLightbarOutput);
                lightbarOutputs.Add(importLightbarOutput);
                lightbarData.RemoveRange(0, groupLength);
            }
            // The static CoreState.LightbarOutputs is replaced as a whole, so each call discards
            // the previous set.
            CoreState.LightbarOutputs.Clear();
            CoreState.LightbarOutputs.AddRange(lightbarOutputs);
            // Subscribers receive a null sender and the length and auto high/low flag held in the
            // static fields.
            if (LightbarAddedFromFileOpenEvent != null)
            {
                LightbarAddedFromFileOpenEvent(null, new LightbarEventArgs { AutoHighLow = _autoHighLow,  LightbarLength = _lightbarLength });
            }
        }

        /// <summary>
        /// Flattens the offset table into one list, keeping the first NumberOfStates + 1 entries of
        /// each input's row and dropping the rest. For example, a row [10, 20, 30, 0x0305] with
        /// NumberOfStates = 2 contributes 10, 20 and 30. Each row needs at least NumberOfStates + 1
        /// entries.
        /// </summary>
        private static List<int> RemoveAnalogDataFromStateOffsets(List<InputConfig> inputConfigs,
                                                                  List<List<int>> stateOffsetsTable)
        {
            var customCommandStateOffsetsTable = new List<int>();
            for (var y = 0; y < inputConfigs.Count; y++)
            {
                for (var x = 0; x <= inputConfigs[y].NumberOfStates; x++)
                {
                    customCommandStateOffsetsTable.Add(stateOffsetsTable[y][x]);
                }
            }
            return customCommandStateOffsetsTable;
        }

        /// <summary>
        /// Configures an analog input: DoubleTime and HoldTime are reused as the update and
        /// averaging values. Trip points come from the state-offset row after its first
        /// NumberOfStates + 1 entries. coreInput must be an AnalogInput, since each as-cast gives
        /// null otherwise.
        /// </summary>
        private static void UpdateAnalogInput(CoreInput coreInput, InputConfig inputConfig, List<int> tripObjects)
        {
            (coreInput as AnalogInput).Update = inputConfig.DoubleTime;
            (coreInput as AnalogInput).Average = inputConfig.HoldTime;
            (coreInput as AnalogInput).TripObjects.Clear();
            // Removes entries from the caller's list itself, so the row in the event args is left
            // holding only trip data.
            tripObjects.RemoveRange(0, inputConfig.NumberOfStates + 1);
            // Each remaining value packs the trip point in its low byte and the range in its high
            // byte: 0x0305 gives TripPoint 5 and Range 3. Names come from IndexOf, which finds the
            // first equal value, so duplicate entries share one "Press n" name.
            foreach (var tripObject in tripObjects)
            {
                (coreInput as AnalogInput).TripObjects.Add(new TripObject { TripPoint = (byte)(tripObject & 0x00FF), Range = (byte)(tripObject >> 8), Name = String.Format("Press {0}", tripObjects.IndexOf(tripObject) + 1) });
            }
        }

        /// <summary>
        /// Decodes every state of one input, from 0 through NumberOfStates, using
        /// allInstructions[PhysicalId]. That holds one byte-instruction list per state, or null for
        /// a state without instructions. coreInput.States must already hold NumberOfStates + 1
        /// entries.
        /// </summary>
        public static ObservableCollection<CoreState> UpdateCurrentInputsStatesCollection(CoreInput coreInput,
                                                                                           InputConfig inputConfig,
                                                                                           List<List<List<byte>>>
                                                                                               allInstructions,
                                                                                           List<byte> lightbarData,
                                                                                           List<SirenSequence> sirenSequences,
                                                                                           CoreController controller)
        {
            var instructionsForInput = allInstructions[(int)coreInput.PhysicalId];
            // Lightbar data is decoded for each state while any remains. Because
            // ProcessLightbarData removes what it reads, a later state sees only bytes left over
            // from earlier calls.
            for (var x = 0; x <= inputConfig.NumberOfStates; x++)
            {
                if (lightbarData.Count() > 0)
                {
                    ProcessLightbarData(coreInput.States[x], lightbarData);
                }
                if (instructionsForInput[x] != null)
                {
                    // Collects the constraints that precede the next ordinary instruction; it
                    // starts empty for each state.
                    var preserveConstraint = new CoreConstraint();
                    var stackOfInstructions = UpdateInstructionsToMasterInstructions(instructionsForInput[x]);
                    // The loop pops before checking Count, so the stack built from a non-null list
                    // must hold at least one instruction.
                    do
                    {
                        var instruction = stackOfInstructions.Pop();
                        if (!IsConstraintCommand(instruction))
                        {
                            // The last collected constraint ends the chain, so its operator is
                            // cleared to None before use.
                            if (preserveConstraint.Children.Count > 0)
                            {
                                (preserveConstraint.Children[preserveConstraint.Children.Count - 1] as CoreConstraint).LogicalOperator = LogicalOperator.None;
                            }
                            // A clone is passed so that resetting or extending preserveConstraint
                            // afterwards does not alter what this instruction received.
                            ProcessCurrentStatesInstructionSet(controller, coreInput, coreInput.States[x], instruction, sirenSequences, preserveConstraint.Clone() as CoreConstraint);
                            // Collected constraints are dropped after an ordinary instruction but
                            // kept across Duration and Repeat, so the instruction after those gets
                            // the same constraint.
                            if ((stackOfInstructions.Count > 0) && (preserveConstraint.Children.Count > 0) && (instruction.InstructionType != InstructionTypes.Duration) && (instruction.InstructionType != InstructionTypes.Repeat))
                            {
                                preserveConstraint = new CoreConstraint();
                            }
                        }
                        else //constraint
                        {
                            // CreateConstraint may yield null, in which case following gotos are
                            // still consumed but nothing is added.
                            var tempConstraint = CreateConstraint(instruction, controller);
                            // A constraint that is the last instruction on the stack is neither
                            // added nor applied.
                            if (stackOfInstructions.Count > 0)
                            {
                                var previousInstruction = stackOfInstructions.Peek();
                                if (tempConstraint != null)
                                {
                                    preserveConstraint.Children.Add(tempConstraint);
                                }
                                switch (previousInstruction.InstructionType)
                                {
                                    // A goto after a constraint is consumed here. The writer
                                    // (ConstraintExtensions) follows an And constraint with two
                                    // gotos and an Or constraint with one, so a second goto means
                                    // And; otherwise it is Or. Peek throws if the goto was the
                                    // last instruction.
                                    case InstructionTypes.ArmGoTo:
                                        stackOfInstructions.Pop();
                                        previousInstruction = stackOfInstructions.Peek();
                                        if (tempConstraint != null)
                                        {
                                            // Example: constraint, goto, goto gives And, and both
                                            // gotos are popped. Constraint, goto, then an ordinary
                                            // instruction gives Or; only the goto is popped, and
                                            // the ordinary instruction runs on the next iteration.
                                            tempConstraint.LogicalOperator = (previousInstruction.InstructionType == InstructionTypes.ArmGoTo) ? LogicalOperator.And : LogicalOperator.Or;
                                        }
                                        // A second goto, Duration or Repeat is also
                                        // consumed, so it is not processed as a standalone
                                        // instruction.
                                        if (previousInstruction.InstructionType == InstructionTypes.ArmGoTo || previousInstruction.InstructionType == InstructionTypes.Duration || previousInstruction.InstructionType == InstructionTypes.Repeat)
                                        {
                                            stackOfInstructions.Pop();
                                        }
                                        break;
                                }
                            }
                        }
                    } while (stackOfInstructions.Count > 0);
                }
            }
            // Returns the collection it was given, so the caller's assignment back to
            // coreInput.States keeps the same object.
            return coreInput.States;
        }

        /// <summary>
        /// Appends NumberOfStates - 1 new states, each with its LED 1-16, LED 17-32, TA and
        /// high-current outputs and its input interactions initialized. For NumberOfStates = 3 the
        /// loop runs for x = 0 and 1; a value of 0 or 1 adds none.
        /// UpdateCurrentInputsStatesCollection later indexes NumberOfStates + 1 states, so two must
        /// already exist.
        /// </summary>
        private static void UpdateEveryInputsStatesCollections(CoreController coreController, CoreInput coreInput,
                                                               InputConfig inputConfig)
        {
            for (var x = 0; x <= inputConfig.NumberOfStates - 2; x++)
            {
                var newCoreState = new CoreState();
                newCoreState.InitializeLedOutput1To16();
                newCoreState.InitializeLedOutput17To32();
                newCoreState.InitializeTAOutputs();
                newCoreState.InitializeHighCurrentOutputs();
                newCoreState.InitializeInputInteractions();
                coreInput.States.Add(newCoreState);
            }
        }

        /// <summary>
        /// Sets an input's button label from its GUI button id. The id 255 clears both label modes.
        /// A tag name containing "_IMG" is looked up as a vector brush, and any other tag is shown
        /// as text.
        /// </summary>
        private static void UpdateGuiButtonLabels(CoreInput coreInput, byte buttonId)
        {            
            // LabelChosen starts false and is set true only by the text branch.
            coreInput.DisplayProperty.LabelChosen = false;
            coreInput.DisplayProperty.GuiButtonId = buttonId;
            if (buttonId == 255)
            {
                coreInput.DisplayProperty.IsTextOnly = false; 
                coreInput.DisplayProperty.IsVectorImage = false;
                coreInput.DisplayProperty.LabelChosen = false;
                return;
            }
            string guiButtonTagName = GuiButtonLabeler.RetrieveGuiButtonTagName(buttonId);
            coreInput.DisplayProperty.IsVectorImage = guiButtonTagName.Contains("_IMG");
            if (coreInput.DisplayProperty.IsVectorImage)              
            {
                guiButtonTagName = guiButtonTagName.Contains("_IMG") ?  guiButtonTagName.Replace("_IMG", string.Empty) : guiButtonTagName;
                // The label dictionary is loaded from its pack URI on every call reaching this
                // branch; the tag with "_IMG" removed is the resource key.
                var labelResources = new ResourceDictionary();
                labelResources.Source = new Uri("pack://application:,,,/Alrano.CanCom.InputOutput;component/LabelsResourceDictionary.xaml", UriKind.Absolute);
                var vectorGraphicBrush = labelResources[guiButtonTagName] as System.Windows.Media.Brush;

                // If no brush matches, the label text, brush and IsTextOnly keep their previous
                // values while IsVectorImage stays true.
                if (vectorGraphicBrush != null)
                {
                    coreInput.DisplayProperty.SelectedLabelText = String.Empty;
                    coreInput.DisplayProperty.VectorBrush = vectorGraphicBrush;
                    coreInput.DisplayProperty.IsTextOnly = false;
                }
            }
            else
            {
                coreInput.DisplayProperty.IsTextOnly = true;
                coreInput.DisplayProperty.SelectedLabelText = guiButtonTagName;
                // An empty tag name leaves LabelChosen false.
                coreInput.DisplayProperty.LabelChosen = guiButtonTagName != String.Empty; //let user choose default label
            }
        }
        #endregion //Private Methods

        /// <summary>
        /// Applies file-open data to every input of the controller, with all per-input arrays in e
        /// indexed by PhysicalId. The first loop copies configuration, labels and priority and
        /// appends each input's states. Only after every input has its states does the second loop
        /// decode instructions.
        /// </summary>
        public static void UpdateInputsCollectionFromFileOpen(CoreController coreController,
                                                              ObjectFileOpenEventArgs e)
        {
            InputConfig inputConfig;
            foreach (var coreInput in coreController.Inputs)
            {
                inputConfig = e.InputConfigs[(int)coreInput.PhysicalId];
                coreInput.StateTableOffset = (byte)inputConfig.StateTableOffset;
                coreInput.SwitchValues.ActivationType = (ActivationType)inputConfig.ActiveLow;
                coreInput.SwitchValues.Enabled = Convert.ToBoolean(inputConfig.Enabled);
                coreInput.SwitchValues.HardActivationTarget = (byte)inputConfig.HardActivationTarget;
                coreInput.SwitchValues.InputMode = (InputOperation)inputConfig.Operation;
                // ConstantOnly, Gps and Analog inputs allow up to 255 states; every other mode
                // allows 2.
                coreInput.MaximumStateCount = (coreInput.SwitchValues.InputMode == InputOperation.ConstantOnly
                    || coreInput.SwitchValues.InputMode == InputOperation.Gps
                    || coreInput.SwitchValues.InputMode == InputOperation.Analog)
                                         ? 255
                                         : 2;
                if (coreInput.SwitchValues.InputMode == InputOperation.Analog)
                {
                    // Analog inputs take update, averaging and trip-point values instead of
                    // double-click and hold times.
                    UpdateAnalogInput(coreInput, inputConfig, e.StateOffsets[(int)coreInput.PhysicalId]);
                }
                else
                {
                    coreInput.DoubleClickTime = inputConfig.DoubleTime;
                    // Timer inputs always get a hold time of 80, whatever value is stored.
                    coreInput.HoldTime = coreInput.SwitchValues.InputMode != InputOperation.Timer
                                                ? inputConfig.HoldTime
                                                : 80;
                }
                coreInput.SwitchValues.ReportHardActivations = Convert.ToBoolean(inputConfig.ReportHardActivation);
                coreInput.SwitchValues.SaveState = Convert.ToBoolean(inputConfig.SaveState);
                coreInput.SwitchValues.Wrapping = Convert.ToBoolean(inputConfig.NoWrapping);
                coreInput.DisplayProperty.Abbreviation = e.Abbreviations[(int)coreInput.PhysicalId];
                coreInput.DisplayProperty.Text = e.FullButtonText[(int)coreInput.PhysicalId];
                // Priority counts down by position in e.Priorities: the first entry gets
                // MAX_NUMBER_OF_INPUTS and the second one less. An input missing from the list has
                // IndexOf -1 and gets MAX_NUMBER_OF_INPUTS + 1.
                coreInput.Priority = (byte)Math.Abs(MAX_NUMBER_OF_INPUTS - e.Priorities.IndexOf(coreInput.PhysicalId));
                UpdateGuiButtonLabels(coreInput, e.GuiButtonIds[(int)coreInput.PhysicalId]);
                UpdateEveryInputsStatesCollections(coreController, coreInput, inputConfig);
            }
            foreach (var coreInput in coreController.Inputs)
            {
                coreInput.States = UpdateCurrentInputsStatesCollection(coreInput,
                                                                       e.InputConfigs[(int) coreInput.PhysicalId],
                                                                       e.Instructions, e.LightbarData, e.SirenSequences,
                                                                       coreController);
            }
            coreController.CustomerInfo = e.Customerinfo;
            // Output names are replaced only when the file holds as many names as the current
            // list; otherwise the existing names stay.
            if (OutputNames.Names.Count == e.OutputNames.Count)
            {
                OutputNames.Names = e.OutputNames;
            }
        }
    }
}
