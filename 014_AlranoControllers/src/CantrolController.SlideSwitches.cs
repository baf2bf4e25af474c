/*
 * Builds instruction lists for slide-switch and knob-tone inputs in the controller's Inputs, and
 * searches those lists for instructions that point at a given input or output bit. The knob tone
 * loaders and the knob slide-off loader look up switch locations by Macro value or by name. They
 * then append set instructions with value 0 to state 1 of the target input, skipping any location
 * equal to 0xFF. The plain slide switch loaders branch on ControlHeadIdentifier and throw
 * NotImplementedException for heads outside their supported cases. The two Find methods walk every
 * state of every input and return one CoreFindReference for each state that holds at least one
 * matching instruction.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.WPF;

namespace Alrano.Controllers
{
	public partial class CantrolController : CoreController
	{
        #region Methods

        /// <summary>
        /// Modify the macro for the knob siren tone to activate/deactivate the corresponding tone functions.
        /// </summary>
        /// <param name="physicalId">Physical input number of the knob siren tone slide switch.</param>
        public void LoadKnobSlideSwitchT2(byte physicalId)
        {
            // LoadDefault is called first, so the name, abbreviation and state 1 instructions
            // below are applied after it.
            LoadDefault(physicalId);
            Inputs[physicalId].Name = nameof(Macro.T2);
            Inputs[physicalId].Abbreviation = Macro.KnobSlideSwitchT2.GetDescription();

            // Get physical input numbers of the slide switches.
            byte slideOne     = GetMacroLocationByName(Abbreviation.SlideSwitchOne.GetDescription());
            byte slideTwo     = GetMacroLocationByName(Abbreviation.SlideSwitchTwo.GetDescription());
            byte slideThree   = GetMacroLocationByName(Abbreviation.SlideSwitchThree.GetDescription());
            byte slideAirhorn = GetMacroLocationByName("Airhorn Tone");
            byte slideManual  = GetMacroLocationByName("Manual Tone");
            byte slideBuffer  = GetMacroLocationByName("Handsfree Buffer");

            // The tone instruction is added before any set, so in state 1's list it comes ahead of
            // all the switch resets that follow.
            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(14, 3));

            // Each location is tested against 0xFF on its own, so a location equal to 0xFF only
            // drops its own set. For example, if slideOne is 5 and slideThree is 0xFF, state 1
            // holds the tone instruction and then SetInstruction(14, 5, 0) before the buffer,
            // airhorn and manual checks run.
            if(!slideOne.Equals((byte)0xFF))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, slideOne, 0));
            }

            if(!slideThree.Equals((byte)0xFF))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, slideThree, 0));
            }

            if(!slideBuffer.Equals((byte)0xFF))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, slideBuffer, 0));
            }

            if(!slideAirhorn.Equals((byte)0xFF))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, slideAirhorn, 0));
            }

            if(!slideManual.Equals((byte)0xFF))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, slideManual, 0));
            }
        }

        /// <summary>
        /// Modify the macro for the knob siren tone to activate/deactivate the corresponding tone functions.
        /// </summary>
        /// <param name="physicalId">Physical input number of the knob siren tone slide switch.</param>
        public void LoadKnobSlideSwitchT3(byte physicalId)
        {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = nameof(Macro.T3);
            Inputs[physicalId].Abbreviation = Macro.KnobSlideSwitchT3.GetDescription();

            // Get physical input numbers of the slide switches.
            byte slideOne     = GetMacroLocationByName(Abbreviation.SlideSwitchOne.GetDescription());
            byte slideThree   = GetMacroLocationByName(Abbreviation.SlideSwitchTwo.GetDescription());
            byte slideAirhorn = GetMacroLocationByName("Airhorn Tone");
            byte slideManual  = GetMacroLocationByName("Manual Tone");
            byte slideBuffer  = GetMacroLocationByName("Handsfree Buffer");

            // Same layout as the T2 loader, except that the tone instruction carries 1 where T2
            // passes 3. The sets that follow are appended in the same order: slideOne, slideThree,
            // buffer, airhorn, manual.
            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(14, 1));

            if(!slideOne.Equals((byte)0xFF))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, slideOne, 0));
            }

            if(!slideThree.Equals((byte)0xFF))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, slideThree, 0));
            }

            if(!slideBuffer.Equals((byte)0xFF))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, slideBuffer, 0));
            }

            if(!slideAirhorn.Equals((byte)0xFF))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, slideAirhorn, 0));
            }

            if(!slideManual.Equals((byte)0xFF))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, slideManual, 0));
            }
        }

        /// <summary>
        /// Loads all macros for the new slide off operation.
        /// </summary>
        /// <param name="slideOffId">The physical input number of the slide switch off.</param>
        public void LoadKnobSlideSwitchSlideSwitchOff(byte slideOffId)
        {
            // Unlike the T2 and T3 loaders, this method does not call LoadDefault. Its sets are
            // appended after whatever state 1 already holds, so calling it twice for the same
            // input adds each set twice.
            Inputs[slideOffId].Name = Macro.SlideSwitchOff.ToString();
            Inputs[slideOffId].Abbreviation = Macro.SlideSwitchOff.GetDescription();
            // Same input mode and hold time that LoadSlideSwitchOff gives its supported heads.
            Inputs[slideOffId].InputMode = InputMode.ManualSilenceAncillary;
            Inputs[slideOffId].HoldTime = 0x02;

            // Get physical input numbers of the siren tone knob.
            byte sirenKnobLocation      = GetMacroLocation(Macro.KnobAncillaryToneControl);
            byte sirenRotaryAirHornStep = GetMacroLocation(Macro.SirenRotaryAirHornStep);
            byte sirenRotaryManualStep  = GetMacroLocation(Macro.SirenRotaryManualStep);
            byte slideOne               = GetMacroLocationByName(Abbreviation.SlideSwitchOne.GetDescription());
            byte slideTwo               = GetMacroLocationByName(Abbreviation.SlideSwitchTwo.GetDescription());
            byte slideThree             = GetMacroLocationByName(Abbreviation.SlideSwitchThree.GetDescription());
            byte slideAirhorn           = GetMacroLocationByName("Airhorn Tone");
            byte slideManual            = GetMacroLocationByName("Manual Tone");
            byte slideBuffer            = GetMacroLocationByName("Handsfree Buffer");

            // Deactivate knob tone siren step rotary switches.
            if(!sirenRotaryAirHornStep.Equals((byte)0xFF))
            {
                // The sets are appended in a fixed order: the two rotary step inputs, the knob,
                // the three slide switches, then manual, airhorn and buffer. If no lookup returns
                // 0xFF, state 1 receives nine SetInstructions, each with value 0.
                Inputs[slideOffId].States[1].Instructions.Add(new SetInstruction(14, sirenRotaryAirHornStep, 0));
            }

            if(!sirenRotaryManualStep.Equals((byte)0xFF))
            {
                Inputs[slideOffId].States[1].Instructions.Add(new SetInstruction(14, sirenRotaryManualStep, 0));
            }

            // Deactiavte knob tone siren rotary switches.
            if(!sirenKnobLocation.Equals((byte)0xFF))
            {
                Inputs[slideOffId].States[1].Instructions.Add(new SetInstruction(14, sirenKnobLocation, 0));
            }

            if(!slideOne.Equals((byte)0xFF))
            {
                Inputs[slideOffId].States[1].Instructions.Add(new SetInstruction(14, slideOne, 0));
            }

            if(!slideTwo.Equals((byte)0xFF))
            {
                Inputs[slideOffId].States[1].Instructions.Add(new SetInstruction(14, slideTwo, 0));
            }

            if(!slideThree.Equals((byte)0xFF))
            {
                Inputs[slideOffId].States[1].Instructions.Add(new SetInstruction(14, slideThree, 0));
            }

            // Deactivate siren step tone buffers.
            if(!slideManual.Equals((byte)0xFF))
            {
                Inputs[slideOffId].States[1].Instructions.Add(new SetInstruction(14, slideManual, 0));
            }

            if(!slideAirhorn.Equals((byte)0xFF))
            {
                Inputs[slideOffId].States[1].Instructions.Add(new SetInstruction(14, slideAirhorn, 0));
            }

            // Here the buffer is guarded by the 0xFF check, as in the knob tone loaders.
            if(!slideBuffer.Equals((byte)0xFF))
            {
                Inputs[slideOffId].States[1].Instructions.Add(new SetInstruction(14, slideBuffer, 0));
            }
        }

        public void LoadSlideSwitchOff(byte slideOffId)
        {
            // Name is set for every head, before either switch runs. The first switch picks the
            // abbreviation and the second picks the input mode and hold time.
            Inputs[slideOffId].Name = Macro.SlideSwitchOff.ToString();
            switch(ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.MacroDemoSlideSwitch:
                case ControlHeadIdentifier.Stryker6SlideSwitch:
                case ControlHeadIdentifier.LightningX4SlideSwitch:
                    // The three slide-switch heads get an "SL" prefix on the description. Every
                    // other head, Stryker4SlideSwitch included, gets the bare description.
                    Inputs[slideOffId].Abbreviation = "SL" + Macro.SlideSwitchOff.GetDescription();
                    break;
                default:
                    Inputs[slideOffId].Abbreviation = Macro.SlideSwitchOff.GetDescription();
                    break;
            }

            // This switch runs after Name and Abbreviation are assigned. A head that throws here
            // leaves the input renamed, with its mode and hold time unchanged by this method.
            switch (ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.LightningX4:
                case ControlHeadIdentifier.Stryker4:
                case ControlHeadIdentifier.Stryker6:
                case ControlHeadIdentifier.Stryker6Pedal:
                case ControlHeadIdentifier.Stryker6SlideSwitch:
                case ControlHeadIdentifier.MacroDemoSlideSwitch:
                case ControlHeadIdentifier.LightningX4SlideSwitch:
                    Inputs[slideOffId].InputMode = InputMode.ManualSilenceAncillary;
                    Inputs[slideOffId].HoldTime = 0x02;
                    break;
                // Stryker4SlideSwitch shares the default branch, so it throws
                // NotImplementedException just as any unlisted head does.
                case ControlHeadIdentifier.Stryker4SlideSwitch:
                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Only input slideOneId is changed. slideBufferId is used as the activate target and
        /// slideTwoId and slideThreeId as set targets. Instructions are appended with Add, and
        /// nothing here clears either state first.
        /// </summary>
        public void LoadSlideSwitchOne(byte slideOneId, byte slideTwoId, byte slideThreeId, byte slideBufferId)
        {
            Inputs[slideOneId].Name = Macro.SlideSwitchOne.ToString();
            Inputs[slideOneId].Abbreviation = Macro.SlideSwitchOne.GetDescription();

            switch (ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.Stryker6Pedal:
                case ControlHeadIdentifier.Stryker6:
                case ControlHeadIdentifier.LightningX4:
                case ControlHeadIdentifier.Stryker4:
                    // Non-slide heads become pushbuttons whose state 0 activates the buffer input.
                    // slideTwoId and slideThreeId are not used in this branch.
                    Inputs[slideOneId].InputMode = InputMode.Pushbutton;
                    Inputs[slideOneId].States[0].Instructions.Add(new ActivateInstruction(14, slideBufferId));
                    break;
                case ControlHeadIdentifier.MacroDemoSlideSwitch:
                case ControlHeadIdentifier.Stryker6SlideSwitch:
                case ControlHeadIdentifier.LightningX4SlideSwitch:
                    // Slide-switch heads keep their current InputMode. State 0 activates the
                    // buffer and state 1 zeroes the other two switches. For example,
                    // LoadSlideSwitchOne(3, 4, 5, 9) on Stryker6SlideSwitch gives input 3
                    // Activate(14, 9) in state 0, and Set(14, 4, 0) then Set(14, 5, 0) in state 1.
                    Inputs[slideOneId].States[0].Instructions.Add(new ActivateInstruction(14, slideBufferId));
                    Inputs[slideOneId].States[1].Instructions.Add(new SetInstruction(14, slideTwoId, 0));
                    Inputs[slideOneId].States[1].Instructions.Add(new SetInstruction(14, slideThreeId, 0));
                    break;
                default:
                    // Stryker4SlideSwitch and any other head reach this throw after Name and
                    // Abbreviation have already been written.
                    throw new System.NotImplementedException();
            }
        }

        public void LoadSlideSwitchTwo(byte slideOneId, byte slideTwoId, byte slideThreeId, byte slideBufferId)
        {
            // Same pattern as LoadSlideSwitchOne with the roles swapped: input slideTwoId is
            // configured, and for slide-switch heads state 1 zeroes slideOneId and slideThreeId.
            Inputs[slideTwoId].Name = Macro.SlideSwitchTwo.ToString();
            Inputs[slideTwoId].Abbreviation = Macro.SlideSwitchTwo.GetDescription();

            switch (ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.Stryker6Pedal:
                case ControlHeadIdentifier.Stryker6:
                case ControlHeadIdentifier.LightningX4:
                case ControlHeadIdentifier.Stryker4:
                    Inputs[slideTwoId].InputMode = InputMode.Pushbutton;
                    Inputs[slideTwoId].States[0].Instructions.Add(new ActivateInstruction(14, slideBufferId));
                    break;
                case ControlHeadIdentifier.MacroDemoSlideSwitch:
                case ControlHeadIdentifier.Stryker6SlideSwitch:
                case ControlHeadIdentifier.LightningX4SlideSwitch:
                    Inputs[slideTwoId].States[0].Instructions.Add(new ActivateInstruction(14, slideBufferId));
                    Inputs[slideTwoId].States[1].Instructions.Add(new SetInstruction(14, slideOneId, 0));
                    Inputs[slideTwoId].States[1].Instructions.Add(new SetInstruction(14, slideThreeId, 0));
                    break;
                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// This method specifies how the slide switch three/manual tone should work.
        /// </summary>
        public void LoadSlideSwitchThree(byte slideOneId, byte slideTwoId, byte slideThreeId, byte slideBufferId)
        {
            // Input slideThreeId is configured the same way as in the one and two loaders. For
            // slide-switch heads, state 1 zeroes slideOneId and slideTwoId.
            Inputs[slideThreeId].Name = Macro.SlideSwitchThree.ToString();
            Inputs[slideThreeId].Abbreviation = Macro.SlideSwitchThree.GetDescription();

            switch (ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.Stryker6Pedal:
                case ControlHeadIdentifier.Stryker6:
                case ControlHeadIdentifier.LightningX4:
                case ControlHeadIdentifier.Stryker4:
                    Inputs[slideThreeId].InputMode = InputMode.Pushbutton;
                    Inputs[slideThreeId].States[0].Instructions.Add(new ActivateInstruction(14, slideBufferId));
                    break;
                case ControlHeadIdentifier.MacroDemoSlideSwitch:
                case ControlHeadIdentifier.Stryker6SlideSwitch:
                case ControlHeadIdentifier.LightningX4SlideSwitch:
                    Inputs[slideThreeId].States[0].Instructions.Add(new ActivateInstruction(14, slideBufferId));
                    Inputs[slideThreeId].States[1].Instructions.Add(new SetInstruction(14, slideOneId, 0));
                    Inputs[slideThreeId].States[1].Instructions.Add(new SetInstruction(14, slideTwoId, 0));
                    break;
                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Scans every state of every input for Activate, Deactivate, If, IfNot and Set
        /// instructions whose InputNumber equals physicalId. Results come back in Inputs order,
        /// then States order.
        /// </summary>
        public Collection<CoreFindReference> FindInputReferences(byte physicalId)
        {
            var results = new Collection<CoreFindReference>();

            foreach (var input in Inputs)
            {
                foreach (var state in input.States)
                {
					// A new reference is built for every state and kept only if at least one
					// helper is added to it.
					var item = new CoreFindReference(input, state);

					// Helpers are grouped by instruction type, not by position in the list. A
					// state holding a Set and then an Activate for input 7 yields the Activate
					// helper first and the Set helper second.
					var foundactivated = from instruction in state.Instructions.OfType<ActivateInstruction>() where instruction.InputNumber == physicalId select instruction;
					// The queries are deferred, so both Count and the foreach enumerate the
					// state's instructions; with no match, nothing is added.
					if (foundactivated.Count() > 0) {
                        foreach (var kv in foundactivated) {
                            item.InstructionDisplayHelpers.Add(GetInstructionDisplayHelper(kv));
                        }
					}

					var founddeactivated = from instruction in state.Instructions.OfType<DeactivateInstruction>() where instruction.InputNumber == physicalId select instruction;
					if (founddeactivated.Count() > 0) {
                        foreach (var kv in founddeactivated) {
                            item.InstructionDisplayHelpers.Add(GetInstructionDisplayHelper(kv));
                        }
					}

					var foundif = from instruction in state.Instructions.OfType<IfInstruction>() where instruction.InputNumber == physicalId select instruction;
					if (foundif.Count() > 0)
					{
                        foreach (var kv in foundif) {
                            item.InstructionDisplayHelpers.Add(GetInstructionDisplayHelper(kv));
                        }
					}

					var foundifnot = from instruction in state.Instructions.OfType<IfNotInstruction>() where instruction.InputNumber == physicalId select instruction;
					if (foundifnot.Count() > 0)
					{
                        foreach (var kv in foundifnot) {
                            item.InstructionDisplayHelpers.Add(GetInstructionDisplayHelper(kv));
                        }
					}

					var foundset = from instruction in state.Instructions.OfType<SetInstruction>() where instruction.InputNumber == physicalId select instruction;
					if (foundset.Count() > 0)
					{
                        foreach (var kv in foundset) {
                            item.InstructionDisplayHelpers.Add(GetInstructionDisplayHelper(kv));
                        }
					}

					// States with no matching instruction are dropped, so an input number that
					// nothing refers to returns an empty collection rather than null.
					if (item.InstructionDisplayHelpers.Count > 0) {
                        results.Add(item);
					}
                }
            }

			return results;
        }

        /// <summary>
        /// Same scan as FindInputReferences, but over CruiseOff, CruiseOn, HighPower, LowPower and
        /// PatternMask instructions. An instruction matches when its DeviceId equals deviceId and
        /// IsBitHigh(bitmapIndex) returns true.
        /// </summary>
        public Collection<CoreFindReference> FindOutputReferences(byte deviceId, byte bitmapIndex)
        {
            var results = new Collection<CoreFindReference>();
            foreach (var input in Inputs)
            {
                foreach (var state in input.States)
                {
                    var item = new CoreFindReference(input, state);

					// Both conditions must hold, so an instruction for the right device whose bit
					// at bitmapIndex is not high is skipped. Because && short-circuits, IsBitHigh
					// is never called for instructions with another DeviceId.
					var foundcruiseoff = from instruction in state.Instructions.OfType<CruiseOffInstruction>() where instruction.DeviceId == deviceId && instruction.IsBitHigh(bitmapIndex) select instruction;
                    if (foundcruiseoff.Count() > 0)
                    {
                        foreach (var kv in foundcruiseoff)
                        {
                            item.InstructionDisplayHelpers.Add(GetInstructionDisplayHelper(kv));
                        }
                    }

					var foundcruiseon = from instruction in state.Instructions.OfType<CruiseOnInstruction>() where instruction.DeviceId == deviceId && instruction.IsBitHigh(bitmapIndex) select instruction;
					if (foundcruiseon.Count() > 0)
					{
						foreach (var kv in foundcruiseon)
						{
							item.InstructionDisplayHelpers.Add(GetInstructionDisplayHelper(kv));
						}
					}

					var foundhigh = from instruction in state.Instructions.OfType<HighPowerInstruction>() where instruction.DeviceId == deviceId && instruction.IsBitHigh(bitmapIndex) select instruction;
					if (foundhigh.Count() > 0)
					{
						foreach (var kv in foundhigh)
						{
							item.InstructionDisplayHelpers.Add(GetInstructionDisplayHelper(kv));
						}
					}

					var foundlow = from instruction in state.Instructions.OfType<LowPowerInstruction>() where instruction.DeviceId == deviceId && instruction.IsBitHigh(bitmapIndex) select instruction;
					if (foundlow.Count() > 0)
					{
						foreach (var kv in foundlow)
						{
							item.InstructionDisplayHelpers.Add(GetInstructionDisplayHelper(kv));
						}
					}

					// Pattern mask matches are added last, so within one state their helpers
					// follow the cruise and power helpers.
					var foundmask = from instruction in state.Instructions.OfType<PatternMaskInstruction>() where instruction.DeviceId == deviceId && instruction.IsBitHigh(bitmapIndex) select instruction;
					if (foundmask.Count() > 0)
					{
						foreach (var kv in foundmask)
						{
							item.InstructionDisplayHelpers.Add(GetInstructionDisplayHelper(kv));
						}
					}

                    // As with inputs, only states with at least one helper are returned, in Inputs
                    // order, then States order.
                    if (item.InstructionDisplayHelpers.Count > 0) {
                        results.Add(item);
					}
                }
            }
			return results;
        }
        #endregion Methods
	}
}
