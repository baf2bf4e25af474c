/*
 * Sets up an input's default programming and keeps it consistent for the controller.
 * LoadDefaultInstructions picks a head-specific loader from ControlHeadIdentifier, which wires
 * slide-switch, knob and label settings onto fixed input indices, then adds PA, resets expansion
 * inputs, loads the delayed shutdown and finally recomputes priorities. Further members program a
 * backlight dimmer or a load-management trip point on an analog input and move input priorities to
 * the top or bottom. Others strip instructions that refer to a removed state, relabel expansion or
 * virtual inputs, and build AccessoryOne from a raw byte collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Alrano.Controllers.Properties;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Output;
using Alrano.IO.Siren;
using Alrano.WPF;

namespace Alrano.Controllers
{
    /// <summary>
    /// Represents the cantrol
    /// </summary>
    public partial class CantrolController : CoreController
    {
        #region Public Members

        /// <summary>
        /// Local Level Backlight Commands
        /// </summary>
        /// <param name="physicalId">The byte</param>
        public void LoadBacklight(byte physicalId)
        {
            // The input must already hold states at positions 0 and 1, since States[0] and
            // States[1] are used below; the eleven states added here bring it to 13 states indexed
            // 0 to 12. The cast to AnalogInput below throws InvalidCastException if the input is
            // not analog. The existing trip points are then replaced by twelve ascending ones from
            // 10 to 180, one fewer than the number of states.
            this.Inputs[physicalId].Name = EnumHelper.GetDescription(Abbreviation.BacklightOverride);
            this.Inputs[physicalId].Abbreviation = GetAbbreviationText(Abbreviation.BacklightOverride);
            this.Inputs[physicalId].InputMode = InputMode.AnalogVariable;
            this.Inputs[physicalId].States.Add(new CoreState(2));
            this.Inputs[physicalId].States.Add(new CoreState(3));
            this.Inputs[physicalId].States.Add(new CoreState(4));
            this.Inputs[physicalId].States.Add(new CoreState(5));
            this.Inputs[physicalId].States.Add(new CoreState(6));
            this.Inputs[physicalId].States.Add(new CoreState(7));
            this.Inputs[physicalId].States.Add(new CoreState(8));
            this.Inputs[physicalId].States.Add(new CoreState(9));
            this.Inputs[physicalId].States.Add(new CoreState(10));
            this.Inputs[physicalId].States.Add(new CoreState(11));
            this.Inputs[physicalId].States.Add(new CoreState(12));
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Clear();
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(10, 0));
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(16, 0));
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(23, 0));
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(30, 0));
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(38, 0));
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(53, 0));
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(68, 0));
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(88, 0));
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(110, 0));
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(133, 0));
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(156, 0));
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(180, 0));
            // States are reached by list position, so this relies on the order built above.
            // Brightness rises unevenly from 0 at state 0 to 100 at state 12; for example state 7
            // sends 30 to the control head device.
            this.Inputs[physicalId].States[0].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 0));
            this.Inputs[physicalId].States[1].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 5));
            this.Inputs[physicalId].States[2].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 7));
            this.Inputs[physicalId].States[3].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 9));
            this.Inputs[physicalId].States[4].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 12));
            this.Inputs[physicalId].States[5].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 17));
            this.Inputs[physicalId].States[6].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 22));
            this.Inputs[physicalId].States[7].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 30));
            this.Inputs[physicalId].States[8].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 39));
            this.Inputs[physicalId].States[9].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 50));
            this.Inputs[physicalId].States[10].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 63));
            this.Inputs[physicalId].States[11].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 80));
            this.Inputs[physicalId].States[12].Instructions.Add(new BacklightIntensityInstruction((byte)this.ControlHeadDeviceIdentifier, 100));
        }

        #endregion

        #region Implementation

        #region Public

        /// <summary>
        /// Loads the appropriate default instructions based on the controller's current control head
        /// </summary>
        /// <exception cref="ArgumentException">If control head identifier is not set</exception>
        internal void LoadDefaultInstructions()
        {
            // An identifier with no case here loads no head defaults but still runs the expansion
            // reset, delayed shutdown and priority update after the switch.
            switch (this.ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.None:
                    // Thrown before any input is changed, so a controller with no head keeps its
                    // current programming.
                    throw new ArgumentException(Strings.EmptyControlHeadIdentifier);
                case ControlHeadIdentifier.HandsFree:
                    this.LoadDefaultHhsInstructions();
                    // PA goes on input 12 for this head and on input 14 for the fifteen-button
                    // handheld. Every other head uses input 39, which the hands-free loader
                    // relabels as not applicable.
                    this.LoadPA(12);
                    break;
                case ControlHeadIdentifier.LargeSingleButton:
                    this.LoadDefaultLargeSingleButtonInstructions();
                    // The single-button loader is empty, so this head only gets PA on input 39
                    // plus the common steps below.
                    this.LoadPA(39);
                    break;
                case ControlHeadIdentifier.LargeSlideSwitch:
                    this.LoadDefaultLargeSlideSwitchInstructions();
                    this.LoadPA(39);
                    break;
                case ControlHeadIdentifier.LargeThreeButton:
                    this.LoadDefaultLargeThreeButtonInstructions();
                    this.LoadPA(39);
                    break;
                case ControlHeadIdentifier.SixAndSlide:
                    this.LoadDefaultSixAndSlideInstructions();
                    this.LoadPA(39);
                    break;
                case ControlHeadIdentifier.KnobSlideSwitch:
                    this.LoadDefaultKnobSlideSwitchInstructions();
                    // Only the knob head gets siren sequences, and SirenSequences holds them in
                    // the order added: piercer, wail, yelp, radio. Nothing here clears the
                    // collection first.
                    SirenSequence temp;
                    temp = this.GetPiercerSequence();
                    this.SirenSequences.Add(temp);
                    temp = this.GetWailSequence();
                    this.SirenSequences.Add(temp);
                    temp = this.GetYelpSequence();
                    this.SirenSequences.Add(temp);
                    temp = this.GetRadioSequence();
                    this.SirenSequences.Add(temp);
                    this.LoadPA(39);
                    break;
                case ControlHeadIdentifier.K4HandsFree:
                    // Uses the same slide-switch inputs (24 off, 13, 14, 15 and 30) as the knob
                    // head, but wired inline. It leaves out the knob position inputs, the mode
                    // inputs and the siren sequences.
                    this.LoadKnobSlideSwitchSlideSwitchOff(24);
                    this.LoadSlideSwitchOne(13, 14, 15, 30);
                    this.LoadSlideSwitchTwo(13, 14, 15, 30);
                    this.LoadSlideSwitchThree(13, 14, 15, 30);
                    this.LoadSlideSwitchBuffer(24, 13, 14, 15, 30);
                    this.LoadPA(39);
                    break;
                case ControlHeadIdentifier.FifteenButtonHandheld:
                    this.LoadDefaultFifteenButtonHandheldInstructions();
                    this.LoadPA(14);
                    break;
            }

            /* if the controller has expansion we want to reset the controls */
            if (this.HasExpansionOption)
            {
                // Runs after the head loaders, so any labels or modes they set on expansion inputs
                // are overwritten with expansion names and Low mode.
                this.ResetExpansionInputs(true);
            }

            // Delayed shutdown is programmed for every head, on inputs 41, 49 and 50. Input 49
            // gains states 2 to 6 and inputs 41 and 50 are indexed at states 0 and 1, so those
            // earlier states must already exist. UpdatePriorities comes last so it sees every
            // input as configured above.
            this.LoadDelayedShutdown();
            this.UpdatePriorities();
        }

        /// <summary>
        /// Loads the default hhs instructions
        /// </summary>
        private void LoadDefaultHhsInstructions()
        {
            // The off position is on input 24 and the three positions are on inputs 0, 1 and 2.
            // The buffer call repeats the off input and the other four arguments, so these values
            // must stay in step across all five calls.
            this.LoadSlideSwitchOff(24);
            this.LoadSlideSwitchOne(0, 1, 2, 20);
            this.LoadSlideSwitchTwo(0, 1, 2, 20);
            this.LoadSlideSwitchThree(0, 1, 2, 20);
            this.LoadSlideSwitchBuffer(24, 0, 1, 2, 20);

            // Input 39 is the PA input for most heads, but this head puts PA on input 12, so 39 is
            // only relabeled.
            this.Inputs[39].Abbreviation = "NA";
            this.Inputs[39].Name = "NotApplicable";
        }

        /// <summary>
        /// Loads the default 15 button handheld instructions
        /// </summary>
        private void LoadDefaultFifteenButtonHandheldInstructions()
        {
            this.LoadSlideSwitchOff(24);
            // The position inputs are passed as 12, 2, 1, so position one maps to input 12, not
            // input 1.
            this.LoadSlideSwitchOne(12, 2, 1, 20);
            this.LoadSlideSwitchTwo(12, 2, 1, 20);
            this.LoadSlideSwitchThree(12, 2, 1, 20);
            this.LoadSlideSwitchBuffer(24, 12, 2, 1, 20);
        }

        /// <summary>
        /// Loads the default large single button instructions
        /// </summary>
        private void LoadDefaultLargeSingleButtonInstructions()
        {
        }

        /// <summary>
        /// Loads the default large slide switch instructions
        /// </summary>
        private void LoadDefaultLargeSlideSwitchInstructions()
        {
            // Uses the same position inputs as the large three-button head; the only difference is
            // the off input, 19 here against 24 there.
            this.LoadSlideSwitchOff(19);
            this.LoadSlideSwitchOne(20, 21, 22, 18);
            this.LoadSlideSwitchTwo(20, 21, 22, 18);
            this.LoadSlideSwitchThree(20, 21, 22, 18);
            this.LoadSlideSwitchBuffer(19, 20, 21, 22, 18);
        }

        /// <summary>
        /// Loads the default large three button instructions
        /// </summary>
        public void LoadDefaultLargeThreeButtonInstructions()
        {
            // Identical to the large slide switch except for off input 24.
            this.LoadSlideSwitchOff(24);
            this.LoadSlideSwitchOne(20, 21, 22, 18);
            this.LoadSlideSwitchTwo(20, 21, 22, 18);
            this.LoadSlideSwitchThree(20, 21, 22, 18);
            this.LoadSlideSwitchBuffer(24, 20, 21, 22, 18);
        }

        /// <summary>
        /// Loads the default six and slide instructions
        /// </summary>
        private void LoadDefaultSixAndSlideInstructions()
        {
            // The off position is on input 13 and positions one to three are on inputs 6, 7 and 8,
            // with 18 as the shared fourth argument.
            this.LoadSlideSwitchOff(13);
            this.LoadSlideSwitchOne(6, 7, 8, 18);
            this.LoadSlideSwitchTwo(6, 7, 8, 18);
            this.LoadSlideSwitchThree(6, 7, 8, 18);
            this.LoadSlideSwitchBuffer(13, 6, 7, 8, 18);

            // Inputs 9 to 12 are only renamed; their modes and states are left as they were.
            this.Inputs[9].Abbreviation = "D1";
            this.Inputs[9].Name = "DipSwitch1";
            this.Inputs[10].Abbreviation = "D2";
            this.Inputs[10].Name = "DipSwitch2";
            this.Inputs[11].Abbreviation = "D3";
            this.Inputs[11].Name = "DipSwitch3";
            this.Inputs[12].Abbreviation = "D4";
            this.Inputs[12].Name = "DipSwitch4";
        }

        /// <summary>
        /// Loads the default knob slide switch instructions
        /// </summary>
        private void LoadDefaultKnobSlideSwitchInstructions()
        {
            // Sets the hands-free buffer on input 23, the slide switch on 24, 13, 14, 15 and 30,
            // PA mode on 17 and manual mode on 18.
            this.LoadHandsfreeBuffer(23);
            this.LoadKnobSlideSwitchSlideSwitchOff(24);
            this.LoadSlideSwitchOne(13, 14, 15, 30);
            this.LoadSlideSwitchTwo(13, 14, 15, 30);
            this.LoadSlideSwitchThree(13, 14, 15, 30);
            this.LoadPAMode(17);
            this.LoadManualMode(18);

            // The knob positions sit on inputs 16 and 19 to 22. The lines after these calls force
            // all seven inputs 16 to 22 into Low mode, replacing any mode these loaders set.
            this.LoadKnobSlideSwitchRadio(16);
            this.LoadKnobSlideSwitchHandsFree(19);
            this.LoadKnobSlideSwitchT1(20);
            this.LoadKnobSlideSwitchT2(21);
            this.LoadKnobSlideSwitchT3(22);

            ((CoreInput)this.Inputs[16]).InputMode = InputMode.Low;
            ((CoreInput)this.Inputs[17]).InputMode = InputMode.Low;
            ((CoreInput)this.Inputs[18]).InputMode = InputMode.Low;
            ((CoreInput)this.Inputs[19]).InputMode = InputMode.Low;
            ((CoreInput)this.Inputs[20]).InputMode = InputMode.Low;
            ((CoreInput)this.Inputs[21]).InputMode = InputMode.Low;
            ((CoreInput)this.Inputs[22]).InputMode = InputMode.Low;

            // The buffer is loaded last, after every input it takes has been configured.
            this.LoadSlideSwitchBuffer(24, 13, 14, 15, 30);
        }

        /// <summary>
        /// Loads the delayed shutdown
        /// </summary>
        public void LoadDelayedShutdown()
        {
            // handle all the instructions for disabling the delayed shutdown
            ((CoreInput)this.Inputs[41]).InputMode = InputMode.Low;
            ((CoreInput)this.Inputs[41]).States[0].Instructions.Add(new ActivateInstruction(14, 50));
            ((CoreInput)this.Inputs[41]).States[1].Instructions.Add(new SetInstruction(14, 49, 1));
            ((CoreInput)this.Inputs[41]).States[1].Instructions.Add(new SetInstruction(14, 50, 0));

            // handle all the instructions for enabling the delayed shutdown
            ((CoreInput)this.Inputs[49]).InputMode = InputMode.Pulse;
            ((CoreInput)this.Inputs[49]).States.Add(new CoreState(2));
            ((CoreInput)this.Inputs[49]).States.Add(new CoreState(3));
            ((CoreInput)this.Inputs[49]).States.Add(new CoreState(4));
            ((CoreInput)this.Inputs[49]).States.Add(new CoreState(5));
            ((CoreInput)this.Inputs[49]).States.Add(new CoreState(6));

            ((CoreInput)this.Inputs[49]).States[1].TurnOnOutput(27, 14);
            ((CoreInput)this.Inputs[49]).States[2].TurnOnOutput(27, 14);
            ((CoreInput)this.Inputs[49]).States[2].Instructions.Add(new ActivateInstruction(14, 50));
            ((CoreInput)this.Inputs[49]).States[3].TurnOnOutput(27, 14);
            ((CoreInput)this.Inputs[49]).States[3].Instructions.Add(new ActivateInstruction(14, 50));
            ((CoreInput)this.Inputs[49]).States[4].TurnOnOutput(27, 14);
            ((CoreInput)this.Inputs[49]).States[4].Instructions.Add(new ActivateInstruction(14, 50));
            ((CoreInput)this.Inputs[49]).States[5].TurnOnOutput(27, 14);
            ((CoreInput)this.Inputs[49]).States[5].Instructions.Add(new ActivateInstruction(14, 50));
            ((CoreInput)this.Inputs[49]).States[6].TurnOnOutput(27, 14);
            ((CoreInput)this.Inputs[49]).States[6].Instructions.Add(new ActivateInstruction(14, 50));

            // handle all the instrucitons for executing the delayed shutdown
            ((CoreInput)this.Inputs[50]).InputMode = InputMode.MomentaryLatched;
            ((CoreInput)this.Inputs[50]).HoldTime = 1;
            ((CoreInput)this.Inputs[50]).States[0].Instructions.Add(new ActivateInstruction(14, 49));
        }

        /// <summary>
        /// Loads the load management physical input of specified physical id
        /// </summary>
        /// <param name="physicalId">The byte</param>
        public void LoadLoadManagement(byte physicalId)
        {
            // A non-analog input is left untouched. For an analog input the lines below set Update
            // and Average to 10 and replace all trip points with a single one at 183.
            if (this.Inputs[physicalId] is AnalogInput == false)
            {
                return;
            }

            ((AnalogInput)this.Inputs[physicalId]).Update = 10;
            ((AnalogInput)this.Inputs[physicalId]).Average = 10;
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Clear();
            ((AnalogInput)this.Inputs[physicalId]).TripPointObjects.Add(new TripPointObject(183, 3));
        }

        /// <summary>
        /// Moves each listed input to the bottom of the priority order and shifts the inputs below
        /// it up one to close the gap. For example, with A=1, B=2, C=3, moving A makes B=1, C=2 and
        /// A=1+2=3. Items are handled in collection order, so the last one listed ends lowest.
        /// </summary>
        private void MovePrioritiesDown(Collection<byte> items)
        {
            foreach (var physicalId in items)
            {
                // ToList fixes the set before any priority is changed, so the count used at the
                // final step equals the number of inputs actually decremented. This line indexes
                // Inputs by position while the lookup below matches the PhysicalId property, so
                // both refer to the same input only when those agree.
                var correspondingItems = this.Inputs.Where(input => input.Priority > this.Inputs[physicalId].Priority).ToList();
                if (correspondingItems.Count() > 0)
                {
                    foreach (var correspondingItem in correspondingItems)
                    {
                        correspondingItem.Priority--;
                    }

                    var finalSwitch = this.Inputs.Where(finalInput => finalInput.PhysicalId.Equals(physicalId));
                    // If no input or more than one input has this PhysicalId, the others have
                    // already shifted but the moved input's priority is left unchanged.
                    if (finalSwitch.Count() == 1)
                    {
                        finalSwitch.ElementAt(0).Priority = (byte)(finalSwitch.ElementAt(0).Priority + correspondingItems.Count());
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of MovePrioritiesDown: lifts each listed input to the top and pushes the inputs
        /// above it down one. For example, with A=1, B=2, C=3, moving C makes A=2, B=3 and C=3-2=1.
        /// The last item listed ends at the top.
        /// </summary>
        private void MovePrioritiesUp(Collection<byte> items)
        {
            foreach (var physicalId in items)
            {
                var correspondingItems = this.Inputs.Where(input => input.Priority < this.Inputs[physicalId].Priority).ToList();
                if (correspondingItems.Count() > 0)
                {
                    foreach (var correspondingItem in correspondingItems)
                    {
                        correspondingItem.Priority++;
                    }

                    var finalSwitch = this.Inputs.Where(finalInput => finalInput.PhysicalId.Equals(physicalId));
                    if (finalSwitch.Count() == 1)
                    {
                        // Lowered by the number of inputs that were pushed down, which ToList
                        // fixed before any increment.
                        finalSwitch.ElementAt(0).Priority = (byte)(finalSwitch.ElementAt(0).Priority - correspondingItems.Count);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the instructions to referenced state
        /// </summary>
        /// <param name="inputNumber">The Input Number</param>
        /// <param name="stateNumber">The State Number</param>
        public void RemoveInstructionsToReferencedState(byte inputNumber, byte stateNumber)
        {
            /* iterate through every input and every state of every input a specified <paramref name="stateNumber">stateId</paramref> */
            foreach (var input in this.Inputs)
            {
                // Every state of every input is scanned, including the states of the referenced
                // input itself.
                foreach (var state in input.States)
                {
                    // Each query is copied with ToList because the loop body changes
                    // state.Instructions, which would break live enumeration. IndexOf is
                    // recomputed each time because earlier removals shift positions.
                    foreach (var referencedIfInstruction in state.Instructions.OfType<IfInstruction>().Where(ifInstruction => ifInstruction.InputNumber.Equals(inputNumber) && ifInstruction.StateNumber.Equals(stateNumber)).ToList())
                    {
                        state.RemoveRuleBlock(state.Instructions.IndexOf(referencedIfInstruction));
                    }

                    // IfNot instructions are matched on the same input and state numbers and
                    // removed through RemoveRuleBlock at their current position, like the If
                    // instructions above.
                    foreach (var referencedIfNotInstruction in state.Instructions.OfType<IfNotInstruction>().Where(ifNotInstruction => ifNotInstruction.InputNumber.Equals(inputNumber) && ifNotInstruction.StateNumber.Equals(stateNumber)).ToList())
                    {
                        state.RemoveRuleBlock(state.Instructions.IndexOf(referencedIfNotInstruction));
                    }

                    foreach (var referencedSetInstruction in state.Instructions.OfType<SetInstruction>().Where(setInstruction => setInstruction.InputNumber.Equals(inputNumber) && setInstruction.StateNumber.Equals(stateNumber)).ToList())
                    {
                        // RemoveRules receives the position while the Set instruction is still in
                        // the list; only after that is the instruction itself removed.
                        state.RemoveRules(state.Instructions.IndexOf(referencedSetInstruction));
                        state.Instructions.Remove(referencedSetInstruction);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the expansion inputs
        /// </summary>
        public void ResetExpansionInputs(bool hasExpansion)
        {
            // With hasExpansion true, every expansion input is cleared, named with a one-based
            // number and set to Low mode; the first becomes "ExpansionInput1" and "EI1".
            for (var i = 0; i < this.ExpansionPhysicalIds.Count; i++)
            {
                var physicalId = this.ExpansionPhysicalIds[i];
                if (hasExpansion)
                {
                    this.ClearInput(physicalId, string.Format("ExpansionInput{0}", i + 1), string.Format("EI{0}", i + 1));
                    this.Inputs[physicalId].InputMode = InputMode.Low;
                }
                else
                {
                    // Without expansion, only ids that also appear in VirtualInputPhysicalIds are
                    // reset, named with their zero-based virtual position and set to Pulse mode.
                    // The first becomes "VirtualInput0" and any others are left unchanged.
                    var index = this.VirtualInputPhysicalIds.IndexOf(physicalId);
                    if (-1 != index)
                    {
                        this.ClearInput(physicalId, string.Format("VirtualInput{0}", index), string.Format("VI{0}", index));
                        this.Inputs[physicalId].InputMode = InputMode.Pulse;
                    }
                }
            }
        }

        internal void UpdateAccessoryOne(Collection<byte> bytes)
        {
            // A null or empty collection returns early and leaves AccessoryOne as it was.
            if (bytes == null)
            {
                return;
            }

            if (bytes.Count == 0)
            {
                return;
            }

            // The first byte picks the accessory type, and the whole collection, including that
            // byte, is later passed on for property parsing.
            var accessoryId = (AccessoryId)bytes[0];

            /* update either the expansion or the old inner edge depending on the accessory id */
            switch (accessoryId)
            {
                case AccessoryId.Interface:
                case AccessoryId.Interconnect:
                    this.AccessoryOne = new ExpansionModule(accessoryId, (DeviceId)this.DeviceIdentifier);
                    this.AccessoryOne.UpdateProperties(bytes);
                    break;
                case AccessoryId.IonEdge:
                case AccessoryId.DataPort:
                case AccessoryId.ArrowLightFirmwareOnly:
                case AccessoryId.DataPortFirmwareOnly:
                    this.AccessoryOne = new InnerEdge(accessoryId, (DeviceId)this.DeviceIdentifier);
                    this.AccessoryOne.UpdateProperties(bytes);
                    break;
                case AccessoryId.NoSpeakerModel:
                case AccessoryId.SpeakerModel:
                    // More than five bytes, for example six, uses the constructor that takes the
                    // whole collection. Five or fewer always builds a NoSpeakerModel, even when
                    // the id byte says SpeakerModel.
                    if (bytes.Count > 5)
                    {
                        this.AccessoryOne = new InnerEdge(bytes);
                    }
                    else
                    {
                        this.AccessoryOne = new InnerEdge(AccessoryId.NoSpeakerModel, (DeviceId)this.DeviceIdentifier);
                        this.AccessoryOne.UpdateProperties(bytes);
                    }

                    break;
                // None and any unlisted id keep the current AccessoryOne.
                case AccessoryId.None:
                default: break;
            }
        }
        #endregion

        #endregion
    }
}
