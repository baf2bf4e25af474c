/*
 * Lays out a controller's input and output tables, turns its configuration into bytes, and edits
 * inputs in place by copying, resetting and upgrading them. CreateInputs and CreateOutputs fill
 * Inputs and Outputs with Add calls, so call order sets each entry's place, and the byte indexes
 * used by the other methods here refer to those places. CopyPasteInput and UpgradeHhsSlideBuffer
 * rewrite instruction lists inside input states, adding Clone results or newly built instructions
 * rather than the source objects. Setting ArmIdentifier changes what ProductId reports. Build
 * returns the bytes of the table from GetConfigurationTable and can record its checksum in
 * CurrentCrc.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.CanTables;
using Alrano.IO.Output;
using Alrano.IO.Input;
using Alrano.IO.Enums;
using Alrano.Core;
using Alrano.WPF;
using Alrano.IO.Instructions;

namespace Alrano.Controllers
{
    public partial class CantrolController : CoreController
    {
        /// <summary>
        /// Backing value for ProductId, held as a short because ProductId returns one; the
        /// ArmIdentifier setter is the only code here that writes it.
        /// </summary>
        private short _productId = (short)ArmDeviceId.GuiVcc;
        /// <summary>
        /// Set directly rather than through the property, so this starting value does not trigger a
        /// product id lookup.
        /// </summary>
        private ArmIdentifier _armIdentifier = IO.Enums.ArmIdentifier.Gui1;

        #region Methods

        /// <summary>
        /// Gives the input at pasteLocation the settings of the input at copyLocation, but with the
        /// caller's name and abbreviation, and ImageLabelIndex is reset to 255 instead of copied.
        /// Both arguments index Inputs directly.
        /// </summary>
        public void CopyPasteInput(byte copyLocation, byte pasteLocation, string name, string abbreviation)
        {
            Inputs[pasteLocation].Abbreviation = abbreviation;
            Inputs[pasteLocation].Name = name;
            Inputs[pasteLocation].ImageLabelIndex = 255;

            Inputs[pasteLocation].Enabled = Inputs[copyLocation].Enabled;
            Inputs[pasteLocation].DoubleClickTime = Inputs[copyLocation].DoubleClickTime;
            Inputs[pasteLocation].HardActivationTarget = Inputs[copyLocation].HardActivationTarget;
            Inputs[pasteLocation].ReportHardActivations = Inputs[copyLocation].ReportHardActivations;
            Inputs[pasteLocation].Wrapping = Inputs[copyLocation].Wrapping;
            Inputs[pasteLocation].SaveState = Inputs[copyLocation].SaveState;

            // Only the source is tested here. For a slide-switch source the target keeps its state
            // objects and its own InputMode and HoldTime, and only the instruction lists are
            // rebuilt.
            if (IsSlideSwitchInput(copyLocation))
            {
                // The loop runs over the source's states but indexes the target's states with the
                // same i, so the target needs at least as many states as the source.
                for (var i = 0; i < Inputs[copyLocation].States.Count; i++)
                {
                    // The target's own Set and Activate instructions that point at slide-switch
                    // inputs are captured before the clear below so they survive the paste.
                    var safetyActivateInstructions = Inputs[pasteLocation].States[i]
                        .Instructions
                        .OfType<SetInstruction>()
                        .Where(instruction => IsSlideSwitchInput(instruction.InputNumber))
                        .ToList();

                    var userActivateInstructions = Inputs[pasteLocation].States[i]
                        .Instructions
                        .OfType<ActivateInstruction>()
                        .Where(instruction => IsSlideSwitchInput(instruction.InputNumber))
                        .ToList();

                    // clear input state
                    Inputs[pasteLocation].States[i].Instructions.Clear();

                    // paste the safety instructions
                    foreach (var instruction in safetyActivateInstructions)
                    {
                        // After the clear, the target's list holds its kept Set instructions
                        // first, then its kept Activate instructions, then the source's other
                        // instructions. Kept instructions that were mixed with others therefore
                        // end up grouped at the front.
                        Inputs[pasteLocation].States[i].Instructions.Add(instruction.Clone() as InstructionBase);
                    }

                    // paste the user instructions
                    foreach (var instruction in userActivateInstructions)
                    {
                        Inputs[pasteLocation].States[i].Instructions.Add(instruction.Clone() as InstructionBase);
                    }

                    // The source's own slide-switch Set and Activate instructions are listed so
                    // the loop below can leave them out. The target keeps its own versions of
                    // these and does not receive the source's.
                    var copySafetyActivateStates = Inputs[copyLocation].States[i]
                        .Instructions
                        .OfType<SetInstruction>()
                        .Where(instruction => IsSlideSwitchInput(instruction.InputNumber))
                        .ToList();

                    var copyUserActivateStates = Inputs[copyLocation].States[i]
                        .Instructions
                        .OfType<ActivateInstruction>()
                        .Where(instruction => IsSlideSwitchInput(instruction.InputNumber))
                        .ToList();

                    // paste the other state instructions
                    foreach (var instruction in Inputs[copyLocation].States[i].Instructions)
                    {
                        // The as casts turn an instruction of the other type into null, and the
                        // lists built by OfType hold no nulls, so each instruction is only tested
                        // against the list of its own type. Example: a source state holding an
                        // ActivateInstruction for a slide-switch input plus one other instruction
                        // passes only the other one to the target.
                        if (!copySafetyActivateStates.Contains(instruction as SetInstruction) &&
                            !copyUserActivateStates.Contains(instruction as ActivateInstruction))
                        {
                            Inputs[pasteLocation].States[i].Instructions.Add(
                                instruction.Clone() as InstructionBase);
                        }
                    }
                }
            }
            else
            {
                // Any other source replaces the target's mode, hold time and whole state list with
                // clones, so none of the target's earlier instructions are kept.
                Inputs[pasteLocation].InputMode = Inputs[copyLocation].InputMode;
                Inputs[pasteLocation].HoldTime = Inputs[copyLocation].HoldTime;

                Inputs[pasteLocation].States.Clear();
                foreach (var inputState in Inputs[copyLocation].States)
                {
                    Inputs[pasteLocation].States.Add(inputState.Clone() as CoreState);
                }

                // Analog settings are copied only when the source is analog. The target is also
                // cast to AnalogInput, so it is expected to be one whenever the source is.
                if (Inputs[copyLocation].InputMode == InputMode.Analog)
                {
                    (Inputs[pasteLocation] as AnalogInput).Update =
                        (Inputs[copyLocation] as AnalogInput).Update;
                    (Inputs[pasteLocation] as AnalogInput).Average =
                        (Inputs[copyLocation] as AnalogInput).Average;

                    (Inputs[pasteLocation] as AnalogInput).TripPointObjects.Clear();
                    // Trip points are cloned one at a time after the clear, which gives the target
                    // the same count and order as the source.
                    for (var i = 0; i < (Inputs[copyLocation] as AnalogInput).TripPointObjects.Count; i++)
                    {
                        (Inputs[pasteLocation] as AnalogInput).TripPointObjects.Add(
                            (Inputs[copyLocation] as AnalogInput).TripPointObjects[i].Clone() as
                            TripPointObject);
                    }
                }
            }
        }
        #endregion
        
        #region CoreController Members

        /// <summary>
        /// Serializes the table from GetConfigurationTable in the requested byte order and returns
        /// those bytes; updateSoftwareVersion is only passed through. With updateCrc set, the
        /// header checksum is copied into CurrentCrc after Bytes has run. The returned bytes are
        /// the same either way.
        /// </summary>
        public override Collection<byte> Build(ByteOrder byteOrder, bool updateCrc, bool updateSoftwareVersion)
        {
            var configurationTable = GetConfigurationTable(byteOrder, updateSoftwareVersion);

            var configurationTableBytes = configurationTable.Bytes(byteOrder);

            if (updateCrc)
                CurrentCrc = configurationTable.Header.Checksum;

            return configurationTableBytes;
        }

        /// <summary>
        /// Appends inputs in a fixed order, and byte indexes used elsewhere depend on it. HhsLaser
        /// passes 24 instead of 22 as the control head range end, which moves Handsfree Buffer's
        /// number from 23 to 25 and starts the first software range later. Both branches end that
        /// range at 31, so everything appended afterwards gets the same numbers for either head.
        /// </summary>
        public override void CreateInputs()
        {
            if (ControlHeadIdentifier == ControlHeadIdentifier.HhsLaser)
            {
                CreateControlHeadInputs(true, 0, 24);
                // Inputs
                Inputs.Add(CoreInput.CreateInput("HBuff", "Handsfree Buffer", 25, 35));
                CreateSoftwareInputsRange(26, 31, 36, 1);
            }
            else
            {
                CreateControlHeadInputs(true, 0, 22);
                // Inputs
                Inputs.Add(CoreInput.CreateInput("HBuff", "Handsfree Buffer", 23, 35));
                CreateSoftwareInputsRange(24, 31, 36, 1);
            }

            CreateLogicInputs();
            Inputs.Add(CoreInput.CreateInput("IgSns", "Ignition Sense", 41, 44));
            CreateSoftwareInputsRange(42, 50, 45, 9);
            CreateAnalogInputs();
        }

        /// <summary>
        /// Resets each listed input through LoadDefault, in list order. An empty list changes
        /// nothing, and a repeated index is simply reset again.
        /// </summary>
        public void ResetInputs(IList<byte> inputs)
        {
            foreach (var input in inputs)
            {
                LoadDefault(input);
            }
        }

        /// <summary>
        /// Appends outputs in connector-label order, but the third argument is a separate number
        /// that does not follow that order: J4 #01 gets 25 and J4 #03 gets 10. An output's position
        /// in Outputs must not be confused with that number. J4 has no #12 entry.
        /// </summary>
        public override void CreateOutputs()
        {
            // Outputs
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.HighSideDriver, 25, "J4 #01", "J4 #01, LC Aux 1",
                                                  WireColor.Blue));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.HighSideDriver, 24, "J4 #02", "J4 #02, LC Aux 2",
                                                  WireColor.Gray));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 10, "J4 #03", "J4 #03",
                                                  WireColor.Red));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 9, "J4 #04", "J4 #04",
                                                  WireColor.Yellow));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 19, "J4 #05", "J4 #05",
                                                  WireColor.Green));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 17, "J4 #06", "J4 #06",
                                                  WireColor.Orange));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 15, "J4 #07", "J4 #07",
                                                  WireColor.Brown));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 13, "J4 #08", "J4 #08",
                                                  WireColor.Pink));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 23, "J4 #09", "J4 #09",
                                                  WireColor.Violet));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 22, "J4 #10", "J4 #10",
                                                  WireColor.Tan));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.HighSideDriver, 26, "J4 #11", "J4 #11, LC Aux 3",
                                                  WireColor.White));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 11, "J4 #13", "J4 #13",
                                                  WireColor.Purple));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 8, "J4 #14", "J4 #14",
                                                  WireColor.Maroon));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 18, "J4 #15", "J4 #15",
                                                  WireColor.OliveDrab));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 16, "J4 #16", "J4 #16",
                                                  WireColor.Teal));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 14, "J4 #17", "J4 #17",
                                                  WireColor.DarkOrange));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 12, "J4 #18", "J4 #18",
                                                  WireColor.Aqua));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 21, "J4 #19", "J4 #19",
                                                  WireColor.ForestGreen));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J4, OutputType.Output, 20, "J4 #20", "J4 #20",
                                                  WireColor.Azure));
            // Only the eight J10 outputs pass the two trailing arguments. The first rises by 32
            // per output, from 0 to 224, and the second is always 0.
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J10, OutputType.Output, 0, "J10 #01", "TA Output 1",
                                                  WireColor.Red, 0, 0));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J10, OutputType.Output, 1, "J10 #02", "TA Output 2",
                                                  WireColor.Yellow, 32, 0));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J10, OutputType.Output, 2, "J10 #03", "TA Output 3",
                                                  WireColor.Green, 64, 0));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J10, OutputType.Output, 3, "J10 #04", "TA Output 4",
                                                  WireColor.Orange, 96, 0));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J10, OutputType.Output, 4, "J10 #05", "TA Output 5",
                                                  WireColor.Purple, 128, 0));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J10, OutputType.Output, 5, "J10 #06", "TA Output 6",
                                                  WireColor.Maroon, 160, 0));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J10, OutputType.Output, 6, "J10 #07", "TA Output 7",
                                                  WireColor.OliveDrab, 192, 0));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J10, OutputType.Output, 7, "J10 #08", "TA Output 8",
                                                  WireColor.Teal, 224, 0));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 47, "J2 #01", "J2 #01",
                                                  WireColor.Red));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 45, "J2 #02", "J2 #02",
                                                  WireColor.Yellow));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 43, "J2 #03", "J2 #03",
                                                  WireColor.Green));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 41, "J2 #04", "J2 #04",
                                                  WireColor.Orange));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 55, "J2 #05", "J2 #05",
                                                  WireColor.Brown));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 53, "J2 #06", "J2 #06",
                                                  WireColor.Pink));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 51, "J2 #07", "J2 #07",
                                                  WireColor.Violet));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 49, "J2 #08", "J2 #08",
                                                  WireColor.Tan));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 46, "J2 #09", "J2 #09",
                                                  WireColor.Purple));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 44, "J2 #10", "J2 #10",
                                                  WireColor.Maroon));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 42, "J2 #11", "J2 #11",
                                                  WireColor.OliveDrab));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 40, "J2 #12", "J2 #12",
                                                  WireColor.Teal));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 54, "J2 #13", "J2 #13",
                                                  WireColor.DarkOrange));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 52, "J2 #14", "J2 #14",
                                                  WireColor.Aqua));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 50, "J2 #15", "J2 #15",
                                                  WireColor.ForestGreen));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Output, 48, "J2 #16", "J2 #16",
                                                  WireColor.Azure));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.HighSideDriver, 32, "J1 #01", "J1 #01",
                                                  WireColor.Red));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.HighSideDriver, 33, "J1 #02", "J1 #02",
                                                  WireColor.Yellow));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.HighSideDriver, 34, "J1 #03", "J1 #03",
                                                  WireColor.Green));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.HighSideDriver, 35, "J1 #04", "J1 #04",
                                                  WireColor.Orange));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.HighSideDriver, 36, "J1 #05", "J1 #05",
                                                  WireColor.Purple));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.HighSideDriver, 37, "J1 #06", "J1 #06",
                                                  WireColor.Maroon));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.HighSideDriver, 38, "J1 #07", "J1 #07",
                                                  WireColor.OliveDrab));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.HighSideDriver, 39, "J1 #08", "J1 #08",
                                                  WireColor.Teal));
            // PwrLatch is appended after the J1 drivers, so it takes the last position in Outputs.
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.PwrLatch, OutputType.HighSideDriver, 27, "PwrLatch",
                                                  "PwrLatch", WireColor.Plum));
        }
        #endregion

        public override DeviceId ControllerId => DeviceId.ArmGui;

        public override short ProductId => _productId;

        /// <summary>
        /// Setting the identifier also recomputes the product id from ValidUsbProductIdCollection;
        /// an identifier it does not list falls back to 21. Until the setter runs, ProductId
        /// keeps the GuiVcc value from the field initializer.
        /// </summary>
        public override ArmIdentifier ArmIdentifier { get => _armIdentifier;
            set
            {
                _armIdentifier = value;
                // Takes the first entry whose Item2 equals the new identifier and uses its Item3.
                // A null collection, null entries and no match all yield null, and ?? turns that
                // into 21 before the cast to short.
                _productId = (short)(ValidUsbProductIdCollection?.FirstOrDefault(t => t?.Item2 == _armIdentifier)?.Item3 ?? 21);
            }
        }

        /// <summary>
        /// Runs the Hhs slide buffer step only, so configurations for other control heads are left
        /// unchanged.
        /// </summary>
        public void Upgrade()
        {
            UpgradeHhsSlideBuffer();
        }

        /// <summary>
        /// For the Hhs control head, turns input 19 into the slide buffer and moves references away
        /// from input 20. The steps run in this order: input 19 is renamed and, if its first state
        /// is empty, loaded with the slide switch buffer. Input 20 is reset. Finally, activations
        /// in inputs 0 to 2 are retargeted from 20 to 19.
        /// </summary>
        private void UpgradeHhsSlideBuffer()
        {
            if (ControlHeadIdentifier == ControlHeadIdentifier.Hhs)
            {
                var input19 = Inputs?[19];

                // A missing input 19 or state list ends the method here, before input 20 or inputs
                // 0 to 2 are touched.
                if (input19?.States == null) return;

                input19.Name = Abbreviation.SlideBuff.GetDescription();
                input19.Abbreviation = GetAbbreviationText(Abbreviation.SlideBuff);

                // Buffer instructions go only into an empty first state, so an input 19 that
                // already has instructions keeps them.
                if (input19?.States?[0]?.Instructions != null && input19.States.Count > 0 &&
                    input19.States[0].Instructions.Count == 0)
                {
                    LoadSlideSwitchBuffer(24, 0, 1, 2, 19);
                }

                var input20 = Inputs?[20];
                
                // Input 20 is reset and renamed only when its first state holds instructions; an
                // input 20 whose first state is already empty keeps its current name.
                if (input20?.States?[0]?.Instructions != null && input20.States.Count > 0 &&
                    input20.States[0].Instructions.Count != 0)
                {
                    LoadDefault(20);
                    input20.Name = "Switch21";
                    input20.Abbreviation = "SW21";
                }

                // Only state 0 of inputs 0, 1 and 2 is searched, and in each only the first
                // ActivateInstruction aimed at input 20 is replaced.
                foreach (var i in new byte[] { 0, 1, 2 })
                {
                    var input = Inputs?[i];
                    var activateInstruction = input?.States?[0]?.Instructions?.OfType<ActivateInstruction>().FirstOrDefault(instruction => instruction.InputNumber == 20);
                    if (activateInstruction != null)
                    {
                        // Removing and inserting at the same index keeps the replacement at the
                        // old position in the list. The new instruction keeps the old DeviceId and
                        // takes 19 as its input number.
                        var index = input.States[0].Instructions.IndexOf(activateInstruction);
                        input.States[0].Instructions.RemoveAt(index);
                        input.States[0].Instructions.Insert(index, new ActivateInstruction(activateInstruction.DeviceId, 19));
                    }
                }
            }
        }
    }
}
