using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.CanTables;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Output;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.Controllers {
    /// <summary>
    /// Provides access to the Alrano CenCom Controller and its properties.
    /// </summary>
    public class CenComController : CoreController {
        /// <summary>
        /// Gets whether a standby input controls the activation of siren.
        /// </summary>
        public bool StandbyMute { get; set; }

        /// <summary>
        /// Gets or sets whether the lightbar's photocell instructions are built (the program view's check box).
        /// </summary>
        public bool BuildLightbarPhotocellInstructions { get; set; }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CenComController"/> class.
        /// </summary>
        /// <param name="controlHeadIdentifier">The <see cref="ControlHeadIdentifier"/> for this controller.</param>
        internal CenComController(ControlHeadIdentifier controlHeadIdentifier) {
            StandbyMute = false;
            ArmIdentifier = ArmIdentifier.AlranoBoot;
            ControlHeadIdentifier = controlHeadIdentifier;
            InitializeSirenSequences();
            Lightbar = new Lightbar();
        }
        #endregion

        #region Instruction Management
        /// <summary>
        /// Gets the location of the given <see cref="Macro"/> if the macro exists.
        /// </summary>
        /// <param name="macro"><see cref="Macro"/> type of which to get the location.</param>
        /// <returns>Returns the location of <see cref="Macro"/> that was passed in if the Macro exists, else returns 255.</returns>
        public Byte GetMacroLocation(Macro macro) {
            // The query is deferred, so Count and ElementAt each enumerate Inputs again; for 56
            // inputs that costs up to three passes.
            IEnumerable<Byte> locations = from input in Inputs
                                          where input.GetMacro() == macro
                                          select input.PhysicalId;
            // Two inputs carrying the same macro make the location ambiguous, so this throws
            // instead of picking one; every caller that relies on a single location depends on
            // this.
            if (locations.Count() > 1)
                throw new InvalidOperationException(Controllers.Properties.Strings.DuplicateMacroMessage);

            // The location is found only by GetMacro on each input, so renaming an input's
            // abbreviation can change what is found.
            if (locations.Count() > 0)
                return locations.ElementAt(0);

            // Byte.MaxValue (255) is the "not present" sentinel that every caller tests before
            // indexing Inputs.
            return Byte.MaxValue;
        }

        /// <summary>
        /// Returns the location of any duplicate macros to the one specified.
        /// </summary>
        /// <param name="macro">Macro to check for it existing in multiple inputs.</param>
        /// <param name="locationToExclude">The location of the macro to exclude.</param>
        /// <returns>Returns the location of any duplicate macros to the one specified.</returns>
        public Byte HasDuplicateMacro(Macro macro, Byte locationToExclude) {
            // The match is on abbreviation text against the macro's description, not on GetMacro,
            // so an input counts as a duplicate as soon as its abbreviation is the macro's
            // description.
            IEnumerable<Byte> locations = from input in Inputs
                                          where input.Abbreviation.Equals(EnumHelper.GetDescription(macro))
                                              && input.PhysicalId != locationToExclude
                                          select input.PhysicalId;
            if (locations.Count() > 0)
                return locations.ElementAt(0);

            // Byte.MaxValue means no other input has this macro.
            return Byte.MaxValue;
        }

        /// <summary>
        /// Returns whether the input at the specified location uses a tone instruction to control the siren.
        /// </summary>
        /// <param name="physicalId">Location of the input to check for a tone instruction.</param>
        /// <returns>Returns whether the input at the specified location uses a tone instruction to control the siren.</returns>
        public Boolean HasToneInstruction(Byte physicalId) {
            // Hands-free has no tone instruction of its own; it drives the siren through the
            // handsfree buffer input, so it is reported as a tone input directly.
            if (Inputs[physicalId].GetMacro() == Macro.HandsFree)
                return true;

            // Only state 1, the active state, is examined; tone instructions in other states do
            // not count.
            IEnumerable<ToneInstruction> toneInstructions = (from instruction in Inputs[physicalId].States[1].Instructions.OfType<ToneInstruction>()
                                                             select instruction);
            IEnumerable<OverrideToneInstruction> overrideInstructions = (from instruction in Inputs[physicalId].States[1].Instructions.OfType<OverrideToneInstruction>()
                                                                         select instruction);
            if (toneInstructions.Count() + overrideInstructions.Count() > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Returns whether the input at the specified location uses a tone instruction to control the siren or it has a set instruction targeting
        /// such a tone instruction.
        /// </summary>
        /// <param name="physicalId">Location of the input to check for a tone instruction.</param>
        /// <returns>Returns whether specified input has a tone instruction.</returns>
        public Boolean HasToneInstructionOrSetSirenInputOnInstruction(Byte physicalId) {
            if (HasToneInstruction(physicalId))
                return true;

            // These lists name every input whose state 1 has a tone or override-tone instruction;
            // an input with several such instructions appears more than once, which Contains below
            // does not mind.
            List<Byte> toneInstructions = (from input in Inputs
                                           from instruction in input.States[1].Instructions.OfType<ToneInstruction>()
                                           select input.PhysicalId).ToList();
            List<Byte> overrideInstructions = (from input in Inputs
                                               from instruction in input.States[1].Instructions.OfType<OverrideToneInstruction>()
                                               select input.PhysicalId).ToList();
            toneInstructions.AddRange(overrideInstructions);
            // The input counts when it sets one of those tone inputs to state 1, meaning it
            // switches the siren on indirectly.
            List<SetInstruction> setInstructions =
                Inputs[physicalId].States[1].Instructions.OfType<SetInstruction>().Where(
                    instruction => toneInstructions.Contains(instruction.InputNumber) && instruction.StateNumber == 1).ToList();
            if (setInstructions.Count() > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Loads the default instructions for the CenCom Controller.
        /// </summary>
        internal void LoadDefaultInstructions() {
            // Names are set first for inputs 0 to 12 so that each Load call below can find earlier
            // and later macros through GetMacroLocation. Without this step, calls such as
            // LoadStandby(0) would find no radio, wail, yelp or tone inputs yet, and would skip
            // their Sets.
            LoadNamesAndAbbreviations();
            LoadStandby(0);
            LoadRadio(1);
            LoadHandsFree(2);
            LoadWail(3);
            LoadYelp(4);
            LoadT3(5);
            LoadManual(6);
            LoadAirHorn(7);
            LoadTaDirection(8);
            LoadTaFlash(9);
            LoadAuxOne(10);
            LoadAuxTwo(11);
            LoadLowPower(12);
            LoadSwitch14(13);
            LoadSwitch15(14);
            LoadSwitch16(15);
            LoadSwitch17(16);
            LoadGunlock(17);
            // The slide switch, buffer, override, remote, interrupt and horn ring loaders do not
            // call LoadDefault, so they build on the states those inputs already have from
            // CreateInputs.
            LoadSlideSwitchOff(19);
            // Slide switch inputs 20 to 22 all point at buffer input 24, and buffer 24 points back
            // at 19 to 22; these literals must move together.
            LoadSlideSwitchOne(20, 24);
            LoadSlideSwitchTwo(21, 24);
            LoadSlideSwitchThree(22, 24);
            // Input 23 is the handsfree buffer, and inputs 25 to 27 are the wail, yelp and T3
            // overrides. Many loaders below use 23, 25, 26 and 27 directly instead of looking them
            // up.
            LoadHandsfreeBuffer(23);
            LoadSlideSwitchBuffer(24, 19, 20, 21, 22);
            LoadWailOverride(25);
            LoadYelpOverride(26);
            LoadT3Override(27);
            LoadRemoteInput1(32);
            LoadRemoteInput2(33);
            LoadSirenInterrupt(34);
            LoadHornRing(35);
            LoadPushToTalk(39);
            LoadBacklight(40);
        }

        /// <summary>
        /// Loads the default sirens for the CenCom Controller.
        /// </summary>
        internal void LoadDefaultSirenSequences() {
            // The default siren table is parsed from an embedded resource; its sequences are added
            // before the "None" entry.
            SirenTable defaultTable = new SirenTable(new Collection<byte>(Alrano.CanTables.Properties.Resources.DefaultCenComSirenTable));
            SirenSequences.AddRange(defaultTable.SirenSequences);
            // "None" is inserted at index 0 after the defaults are added, so the default sequences
            // are numbered from 1.
            SirenSequences.Insert(0, new Alrano.IO.Siren.SirenSequence { Name = Controllers.Properties.Strings.None });
        }

        /// <summary>
        /// Updates and references to lightbar related instructions in the CenCom.
        /// </summary>
        public void RemoveLightbarRelatedInstructions() {
            foreach (CoreInput input in Inputs) {
                foreach (CoreState state in input.States) {
                    // Lightbar instructions are matched by device id only, whatever the
                    // instruction type; they are copied out first so the state's list can be
                    // changed in the loop.
                    List<InstructionBase> lightbarRelatedInstructions =
                        (from instruction in state.Instructions
                         where instruction.DeviceId == Lightbar.DeviceId
                         select instruction).ToList();
                    if (lightbarRelatedInstructions.Count() > 0) {
                        foreach (InstructionBase instructionToRemove in lightbarRelatedInstructions) {
                            state.Instructions.Remove(instructionToRemove);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the instructions for the hands free input in the CenCom.
        /// </summary>
        /// <param name="physicalId">Hands free input's location.</param>
        public void UpdateSirenInstructionsForHandsFreeActivation(Byte physicalId) {
            Byte radioLocation = GetMacroLocation(Macro.RadioSwitch);
            Byte wailLocation = GetMacroLocation(Macro.Wail);
            Byte yelpLocation = GetMacroLocation(Macro.Yelp);
            Byte t3Location = GetMacroLocation(Macro.T3);
            Byte manualLocation = GetMacroLocation(Macro.Manual);

            if (!radioLocation.Equals(Byte.MaxValue)) {
                // The Set to state 1 is removed before the Set to state 0 is added, so the
                // hands-free input no longer turns each siren input on but turns it off; without
                // the removal both Sets would remain.
                Inputs[physicalId].States[1].RemoveSetInstruction(radioLocation, 1);
                Inputs[physicalId].States[1].AddSetInstruction(radioLocation, 0, 11);
            }
            if (!wailLocation.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].RemoveSetInstruction(wailLocation, 1);
                Inputs[physicalId].States[1].AddSetInstruction(wailLocation, 0, 11);
            }
            if (!yelpLocation.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].RemoveSetInstruction(yelpLocation, 1);
                Inputs[physicalId].States[1].AddSetInstruction(yelpLocation, 0, 11);
            }
            if (!t3Location.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].RemoveSetInstruction(t3Location, 1);
                Inputs[physicalId].States[1].AddSetInstruction(t3Location, 0, 11);
            }
            if (!manualLocation.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].RemoveSetInstruction(manualLocation, 1);
                Inputs[physicalId].States[1].AddSetInstruction(manualLocation, 0, 11);
            }
        }

        #region Input Loading
        /// <summary>
        /// Turns off the handsfree buffer and the wail, yelp, and t3 overrides.
        /// </summary>
        /// <param name="physicalId">Physical ID of the input to turn off all other inputs.</param>
        private void TurnOffHandsfreeBufferAndManualOverrides(Byte physicalId) {
            // Locations 23 and 25 to 27 are used directly; this depends on the layout that
            // LoadDefaultInstructions sets up.
            Inputs[physicalId].States[1].AddSetInstruction(23, 0, 11);
            Inputs[physicalId].States[1].AddSetInstruction(25, 0, 11);
            Inputs[physicalId].States[1].AddSetInstruction(26, 0, 11);
            Inputs[physicalId].States[1].AddSetInstruction(27, 0, 11);
        }

        /// <summary>
        /// Turns of the siren and overrides in the specified state.
        /// </summary>
        /// <param name="physicalId">Physical ID of the input to turn off all other inputs.</param>
        /// <param name="state">State to act on.</param>
        private void TurnOffSirenAndOverrides(Byte physicalId, Int32 state) {
            // Any siren input that cannot be found is skipped; the buffer and override inputs 23
            // and 25 to 27 are always targeted by fixed number.
            Byte radioLocation = GetMacroLocation(Macro.RadioSwitch);
            Byte handsfreeLocation = GetMacroLocation(Macro.HandsFree);
            Byte wailLocation = GetMacroLocation(Macro.Wail);
            Byte yelpLocation = GetMacroLocation(Macro.Yelp);
            Byte t3Location = GetMacroLocation(Macro.T3);
            Byte manualLocation = GetMacroLocation(Macro.Manual);
            if (!radioLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(11, radioLocation, 0));
            if (!handsfreeLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(11, handsfreeLocation, 0));
            if (!wailLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(11, wailLocation, 0));
            if (!yelpLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(11, yelpLocation, 0));
            if (!t3Location.Equals(Byte.MaxValue))
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(11, t3Location, 0));
            if (!manualLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(11, manualLocation, 0));
            Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(11, 23, 0));
            Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(11, 25, 0));
            Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(11, 26, 0));
            Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(11, 27, 0));
        }

        /// <summary>
        /// Loads the default instructions for the given physical id.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadAirHorn(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.AirHorn.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.AirHorn);
            Inputs[physicalId].InputMode = InputMode.Instantaneous;
            // The air horn uses override tone 1 instead of a regular tone, and is Instantaneous,
            // so it sounds only while held.
            Inputs[physicalId].States[1].Instructions.Add(new OverrideToneInstruction(11, 1));
            Byte standbyLocation = GetMacroLocation(Macro.StandbySwitch);
            // Turning the air horn on also turns standby off, if a standby input exists.
            if (!standbyLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(standbyLocation, 0, 11);
        }

        /// <summary>
        /// Loads the default instructions for the given physical id.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadAuxOne(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.AuxOne.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.AuxOne);
            Inputs[physicalId].States[1].TurnOnOutput(8, 11);
        }

        /// <summary>
        /// Loads the default instructions for the given physical id.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadAuxTwo(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.AuxTwo.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.AuxTwo);
            Inputs[physicalId].States[1].TurnOnOutput(26, 11);
        }

        /// <summary>
        /// Loads the default instructions for the given physical id.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadBacklight(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Abbreviation.Backlight.GetDescription();
            Inputs[physicalId].Abbreviation = GetAbbreviationText(Abbreviation.Backlight);
            // The backlight intensity is 0 in state 0 and 70 in state 1.
            Inputs[physicalId].States[0].Instructions.Add(new BacklightIntensityInstruction(66, 0));
            Inputs[physicalId].States[1].Instructions.Add(new BacklightIntensityInstruction(66, 70));
        }

        /// <summary>
        /// Loads the default values for the specified input.
        /// </summary>
        /// <param name="physicalId">Identifies the physical input to load default values.</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public void LoadDefault(Byte physicalId) {
            // Byte.MaxValue is refused because it is the "no location" sentinel from
            // GetMacroLocation, so a missing macro cannot be loaded by mistake.
            if (physicalId.Equals(Byte.MaxValue))
                throw new ArgumentOutOfRangeException(Properties.Strings.PhysicalIdParameter, Properties.Strings.PhysicalIdOutOfRangeMessage);

            // Default names are 1-based; for example, physical id 13 becomes "Switch14" and
            // "SW14".
            Inputs[physicalId].Name = String.Format(System.Globalization.CultureInfo.CurrentCulture, "Switch{0}", physicalId + 1);
            Inputs[physicalId].Abbreviation = String.Format(System.Globalization.CultureInfo.CurrentCulture, "SW{0}", physicalId + 1);
            Inputs[physicalId].InputMode = InputMode.Maintained;
            // The states are cleared and rebuilt as exactly two (0 and 1); loaders that need more
            // states add 2 and 3 afterwards.
            Inputs[physicalId].States.Clear();
            Inputs[physicalId].States.Add(new CoreState(0));
            Inputs[physicalId].States.Add(new CoreState(1));
        }

        /// <summary>
        /// Loads the default to the Gunlock_Arm macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadGunlockArm(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.GunlockArm.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.GunlockArm);
            Inputs[physicalId].InputMode = InputMode.Maintained;
        }

        /// <summary>
        /// Loads the default to the Gunlock_Hold macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadGunlockHold(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.GunlockHold.ToString();

            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.GunlockHold);
            Inputs[physicalId].InputMode = InputMode.Instantaneous;
        }

        /// <summary>
        /// Loads the default to the Press_Gunlock macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadGunlockPressArm(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.PressGunlockArm.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.PressGunlockArm);
            Inputs[physicalId].InputMode = InputMode.MaintainedWithConstraint;
            Byte gunlockInputNumber = GetMacroLocation(Macro.GunlockArm);
            if (!gunlockInputNumber.Equals(Byte.MaxValue)) {
                // If the arm input is in state 0 (not armed), the next instruction runs: this
                // input resets itself to 0. The arm input is then reset and output 23 turned on,
                // so the lock releases only when armed. When no GunlockArm input exists, the input
                // has no instructions.
                Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(gunlockInputNumber, 0, 11));
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, physicalId, 0));
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, gunlockInputNumber, 0));
                Inputs[physicalId].States[1].TurnOnOutput(23, 11);
            }
        }

        /// <summary>
        /// Loads the default to the Press_and_Hold_Gunlock macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadGunlockPressHold(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.PressGunlockArm.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.PressGunlockArm);
            Inputs[physicalId].InputMode = InputMode.MaintainedWithConstraint;
            Byte gunlockInputNumber = GetMacroLocation(Macro.GunlockHold);
            if (!gunlockInputNumber.Equals(Byte.MaxValue)) {
                // If the hold input is in state 0, this input resets itself; output 23 is then
                // driven.
                Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(gunlockInputNumber, 0, 11));
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, physicalId, 0));
                Inputs[physicalId].States[1].TurnOnOutput(23, 11);
            }
        }

        /// <summary>
        /// Loads the default to the HandsFree macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadHandsFree(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.HandsFree.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.HandsFree);
            // Releasing hands-free turns off the handsfree buffer input 23.
            Inputs[physicalId].States[0].Instructions.Add(new SetInstruction(11, 23, 0));
            Inputs[physicalId].States[1].TurnOnOutput(26, 11);

            Byte standbyInputLocation = GetMacroLocation(Macro.StandbySwitch);
            if (!standbyInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(standbyInputLocation, 0, 11);

            Byte radioSwitchInputLocation = GetMacroLocation(Macro.RadioSwitch);
            if (!radioSwitchInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(radioSwitchInputLocation, 0, 11);

            Byte wailSwitchInputLocation = GetMacroLocation(Macro.Wail);
            if (!wailSwitchInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(wailSwitchInputLocation, 0, 11);

            Byte yelpSwitchtchInputLocation = GetMacroLocation(Macro.Yelp);
            if (!yelpSwitchtchInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(yelpSwitchtchInputLocation, 0, 11);

            Byte t3SwitchInputLocation = GetMacroLocation(Macro.T3);
            if (!t3SwitchInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(t3SwitchInputLocation, 0, 11);

            // Turning hands-free on also clears the wail, yelp and T3 overrides (25 to 27).
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 25, 0));
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 26, 0));
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 27, 0));
        }

        /// <summary>
        /// Loads the default to the Handsfree_Buffer macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        private void LoadHandsfreeBuffer(Byte physicalId) {
            // The handsfree buffer is a four-state Pulse input; states 1 to 3 each play a
            // different tone number (11, 12, 10).
            Inputs[physicalId].InputMode = InputMode.Pulse;
            Inputs[physicalId].States.Add(new CoreState(2));
            Inputs[physicalId].States.Add(new CoreState(3));
            Byte standbyInputLocation = GetMacroLocation(Macro.StandbySwitch);
            if (!standbyInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(standbyInputLocation, 0, 11);
            // Standby is turned off before the tone starts.
            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(11, 11));
            Inputs[physicalId].States[2].Instructions.Add(new ToneInstruction(11, 12));
            Inputs[physicalId].States[3].Instructions.Add(new ToneInstruction(11, 10));
        }

        /// <summary>
        /// Loads the default to the Horn_Ring macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadHornRing(Byte physicalId) {
            Inputs[physicalId].InputMode = InputMode.Instantaneous;

            Byte wailSwitchInputLocation = GetMacroLocation(Macro.Wail);
            Byte yelpSwitchtchInputLocation = GetMacroLocation(Macro.Yelp);
            Byte t3SwitchInputLocation = GetMacroLocation(Macro.T3);
            Byte handsFreeSwitchInputLocation = GetMacroLocation(Macro.HandsFree);

            // When T3 exists, releasing the horn ring clears the T3 override input 27.
            if (!t3SwitchInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[0].Instructions.Add(new SetInstruction(11, 27, 0));

            if (!handsFreeSwitchInputLocation.Equals(Byte.MaxValue)) {
                // Each If/Activate pair activates the buffer or override input that matches
                // whichever siren input is currently on (state 1).
                Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(handsFreeSwitchInputLocation, 1, 11));
                Inputs[physicalId].States[1].Instructions.Add(new ActivateInstruction(11, 23));
            }

            if (!wailSwitchInputLocation.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(wailSwitchInputLocation, 1, 11));
                Inputs[physicalId].States[1].Instructions.Add(new ActivateInstruction(11, 25));
            }

            if (!yelpSwitchtchInputLocation.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(yelpSwitchtchInputLocation, 1, 11));
                Inputs[physicalId].States[1].Instructions.Add(new ActivateInstruction(11, 26));
            }

            if (!t3SwitchInputLocation.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(t3SwitchInputLocation, 1, 11));
                Inputs[physicalId].States[1].Instructions.Add(new ActivateInstruction(11, 27));
            }

            // With hands-free off, the horn ring falls back to override tone 1, the same tone the
            // air horn uses.
            if (!handsFreeSwitchInputLocation.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(handsFreeSwitchInputLocation, 0, 11));
                Inputs[physicalId].States[1].Instructions.Add(new OverrideToneInstruction(11, 1));
            }
        }

        /// <summary>
        /// Loads the default to the Lightbar_Light_Senso macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadLightbarLightSensor(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Abbreviation.Leds5.GetDescription();
            Inputs[physicalId].Abbreviation = Abbreviation.Leds5.ToString();
            Inputs[physicalId].InputMode = InputMode.InstantaneousWithLatch;
            Byte lowPowerInputNumber = GetMacroLocation(Macro.LowPowerLightning);
            if (!lowPowerInputNumber.Equals(Byte.MaxValue)) {
                // Sensor state 0 turns low power on and state 1 turns it off, so the low-power
                // input follows the sensor reversed.
                Inputs[physicalId].States[0].Instructions.Add(new SetInstruction(11, lowPowerInputNumber, 1));
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, lowPowerInputNumber, 0));
            }
        }

        /// <summary>
        /// Loads the default to the Lightbar_Low_Power macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadLowPower(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = nameof(Macro.LowPower);
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.LowPowerLightning);
            Inputs[physicalId].States[1].TurnOnOutput(9, 11);
            // The low-power output uses an 8-lamp left-direction bitmap from TaInstructionHelper.
            Collection<Byte> bitmap = TaInstructionHelper.GetBitmap(8, TADirection.Left);
            Inputs[physicalId].States[1].UpdateLowPowerInstruction(11, true, bitmap);
        }

        /// <summary>
        /// Loads the default to the Manual macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadManual(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.Manual.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.Manual);
            Inputs[physicalId].InputMode = InputMode.Instantaneous;

            Byte wailSwitchInputLocation = GetMacroLocation(Macro.Wail);
            Byte yelpSwitchtchInputLocation = GetMacroLocation(Macro.Yelp);
            Byte t3SwitchInputLocation = GetMacroLocation(Macro.T3);
            Byte handsFreeSwitchInputLocation = GetMacroLocation(Macro.HandsFree);
            Byte standbySwitchInputLocation = GetMacroLocation(Macro.StandbySwitch);

            // Turning manual on first turns standby off, as the tone loaders also do.
            if (!standbySwitchInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(standbySwitchInputLocation, 0, 11);

            // When T3 exists, releasing manual clears the T3 override input 27.
            if (!t3SwitchInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[0].Instructions.Add(new SetInstruction(11, 27, 0));

            if (!handsFreeSwitchInputLocation.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(handsFreeSwitchInputLocation, 1, 11));
                Inputs[physicalId].States[1].Instructions.Add(new ActivateInstruction(11, 23));
            }

            if (!wailSwitchInputLocation.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(wailSwitchInputLocation, 1, 11));
                Inputs[physicalId].States[1].Instructions.Add(new ActivateInstruction(11, 25));
            }

            if (!yelpSwitchtchInputLocation.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(yelpSwitchtchInputLocation, 1, 11));
                Inputs[physicalId].States[1].Instructions.Add(new ActivateInstruction(11, 26));
            }

            if (!t3SwitchInputLocation.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(t3SwitchInputLocation, 1, 11));
                Inputs[physicalId].States[1].Instructions.Add(new ActivateInstruction(11, 27));
            }

            if (!handsFreeSwitchInputLocation.Equals(Byte.MaxValue)) {
                Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(handsFreeSwitchInputLocation, 0, 11));
                // With hands-free off, manual plays tone 5 directly.
                Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(11, 5));
            }
        }

        /// <summary>
        /// Loads the default names and abbreviations for the inputs.
        /// </summary>
        public void LoadNamesAndAbbreviations() {
            Inputs[0].Name = Macro.StandbySwitch.ToString();
            Inputs[0].Abbreviation = EnumHelper.GetDescription(Macro.StandbySwitch);

            Inputs[1].Name = Macro.RadioSwitch.ToString();
            Inputs[1].Abbreviation = EnumHelper.GetDescription(Macro.RadioSwitch);

            Inputs[2].Name = Macro.HandsFree.ToString();
            Inputs[2].Abbreviation = EnumHelper.GetDescription(Macro.HandsFree);

            Inputs[3].Name = Macro.Wail.ToString();
            Inputs[3].Abbreviation = EnumHelper.GetDescription(Macro.Wail);

            Inputs[4].Name = Macro.Yelp.ToString();
            Inputs[4].Abbreviation = EnumHelper.GetDescription(Macro.Yelp);

            Inputs[5].Name = Macro.T3.ToString();
            Inputs[5].Abbreviation = EnumHelper.GetDescription(Macro.T3);

            Inputs[6].Name = Macro.Manual.ToString();
            Inputs[6].Abbreviation = EnumHelper.GetDescription(Macro.Manual);

            Inputs[7].Name = Macro.AirHorn.ToString();
            Inputs[7].Abbreviation = EnumHelper.GetDescription(Macro.AirHorn);

            Inputs[8].Name = Macro.TA_Direction.ToString();
            Inputs[8].Abbreviation = EnumHelper.GetDescription(Macro.TA_Direction);

            Inputs[9].Name = Macro.TA_Flash.ToString();
            Inputs[9].Abbreviation = EnumHelper.GetDescription(Macro.TA_Flash);

            Inputs[10].Name = Macro.AuxOne.ToString();
            Inputs[10].Abbreviation = EnumHelper.GetDescription(Macro.AuxOne);

            Inputs[11].Name = Macro.AuxTwo.ToString();
            Inputs[11].Abbreviation = EnumHelper.GetDescription(Macro.AuxTwo);

            Inputs[12].Name = nameof(Macro.LowPower);
            Inputs[12].Abbreviation = EnumHelper.GetDescription(Macro.LowPowerLightning);
        }

        /// <summary>
        /// Loads the default to the Radio_Switch macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadRadio(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.RadioSwitch.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.RadioSwitch);
            Inputs[physicalId].States[1].TurnOnOutput(26, 11);

            Byte standbyInputLocation = GetMacroLocation(Macro.StandbySwitch);
            if (!standbyInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(standbyInputLocation, 0, 11);

            Byte handsfreeInputLocation = GetMacroLocation(Macro.HandsFree);
            if (!handsfreeInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(handsfreeInputLocation, 0, 11);

            Byte wailInputLocations = GetMacroLocation(Macro.Wail);
            if (!wailInputLocations.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(wailInputLocations, 0, 11);

            Byte yelpInputLocations = GetMacroLocation(Macro.Yelp);
            if (!yelpInputLocations.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(yelpInputLocations, 0, 11);

            Byte t3InputLocations = GetMacroLocation(Macro.T3);
            if (!t3InputLocations.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(t3InputLocations, 0, 11);

            // The buffer and override inputs are cleared before the radio tone, so only tone 13
            // stays active.
            TurnOffHandsfreeBufferAndManualOverrides(physicalId);
            // The tone is added last, after every other siren input has been turned off.
            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(11, 13));
        }

        /// <summary>
        /// Loads the default instructions for Remote_Input_1.
        /// </summary>
        /// <param name="physicalId">Physical id assigned to the input.</param>
        public void LoadRemoteInput1(Byte physicalId) {
            // Remote inputs drive the same outputs as Aux One (8) and Aux Two (26).
            Inputs[physicalId].States[1].TurnOnOutput(8, 11);
        }

        /// <summary>
        /// Loads the default instructions for Remote_Input_2.
        /// </summary>
        /// <param name="physicalId">Physical id assigned to the input.</param>
        public void LoadRemoteInput2(Byte physicalId) {
            Inputs[physicalId].States[1].TurnOnOutput(26, 11);
        }

        /// <summary>
        /// Loads the default to the Push_To_Talk macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        private void LoadPushToTalk(Byte physicalId) {
            // Push to talk plays tone 14 in its active state.
            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(11, 14));
        }

        /// <summary>
        /// Loads the default to the Siren_Interrupt macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        private void LoadSirenInterrupt(Byte physicalId) {
            // Input 0 is turned off by fixed number, not through the StandbySwitch lookup.
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 0, 0));
            TurnOffSirenAndOverrides(physicalId, 1);
        }

        /// <summary>
        /// Loads the default to the Slide_Switch_Buffer macro.
        /// </summary>
        /// <param name="physicalId">Physical id assigned to the input.</param>
        /// <param name="slideOffPhysicalId">Slide switch off input physical id.</param>
        /// <param name="slideOnePhysicalId">Slide switch one input physical id.</param>
        /// <param name="slideTwoPhysicalId">Slide switch two input physical id.</param>
        /// <param name="slideThreePhysicalId">Slide switch three input physical id.</param>
        public void LoadSlideSwitchBuffer(Byte physicalId, Byte slideOffPhysicalId, Byte slideOnePhysicalId, Byte slideTwoPhysicalId, Byte slideThreePhysicalId) {
            Inputs[physicalId].Name = Abbreviation.SlideSwitch_Buffer.GetDescription();
            Inputs[physicalId].Abbreviation = GetAbbreviationText(Abbreviation.SlideSwitch_Buffer);
            Inputs[physicalId].InputMode = InputMode.MaintainedWithConstraint;
            // A HoldTime of 2 is used on both the buffer and slide off inputs.
            Inputs[physicalId].HoldTime = 2;
            // This is a jump chain in state 0: if slide one is off, the GoTo instructions go to
            // the next check; otherwise a jump skips ahead. If none of slide one, two or three is
            // on, slide off is activated. The GoTo targets 4, 22 and 9 are instruction offsets, so
            // adding or removing any instruction here changes where they land.
            Inputs[physicalId].States[0].Instructions.Add(new IfInstruction(slideOnePhysicalId, 0, 11));
            Inputs[physicalId].States[0].Instructions.Add(new GoToInstruction(4));
            Inputs[physicalId].States[0].Instructions.Add(new GoToInstruction(22));
            Inputs[physicalId].States[0].Instructions.Add(new IfInstruction(slideTwoPhysicalId, 0, 11));
            Inputs[physicalId].States[0].Instructions.Add(new GoToInstruction(4));
            Inputs[physicalId].States[0].Instructions.Add(new GoToInstruction(9));
            Inputs[physicalId].States[0].Instructions.Add(new IfInstruction(slideThreePhysicalId, 0, 11));
            Inputs[physicalId].States[0].Instructions.Add(new ActivateInstruction(11, slideOffPhysicalId));
        }

        /// <summary>
        /// Loads the default to the Slide_Switch_Off macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadSlideSwitchOff(Byte physicalId) {
            Inputs[physicalId].Name = Macro.SlideSwitchOff.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.SlideSwitchOff);
            Inputs[physicalId].InputMode = InputMode.MaintainedWithConstraint;
            Inputs[physicalId].HoldTime = 2;
            // Slide off turns off input 0 by fixed number and then every siren input.
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 0, 0));
            TurnOffSirenAndOverrides(physicalId, 1);
        }

        /// <summary>
        /// Loads the default to the Slide_Switch_One macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        /// <param name="slideBufferPhysicalId">Slide switch buffer input physical id.</param>
        public void LoadSlideSwitchOne(Byte physicalId, Byte slideBufferPhysicalId) {
            Inputs[physicalId].Name = Macro.SlideSwitchOne.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.SlideSwitchOne);
            Inputs[physicalId].InputMode = InputMode.Instantaneous;
            // Each slide position activates buffer 24 on release, so the buffer can work out which
            // position is now active.
            Inputs[physicalId].States[0].Instructions.Add(new ActivateInstruction(11, slideBufferPhysicalId));
            // The outputs add up: position one drives 16 and 26; two adds 17; three adds 18.
            Inputs[physicalId].States[1].TurnOnOutput(new Collection<int>{ 16, 26 }, 11);
        }

        /// <summary>
        /// Loads the default to the Slide_Switch_Two macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        /// <param name="slideBufferPhysicalId">Slide switch buffer input physical id.</param>
        public void LoadSlideSwitchTwo(Byte physicalId, Byte slideBufferPhysicalId) {
            Inputs[physicalId].Name = Macro.SlideSwitchTwo.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.SlideSwitchTwo);
            Inputs[physicalId].InputMode = InputMode.Instantaneous;
            Inputs[physicalId].States[0].Instructions.Add(new ActivateInstruction(11, slideBufferPhysicalId));
            Inputs[physicalId].States[1].TurnOnOutput(new Collection<int>{ 16, 17, 26 }, 11);
            // Position two turns off input 3 (wail in the default layout).
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 3, 0));
        }

        /// <summary>
        /// Loads the default to the Slide_Switch_Three macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        /// <param name="slideBufferPhysicalId">Slide switch buffer input physical id.</param>
        public void LoadSlideSwitchThree(Byte physicalId, Byte slideBufferPhysicalId) {
            Inputs[physicalId].Name = Macro.SlideSwitchThree.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.SlideSwitchThree);
            Inputs[physicalId].InputMode = InputMode.Instantaneous;
            Inputs[physicalId].States[0].Instructions.Add(new ActivateInstruction(11, slideBufferPhysicalId));
            Inputs[physicalId].States[1].TurnOnOutput(new Collection<int> { 16, 17, 18, 26 }, 11);
            // Position three turns input 3 on and turns off inputs 0, 1, 2, 4, 5, 12 and 23. These
            // are fixed numbers from the default layout, so they do not follow macros that have
            // been moved.
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 3, 1));
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 0, 0));
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 1, 0));
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 2, 0));
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 4, 0));
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 5, 0));
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 12, 0));
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, 23, 0));
        }

        /// <summary>
        /// Loads the default to the Standby macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadStandby(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.StandbySwitch.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.StandbySwitch);
            // Standby defaults to Instantaneous, which SetStandbyMute reads as not muting.
            Inputs[physicalId].InputMode = InputMode.Instantaneous;
            // Turning standby on silences every siren input and override.
            TurnOffSirenAndOverrides(physicalId, 1);
        }

        /// <summary>
        /// Loads the default to the Switch_14 macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadSwitch14(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].States[1].TurnOnOutput(19, 11);
        }

        /// <summary>
        /// Loads the default to the Switch_15 macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadSwitch15(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].States[1].TurnOnOutput(20, 11);
        }

        /// <summary>
        /// Loads the default to the Switch_16 macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadSwitch16(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].States[1].TurnOnOutput(21, 11);
        }

        /// <summary>
        /// Loads the default to the Switch_17 macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadSwitch17(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].States[1].TurnOnOutput(22, 11);
        }

        /// <summary>
        /// Loads the default to the Gunlock macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadGunlock(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.Gunlock.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.Gunlock);
            Inputs[physicalId].InputMode = InputMode.MaintainedWithConstraint;
            Inputs[physicalId].States[1].TurnOnOutput(23, 11);
        }

        /// <summary>
        /// Loads the default to the TA_Direction macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        /// <param name="lampCount">The arm's TA lamp count, 4 to 8; 0 when the arm has no TA lamps.</param>
        public void LoadTaDirection(Byte physicalId, Int32 lampCount = 8) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.TA_Direction.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.TA_Direction);

            // TA direction has four states: 1 is left, 2 is right and 3 is opposites. Each active
            // state gets its own 8-lamp bitmap, its arm instructions using the first unique TA
            // pattern, and a display update.
            Inputs[physicalId].States.Add(new CoreState(2));
            Inputs[physicalId].States.Add(new CoreState(3));
            // Without arm TA lamps the states get no arm instructions, only the GUI helper.
            if (lampCount == 0) {
                Inputs[physicalId].States[1].Instructions.Add(new GuiTaHelperInstruction(11, 8, TADirection.Left));
                return;
            }

            Collection<Byte> bitmap = TaInstructionHelper.GetBitmap(lampCount, TADirection.Left);
            Inputs[physicalId].States[1].UpdateOnInstruction(11, true, bitmap);
            Collection<InstructionBase> ol = TaInstructionHelper.GetArmTaInstructions(PatternReader.UniqueTAPatterns[0], lampCount, TADirection.Left, OutputType.LED);
            Inputs[physicalId].States[1].Instructions.AddRange(ol);
            Inputs[physicalId].States[1].UpdateTADisplay(TADirection.Left);

            bitmap = TaInstructionHelper.GetBitmap(lampCount, TADirection.Right);
            Inputs[physicalId].States[2].UpdateOnInstruction(11, true, bitmap);
            ol = TaInstructionHelper.GetArmTaInstructions(PatternReader.UniqueTAPatterns[0], lampCount, TADirection.Right, OutputType.LED);
            Inputs[physicalId].States[2].Instructions.AddRange(ol);
            Inputs[physicalId].States[2].UpdateTADisplay(TADirection.Right);

            bitmap = TaInstructionHelper.GetBitmap(lampCount, TADirection.Opposites);
            Inputs[physicalId].States[3].UpdateOnInstruction(11, true, bitmap);
            ol = TaInstructionHelper.GetArmTaInstructions(PatternReader.UniqueTAPatterns[0], lampCount, TADirection.Opposites, OutputType.LED);
            Inputs[physicalId].States[3].Instructions.AddRange(ol);
            Inputs[physicalId].States[3].UpdateTADisplay(TADirection.Opposites);

            // The GUI helper instruction is added only to state 1, after the left-direction
            // instructions. It keeps the lamp count in its upper four bits (8 lamps: 136).
            Inputs[physicalId].States[1].Instructions.Add(new GuiTaHelperInstruction(11, (Byte)(lampCount << 4 | 8), TADirection.Left));
        }

        /// <summary>
        /// Loads the default to the TA_Flash macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadTaFlash(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.TA_Flash.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.TA_Flash);
            // TA flash gets states 2 and 3 with no instructions.
            Inputs[physicalId].States.Add(new CoreState(2));
            Inputs[physicalId].States.Add(new CoreState(3));
        }

        /// <summary>
        /// Loads the TA_Flash macro with the arm's TA lamps flashing in states 1 to 3, laid out as
        /// the TA flash view lays them out, and the GUI helper that keeps the lamp count.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        /// <param name="lampCount">The arm's TA lamp count, 4 to 8; 0 when the arm has no TA lamps.</param>
        public void LoadTaFlash(Byte physicalId, Int32 lampCount) {
            LoadTaFlash(physicalId);
            if (lampCount != 0) {
                Inputs[physicalId].States[1].UpdateOnInstruction(11, false, true, TaInstructionHelper.GetBitmap(lampCount, TADirection.Forward));
                Inputs[physicalId].States[1].Instructions.AddRange(TaInstructionHelper.GetArmTaFlashInstructionsForStateOne(lampCount, OutputType.LED));
                Inputs[physicalId].States[2].UpdateOnInstruction(11, false, true, TaInstructionHelper.GetBitmap(lampCount, TADirection.Forward));
                Inputs[physicalId].States[2].Instructions.AddRange(TaInstructionHelper.GetArmTaFlashInstructionsForStateTwo(lampCount, OutputType.LED));
                Inputs[physicalId].States[3].UpdateOnInstruction(11, false, true, TaInstructionHelper.GetBitmap(lampCount, TADirection.Forward));
                Inputs[physicalId].States[3].Instructions.AddRange(TaInstructionHelper.GetArmTaFlashInstructionsForStateThree(lampCount, OutputType.LED));
            }

            Inputs[physicalId].States[1].Instructions.Add(new GuiTaHelperInstruction(11, (Byte)(lampCount << 4 | 8)));
        }

        /// <summary>
        /// Loads the default to the T3 macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadT3(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.T3.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.T3);
            // Releasing T3 clears its override input 27.
            Inputs[physicalId].States[0].Instructions.Add(new SetInstruction(11, 27, 0));
            Inputs[physicalId].States[1].TurnOnOutput(26, 11);

            Byte standbyInputLocation = GetMacroLocation(Macro.StandbySwitch);
            if (!standbyInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(standbyInputLocation, 0, 11);

            Byte radioSwitchInputLocation = GetMacroLocation(Macro.RadioSwitch);
            if (!radioSwitchInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(radioSwitchInputLocation, 0, 11);

            Byte handsfreeInputLocation = GetMacroLocation(Macro.HandsFree);
            if (!handsfreeInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(handsfreeInputLocation, 0, 11);

            Byte wailInputLocations = GetMacroLocation(Macro.Wail);
            if (!wailInputLocations.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(wailInputLocations, 0, 11);

            Byte yelpInputLocations = GetMacroLocation(Macro.Yelp);
            if (!yelpInputLocations.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(yelpInputLocations, 0, 11);

            TurnOffHandsfreeBufferAndManualOverrides(physicalId);
            // Tone 10 is added last, after the other siren inputs and overrides are turned off.
            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(11, 10));
        }

        /// <summary>
        /// Loads the default to the T3_Override macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadT3Override(Byte physicalId) {
            Inputs[physicalId].Name = Abbreviation.T3_O.GetDescription();
            Inputs[physicalId].Abbreviation = Abbreviation.T3_O.ToString();
            // The T3 override uses override tone 1, unlike the wail and yelp overrides, which use
            // regular tones.
            Inputs[physicalId].States[1].Instructions.Add(new OverrideToneInstruction(11, 1));
        }

        /// <summary>
        /// Loads the default to the Wail macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadWail(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.Wail.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.Wail);
            // Releasing wail clears its override input 25.
            Inputs[physicalId].States[0].Instructions.Add(new SetInstruction(11, 25, 0));
            Inputs[physicalId].States[1].TurnOnOutput(26, 11);

            Byte standbyInputLocation = GetMacroLocation(Macro.StandbySwitch);
            if (!standbyInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(standbyInputLocation, 0, 11);

            Byte radioSwitchInputLocation = GetMacroLocation(Macro.RadioSwitch);
            if (!radioSwitchInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(radioSwitchInputLocation, 0, 11);

            Byte handsfreeInputLocation = GetMacroLocation(Macro.HandsFree);
            if (!handsfreeInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(handsfreeInputLocation, 0, 11);

            Byte yelpInputLocations = GetMacroLocation(Macro.Yelp);
            if (!yelpInputLocations.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(yelpInputLocations, 0, 11);

            Byte t3InputLocations = GetMacroLocation(Macro.T3);
            if (!t3InputLocations.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(t3InputLocations, 0, 11);

            TurnOffHandsfreeBufferAndManualOverrides(physicalId);
            // Wail plays tone 11, the same number as handsfree buffer state 1.
            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(11, 11));
        }

        /// <summary>
        /// Loads the default to the Wail_Override macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        private void LoadWailOverride(Byte physicalId) {
            Inputs[physicalId].Name = Abbreviation.Wail_O.GetDescription();
            Inputs[physicalId].Abbreviation = GetAbbreviationText(Abbreviation.Wail_O);
            // The wail override plays tone 12.
            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(11, 12));
        }

        /// <summary>
        /// Loads the default to the Yelp macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        public void LoadYelp(Byte physicalId) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.Yelp.ToString();
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.Yelp);
            // Releasing yelp clears its override input 26.
            Inputs[physicalId].States[0].Instructions.Add(new SetInstruction(11, 26, 0));
            Inputs[physicalId].States[1].TurnOnOutput(26, 11);

            Byte standbyInputLocation = GetMacroLocation(Macro.StandbySwitch);
            if (!standbyInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(standbyInputLocation, 0, 11);

            Byte radioSwitchInputLocation = GetMacroLocation(Macro.RadioSwitch);
            if (!radioSwitchInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(radioSwitchInputLocation, 0, 11);

            Byte handsfreeInputLocation = GetMacroLocation(Macro.HandsFree);
            if (!handsfreeInputLocation.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(handsfreeInputLocation, 0, 11);

            Byte wailInputLocations = GetMacroLocation(Macro.Wail);
            if (!wailInputLocations.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(wailInputLocations, 0, 11);

            Byte t3InputLocations = GetMacroLocation(Macro.T3);
            if (!t3InputLocations.Equals(Byte.MaxValue))
                Inputs[physicalId].States[1].AddSetInstruction(t3InputLocations, 0, 11);

            TurnOffHandsfreeBufferAndManualOverrides(physicalId);
            // Yelp plays tone 12, the same number as the wail override.
            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(11, 12));
        }

        /// <summary>
        /// Loads the default to the Yelp_Override macro.
        /// </summary>
        /// <param name="physicalId"><see cref="Byte"/> that identifies the physical input to load defaults into.</param>
        private void LoadYelpOverride(Byte physicalId) {
            Inputs[physicalId].Name = Abbreviation.Yelp_O.GetDescription();
            Inputs[physicalId].Abbreviation = GetAbbreviationText(Abbreviation.Yelp_O);
            // The yelp override plays tone 10.
            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(11, 10));
        }

        /// <summary>
        /// Loads an input with a macro's name and abbreviation and no instructions of its own.
        /// </summary>
        private void LoadNamedDefault(Byte physicalId, Macro macro, String name) {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = name;
            Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(macro);
        }

        public void LoadParkKill(Byte physicalId) {
            LoadNamedDefault(physicalId, Macro.ParkKill, Macro.ParkKill.ToString());
        }

        /// <summary>
        /// The knob slide switch head's park kill: the same input as LoadParkKill.
        /// </summary>
        public void LoadKnobSlideSwitchParkKillOffInstructions(Byte physicalId) {
            LoadParkKill(physicalId);
        }

        public void LoadT1(Byte physicalId) {
            LoadNamedDefault(physicalId, Macro.T1, Macro.T1.ToString());
        }

        public void LoadT2(Byte physicalId) {
            LoadNamedDefault(physicalId, Macro.T2, Macro.T2.ToString());
        }

        public void LoadVirtualSlideOne(Byte physicalId) {
            LoadNamedDefault(physicalId, Macro.VirtualSlideOne, Macro.VirtualSlideOne.ToString());
        }

        public void LoadVirtualSlideTwo(Byte physicalId) {
            LoadNamedDefault(physicalId, Macro.VirtualSlideTwo, Macro.VirtualSlideTwo.ToString());
        }

        public void LoadVirtualSlideThree(Byte physicalId) {
            LoadNamedDefault(physicalId, Macro.VirtualSlideThree, "Virtual Slide 3");
        }

        public void LoadBacklightAlrano(Byte physicalId) {
            LoadNamedDefault(physicalId, Macro.BacklightSwitch, Macro.BacklightSwitch.ToString());
        }

        public void LoadBackLightIntensitySwitch(Byte physicalId) {
            LoadNamedDefault(physicalId, Macro.BackLightIntensitySwitch, "BL Intensity");
        }

        /// <summary>
        /// Loads the knob slide switch's TA direction left (driver rear) position; the arm's lamps
        /// sweep left in state 1 as LoadTaDirection lays them out.
        /// </summary>
        public void LoadKnobSlideSwitchTaDirectionLeft(Byte physicalId, Int32 lampCount) {
            LoadNamedDefault(physicalId, Macro.RotarySwitchTADriverRear, "TA Driver Rear");
            LoadKnobSlideSwitchTaState(physicalId, lampCount, TADirection.Left);
        }

        /// <summary>
        /// Loads the knob slide switch's TA direction right (driver front) position.
        /// </summary>
        public void LoadKnobSlideSwitchTaDirectionRight(Byte physicalId, Int32 lampCount) {
            LoadNamedDefault(physicalId, Macro.RotarySwitchTADriverFront, "TA Driver Front");
            LoadKnobSlideSwitchTaState(physicalId, lampCount, TADirection.Right);
        }

        /// <summary>
        /// Loads the knob slide switch's TA split position (both directions).
        /// </summary>
        public void LoadKnobSlideSwitchTaSplitMacro(Byte physicalId, Int32 lampCount) {
            LoadNamedDefault(physicalId, Macro.RotaryBarTASplitOnly, "TA Split Only");
            LoadKnobSlideSwitchTaState(physicalId, lampCount, TADirection.Both);
        }

        private void LoadKnobSlideSwitchTaState(Byte physicalId, Int32 lampCount, TADirection direction) {
            if (lampCount != 0) {
                Inputs[physicalId].States[1].UpdateOnInstruction(11, true, TaInstructionHelper.GetBitmap(lampCount, direction));
                Inputs[physicalId].States[1].Instructions.AddRange(TaInstructionHelper.GetArmTaInstructions(PatternReader.UniqueTAPatterns[0], lampCount, direction, OutputType.LED));
                Inputs[physicalId].States[1].UpdateTADisplay(direction);
            }

            Inputs[physicalId].States[1].Instructions.Add(new GuiTaHelperInstruction(11, (Byte)(lampCount << 4 | 8), direction));
        }

        /// <summary>
        /// Turning the first input on turns the second one off: the knob slide switch's TA
        /// positions exclude each other.
        /// </summary>
        public void AddKnobSlideSwitchTaSplitMacroReference(Byte physicalId, Byte referencedPhysicalId) {
            Inputs[physicalId].States[1].AddSetInstruction(referencedPhysicalId, 0, 11);
        }

        /// <summary>
        /// Removes the set-off instructions AddKnobSlideSwitchTaSplitMacroReference gave the knob
        /// slide switch's TA direction inputs.
        /// </summary>
        public void RemoveComplimentaryTaSplitOffInstructions() {
            foreach (Byte location in new[] { GetMacroLocation(Macro.RotarySwitchTADriverRear), GetMacroLocation(Macro.RotarySwitchTADriverFront) }.Where(location => location != Byte.MaxValue)) {
                foreach (SetInstruction instruction in Inputs[location].States[1].Instructions.OfType<SetInstruction>().Where(instruction => instruction.StateNumber == 0).ToList()) {
                    Inputs[location].States[1].Instructions.Remove(instruction);
                }
            }
        }

        /// <summary>
        /// Removes the lightbar's instructions from the TA direction and TA flash inputs only.
        /// </summary>
        public void ClearLightbarInstructionsOnTaDirectionAndTaFlashInputs() {
            foreach (Byte location in new[] { GetMacroLocation(Macro.TaDirection), GetMacroLocation(Macro.TaFlash) }.Where(location => location != Byte.MaxValue)) {
                foreach (CoreState state in Inputs[location].States) {
                    foreach (InstructionBase instruction in state.Instructions.Where(instruction => instruction.DeviceId == Lightbar.DeviceId).ToList()) {
                        state.Instructions.Remove(instruction);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Adds instructions for new Macro reference for on actions.
        /// </summary>
        /// <param name="macro"><see cref="Macro" /> type of which to get the location.</param>
        /// <param name="location">Location of input to reference on activation.</param>
        /// <returns>Returns <see cref="Collection{T}"/> type containing the physical Id's of inputs that logic cannot be
        /// applied to and should be removed from the new Macro</returns>
        public Collection<Byte> AddNewMacroReferenceInstructions(Macro macro, Byte location) {
            // Collects the locations of inputs that may have gained instructions pointing at the
            // new location.
            Collection<Byte> recentlyModifiedInputs = new Collection<Byte>();

            Byte airhornLocation = GetMacroLocation(Macro.AirHorn);
            Byte handsFreeLocation = GetMacroLocation(Macro.HandsFree);
            Byte hornRingLocation = GetMacroLocation(Macro.HornRing);
            // Input 55 is the analog Leds5 input made by CreateInputs; it is used by fixed
            // location, not found through GetMacroLocation.
            Byte lightningSensorLocation = 55;
            Byte manualLocation = GetMacroLocation(Macro.Manual);
            Byte radioLocation = GetMacroLocation(Macro.RadioSwitch);
            Byte sirenInterruptLocation = GetMacroLocation(Macro.SirenInterrupt);
            Byte slideSwitchOffLocation = GetMacroLocation(Macro.SlideSwitchOff);
            Byte slideSwitchThreeLocation = GetMacroLocation(Macro.SlideSwitchThree);
            Byte standbyLocation = GetMacroLocation(Macro.StandbySwitch);
            Byte t3Location = GetMacroLocation(Macro.T3);
            Byte wailLocation = GetMacroLocation(Macro.Wail);
            Byte yelpLocation = GetMacroLocation(Macro.Yelp);

            // Every new siren-related macro gets a Set-to-off from each input that must silence it
            // (standby, interrupt, slide off, the other tones). Horn ring and manual gain
            // If/Activate pairs that route to the matching override or buffer input, 23 and 25 to
            // 27.
            switch (macro) {
                case Macro.AirHorn:
                case Macro.HandsFree:
                    if (!hornRingLocation.Equals(Byte.MaxValue)) {
                        Inputs[hornRingLocation].States[1].AddIfInstruction(location, 0);
                        Inputs[hornRingLocation].States[1].AddOverrideToneInstruction(1, 11);
                        Inputs[hornRingLocation].States[1].AddIfInstruction(location, 1);
                        Inputs[hornRingLocation].States[1].AddActivateInstruction(23, 11);
                    }
                    if (!manualLocation.Equals(Byte.MaxValue)) {
                        Inputs[manualLocation].States[1].AddIfInstruction(location, 0);
                        Inputs[manualLocation].States[1].AddOverrideToneInstruction(5, 11);
                        Inputs[manualLocation].States[1].AddSetInstruction(location, 1, 11);
                        Inputs[manualLocation].States[1].AddActivateInstruction(23, 11);
                    }
                    if (!radioLocation.Equals(Byte.MaxValue)) {
                        Inputs[radioLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    // The siren interrupt, slide switch off and slide switch three locations are
                    // skipped when any of these macros is absent and the lookup returns 255.
                    if (!sirenInterruptLocation.Equals(Byte.MaxValue))
                        Inputs[sirenInterruptLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!slideSwitchOffLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchOffLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!slideSwitchThreeLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchThreeLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!standbyLocation.Equals(Byte.MaxValue)) {
                        Inputs[standbyLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!t3Location.Equals(Byte.MaxValue)) {
                        Inputs[t3Location].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!wailLocation.Equals(Byte.MaxValue)) {
                        Inputs[wailLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!yelpLocation.Equals(Byte.MaxValue)) {
                        Inputs[yelpLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    break;
                case Macro.LowPowerLightning:
                    // The light-sensor Sets are added only while input 55 still has the Leds5
                    // abbreviation; LoadLightbarLightSensor gives that input the same reversed
                    // pair, with state 0 turning low power on and state 1 turning it off.
                    if (Inputs[lightningSensorLocation].Abbreviation == Abbreviation.Leds5.ToString()) {
                        Inputs[lightningSensorLocation].States[0].AddSetInstruction(location, 1, 11);
                        Inputs[lightningSensorLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!slideSwitchThreeLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchThreeLocation].States[1].AddSetInstruction(location, 0, 11);
                    break;
                case Macro.Manual:
                    if (!sirenInterruptLocation.Equals(Byte.MaxValue))
                        Inputs[sirenInterruptLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!slideSwitchOffLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchOffLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!standbyLocation.Equals(Byte.MaxValue)) {
                        Inputs[standbyLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    break;
                case Macro.RadioSwitch:
                    if (!handsFreeLocation.Equals(Byte.MaxValue)) {
                        Inputs[handsFreeLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!sirenInterruptLocation.Equals(Byte.MaxValue))
                        Inputs[sirenInterruptLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!slideSwitchOffLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchOffLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!slideSwitchThreeLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchThreeLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!standbyLocation.Equals(Byte.MaxValue)) {
                        Inputs[standbyLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!t3Location.Equals(Byte.MaxValue)) {
                        Inputs[t3Location].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!wailLocation.Equals(Byte.MaxValue)) {
                        Inputs[wailLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!yelpLocation.Equals(Byte.MaxValue)) {
                        Inputs[yelpLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    break;
                case Macro.StandbySwitch:
                    if (!airhornLocation.Equals(Byte.MaxValue)) {
                        Inputs[airhornLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!handsFreeLocation.Equals(Byte.MaxValue)) {
                        Inputs[handsFreeLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!manualLocation.Equals(Byte.MaxValue)) {
                        Inputs[manualLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!radioLocation.Equals(Byte.MaxValue)) {
                        Inputs[radioLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!slideSwitchThreeLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchThreeLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!t3Location.Equals(Byte.MaxValue)) {
                        Inputs[t3Location].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!wailLocation.Equals(Byte.MaxValue)) {
                        Inputs[wailLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!yelpLocation.Equals(Byte.MaxValue)) {
                        Inputs[yelpLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    break;
                case Macro.T3:
                    if (!handsFreeLocation.Equals(Byte.MaxValue)) {
                        Inputs[handsFreeLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!hornRingLocation.Equals(Byte.MaxValue)) {
                        // State 0 of horn ring and manual releases input 27 (the T3 override) when
                        // the button is let go, just as LoadHornRing and LoadManual do when T3
                        // exists.
                        Inputs[hornRingLocation].States[0].AddSetInstruction(27, 0, 11);
                        Inputs[hornRingLocation].States[1].AddIfInstruction(location, 1);
                        Inputs[hornRingLocation].States[1].AddActivateInstruction(27, 11);
                    }
                    if (!manualLocation.Equals(Byte.MaxValue)) {
                        Inputs[manualLocation].States[0].AddSetInstruction(27, 0, 11);
                        Inputs[manualLocation].States[1].AddSetInstruction(location, 1, 11);
                        Inputs[manualLocation].States[1].AddActivateInstruction(27, 11);
                    }
                    if (!radioLocation.Equals(Byte.MaxValue)) {
                        Inputs[radioLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!sirenInterruptLocation.Equals(Byte.MaxValue))
                        Inputs[sirenInterruptLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!slideSwitchOffLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchOffLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!slideSwitchThreeLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchThreeLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!standbyLocation.Equals(Byte.MaxValue)) {
                        Inputs[standbyLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!wailLocation.Equals(Byte.MaxValue)) {
                        Inputs[wailLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!yelpLocation.Equals(Byte.MaxValue)) {
                        Inputs[yelpLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    break;
                case Macro.Wail:
                    if (!handsFreeLocation.Equals(Byte.MaxValue)) {
                        Inputs[handsFreeLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!hornRingLocation.Equals(Byte.MaxValue)) {
                        Inputs[hornRingLocation].States[1].AddIfInstruction(location, 1);
                        Inputs[hornRingLocation].States[1].AddActivateInstruction(25, 11);
                    }
                    if (!manualLocation.Equals(Byte.MaxValue)) {
                        Inputs[manualLocation].States[1].AddSetInstruction(location, 1, 11);
                        Inputs[manualLocation].States[1].AddActivateInstruction(25, 11);
                    }
                    if (!radioLocation.Equals(Byte.MaxValue)) {
                        Inputs[radioLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!sirenInterruptLocation.Equals(Byte.MaxValue))
                        Inputs[sirenInterruptLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!slideSwitchOffLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchOffLocation].States[1].AddSetInstruction(location, 0, 11);
                    // Unlike the other tones, wail is turned on (state 1) by slide switch three
                    // rather than off, matching LoadSlideSwitchThree's Set of input 3 to state 1.
                    if (!slideSwitchThreeLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchThreeLocation].States[1].AddSetInstruction(location, 1, 11);
                    if (!standbyLocation.Equals(Byte.MaxValue)) {
                        Inputs[standbyLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!t3Location.Equals(Byte.MaxValue)) {
                        Inputs[t3Location].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!yelpLocation.Equals(Byte.MaxValue)) {
                        Inputs[yelpLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    break;
                case Macro.Yelp:
                    if (!handsFreeLocation.Equals(Byte.MaxValue)) {
                        Inputs[handsFreeLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!hornRingLocation.Equals(Byte.MaxValue)) {
                        Inputs[hornRingLocation].States[1].AddIfInstruction(location, 1);
                        Inputs[hornRingLocation].States[1].AddActivateInstruction(26, 11);
                    }
                    if (!manualLocation.Equals(Byte.MaxValue)) {
                        Inputs[manualLocation].States[1].AddSetInstruction(location, 1, 11);
                        Inputs[manualLocation].States[1].AddActivateInstruction(26, 11);
                    }
                    if (!radioLocation.Equals(Byte.MaxValue)) {
                        Inputs[radioLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!sirenInterruptLocation.Equals(Byte.MaxValue))
                        Inputs[sirenInterruptLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!slideSwitchOffLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchOffLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!slideSwitchThreeLocation.Equals(Byte.MaxValue))
                        Inputs[slideSwitchThreeLocation].States[1].AddSetInstruction(location, 0, 11);
                    if (!standbyLocation.Equals(Byte.MaxValue)) {
                        Inputs[standbyLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!t3Location.Equals(Byte.MaxValue)) {
                        Inputs[t3Location].States[1].AddSetInstruction(location, 0, 11);
                    }
                    if (!wailLocation.Equals(Byte.MaxValue)) {
                        Inputs[wailLocation].States[1].AddSetInstruction(location, 0, 11);
                    }
                    break;
                // A macro with no cross-references returns an empty collection, so callers treat
                // it as touching no other input.
                default:
                    return recentlyModifiedInputs;
            }

            // The list holds every looked-up location whatever branch ran, including 255 for
            // absent macros and the fixed 55, so it may contain Byte.MaxValue and duplicates.
            recentlyModifiedInputs.Add(airhornLocation);
            recentlyModifiedInputs.Add(handsFreeLocation);
            recentlyModifiedInputs.Add(hornRingLocation);
            recentlyModifiedInputs.Add(lightningSensorLocation);
            recentlyModifiedInputs.Add(manualLocation);
            recentlyModifiedInputs.Add(radioLocation);
            recentlyModifiedInputs.Add(sirenInterruptLocation);
            recentlyModifiedInputs.Add(slideSwitchOffLocation);
            recentlyModifiedInputs.Add(slideSwitchThreeLocation);
            recentlyModifiedInputs.Add(standbyLocation);
            recentlyModifiedInputs.Add(t3Location);
            recentlyModifiedInputs.Add(wailLocation);
            recentlyModifiedInputs.Add(yelpLocation);

            return recentlyModifiedInputs;
        }

        /// <summary>
        /// Removes any references of the specified location in instructions and if instructions.
        /// </summary>
        /// <param name="location">Location of input to reference on activation.</param>
        /// <returns>Returns <see cref="Collection{T}"/> type containing the physical Id's of inputs that logic have been
        /// removed from and should be rebuilt before being sent to the CenCom Controller.</returns>
        public Collection<Byte> RemoveReferencedInstructions(Byte location) {
            Collection<Byte> modifiedInputs = new Collection<Byte>();

            foreach (CoreInput input in Inputs) {
                foreach (CoreState state in input.States) {
                    // The matches are copied to a list with ToList before anything is removed, so
                    // state.Instructions is never changed while the query is still reading it.
                    List<IfInstruction> ifInstructrions =
                        state.Instructions.OfType<IfInstruction>().Where(
                            instruction => instruction.DeviceId == (byte)DeviceId.CenCom && instruction.InputNumber == location).ToList();
                    if (ifInstructrions.Count() > 0) {
                        foreach (IfInstruction instructionToRemove in ifInstructrions) {
                            Int32 indexOfIfInstruction = state.Instructions.IndexOf(instructionToRemove);
                            // An If instruction guards the instruction right after it, so that
                            // following instruction is removed together with the If; otherwise the
                            // guarded action would become unconditional. The bounds check covers
                            // an If that is last in its state, where nothing follows to remove.
                            if (indexOfIfInstruction + 1 < state.Instructions.Count)
                                state.Instructions.RemoveAt(indexOfIfInstruction + 1);
                            // The If is removed after its successor, so the successor's index is
                            // read before the If's own removal shifts the list.
                            state.Instructions.Remove(instructionToRemove);
                        }
                        // Each input is listed at most once, however many of its states or
                        // instructions changed.
                        if (!modifiedInputs.Contains(input.PhysicalId))
                            modifiedInputs.Add(input.PhysicalId);
                    }
                    List<SetInstruction> setInstructrions =
                        state.Instructions.OfType<SetInstruction>().Where(
                            instruction => instruction.DeviceId == (byte)DeviceId.CenCom && instruction.InputNumber == location).ToList();
                    if (setInstructrions.Count() > 0) {
                        foreach (SetInstruction instructionToRemove in setInstructrions) {
                            // Removal goes through RemoveSetInstruction by input and state, not by
                            // instance, so every Set with that same pair in this state is
                            // affected.
                            state.RemoveSetInstruction(instructionToRemove.InputNumber, instructionToRemove.StateNumber);
                        }
                        if (!modifiedInputs.Contains(input.PhysicalId))
                            modifiedInputs.Add(input.PhysicalId);
                    }
                    List<ActivateInstruction> activateInstructions =
                        state.Instructions.OfType<ActivateInstruction>().Where(
                            instruction => instruction.DeviceId == (byte)DeviceId.CenCom && instruction.InputNumber == location).ToList();
                    if (activateInstructions.Count() > 0) {
                        foreach (ActivateInstruction instructionToRemove in activateInstructions) {
                            state.RemoveActivateInstruction(instructionToRemove.InputNumber);
                        }
                        if (!modifiedInputs.Contains(input.PhysicalId))
                            modifiedInputs.Add(input.PhysicalId);
                    }
                }
            }

            return modifiedInputs;
        }

        /// <summary>
        /// Removes any references of the specified location, as RemoveReferencedInstructions(location) does.
        /// </summary>
        /// <param name="location">Location of input to reference on activation.</param>
        /// <param name="isNewMacro">Whether the macro held no other location before; the references go either way.</param>
        public Collection<Byte> RemoveReferencedInstructions(Byte location, Boolean isNewMacro) {
            return RemoveReferencedInstructions(location);
        }

        /// <summary>
        /// Identifies references pointing the the old location and updates them accordingly.
        /// </summary>
        /// <param name="oldLocation">Old location to be updated.</param>
        /// <param name="newLocation">New location to be updated to.</param>
        /// <returns></returns>
        public Collection<Byte> UpdateReferencedInstructions(Byte oldLocation, Byte newLocation) {
            Collection<Byte> modifiedInputs = new Collection<Byte>();

            foreach (CoreInput input in Inputs) {
                foreach (CoreState state in input.States) {
                    List<IfInstruction> ifInstructions =
                        state.Instructions.OfType<IfInstruction>().Where(
                            instruction => instruction.DeviceId == (byte)DeviceId.CenCom && instruction.InputNumber == oldLocation).ToList();
                    if (ifInstructions.Count() > 0) {
                        foreach (IfInstruction instruction in ifInstructions) {
                            // References are retargeted in place, keeping their state numbers, so
                            // If/Set/Activate pairs keep their order and meaning.
                            instruction.SetParameters(newLocation, instruction.StateNumber);
                        }
                        if (!modifiedInputs.Contains(input.PhysicalId))
                            modifiedInputs.Add(input.PhysicalId);
                    }
                    List<SetInstruction> setInstructions =
                        state.Instructions.OfType<SetInstruction>().Where(
                            instruction => instruction.DeviceId == (byte)DeviceId.CenCom && instruction.InputNumber == oldLocation).ToList();
                    if (setInstructions.Count() > 0) {
                        foreach (SetInstruction instruction in setInstructions) {
                            instruction.SetParameters(newLocation, instruction.StateNumber);
                        }
                        if (!modifiedInputs.Contains(input.PhysicalId))
                            modifiedInputs.Add(input.PhysicalId);
                    }
                    List<ActivateInstruction> activateInstructions =
                        state.Instructions.OfType<ActivateInstruction>().Where(
                            instruction => instruction.DeviceId == (byte)DeviceId.CenCom && instruction.InputNumber == oldLocation).ToList();
                    if (activateInstructions.Count() > 0) {
                        foreach (ActivateInstruction instruction in activateInstructions) {
                            instruction.SetParameters(newLocation);
                        }
                        if (!modifiedInputs.Contains(input.PhysicalId))
                            modifiedInputs.Add(input.PhysicalId);
                    }
                }
            }

            return modifiedInputs;
        }

        /// <summary>
        /// Adds If constraints to all tone instructions.
        /// </summary>
        /// <param name="physicalId">Physical id of the input the standby mute is assigned to.</param>
        /// <param name="standbyLocation">Location of the standby mute switch.</param>
        private void AddStandbyMuteIfConstraints(Byte physicalId, Byte standbyLocation) {
            Byte handsFreeLocation = GetMacroLocation(Macro.HandsFree);

            List<Byte> toneInstructions = (from input in Inputs
                                           from instruction in input.States[1].Instructions.OfType<ToneInstruction>()
                                           select input.PhysicalId).ToList();
            List<Byte> overrideInstructions = (from input in Inputs
                                               from instruction in input.States[1].Instructions.OfType<OverrideToneInstruction>()
                                               select input.PhysicalId).ToList();
            toneInstructions.AddRange(overrideInstructions);
            // The hands-free input counts as a siren input even though it carries no tone
            // instruction itself, matching the special case in HasToneInstruction.
            if (!handsFreeLocation.Equals(Byte.MaxValue))
                toneInstructions.Add(handsFreeLocation);

            // Only Set instructions that drive a siren input into state 1 (on) are guarded; Sets
            // that turn inputs off are left as they are, so siren-off actions still run while
            // standby is active.
            List<SetInstruction> setInstructions =
                Inputs[physicalId].States[1].Instructions.OfType<SetInstruction>().Where(
                    instruction => toneInstructions.Contains(instruction.InputNumber) && instruction.StateNumber == 1).ToList();
            // Each If is inserted at the current index of its Set instruction, so the Set shifts
            // down by one and the If ends up guarding it. The index is looked up again on each
            // pass because earlier inserts move later Sets.
            foreach (SetInstruction setInstruction in setInstructions) {
                Int32 setInstructionIndex = Inputs[physicalId].States[1].Instructions.IndexOf(setInstruction);
                // A negative index means the Set is no longer in the list, and then no If is
                // inserted for it.
                if (setInstructionIndex >= 0)
                    Inputs[physicalId].States[1].Instructions.Insert(setInstructionIndex, new IfInstruction(standbyLocation, 0, 11));
            }

            // The state then also turns the standby input off, but only when at least one guarded
            // Set exists, so an input with no siren references gains no standby instruction.
            if (setInstructions.Count() > 0) {
                Inputs[physicalId].States[1].AddSetInstruction(standbyLocation, 0, 11);
            }
        }

        /// <summary>
        /// Adds instructions for the standby mute switch to mute the siren when it is in it's active state.
        /// </summary>
        public void AddStandbyMuteInstructions() {
            Byte standbyLocation = GetMacroLocation(Macro.StandbySwitch);
            if (standbyLocation.Equals(Byte.MaxValue))
                return;

            // In Maintained mode the standby input keeps its active state, so the If guards added
            // below can read that state. State 0 is given the siren-off Sets, so releasing standby
            // also turns off every siren input.
            Inputs[standbyLocation].InputMode = InputMode.Maintained;
            TurnOffSirenAndOverrides(standbyLocation, 0);

            // The three inputs fixed by LoadDefaultInstructions as slide switch one, two and three
            // (20, 21, 22) get standby guards. If those inputs are moved, these literals no longer
            // point at the slide switches.
            AddStandbyMuteIfConstraints(20, standbyLocation);
            AddStandbyMuteIfConstraints(21, standbyLocation);
            AddStandbyMuteIfConstraints(22, standbyLocation);
        }

        /// <summary>
        /// Removes all dependant instructions for ins and if constraints.
        /// </summary>
        /// <param name="physicalId">Physical id of the input the standby mute is assigned to.</param>
        /// <param name="standbyLocation">Location of the standby mute switch.</param>
        private void RemoveStandbyMuteIfConstraints(Byte physicalId, Byte standbyLocation) {
            IEnumerable<IfInstruction> ifInstructions = Inputs[physicalId].States[1].Instructions.OfType<IfInstruction>();
            List<IfInstruction> ifsToRemove = ifInstructions.Where(instruction => instruction.InputNumber == standbyLocation && instruction.StateNumber == 0).ToList();
            foreach (IfInstruction instructionToRemove in ifsToRemove) {
                Inputs[physicalId].States[1].Instructions.Remove(instructionToRemove);
            }
        }

        /// <summary>
        /// Removes all dependant instructions for the standby mute switch has been set to momentary.
        /// </summary>
        public void RemoveStandbyMuteInstructions() {
            // Handle removal of If instructions and reset then clear state zero instructions.
            Byte standbyLocation = GetMacroLocation(Macro.StandbySwitch);
            if (standbyLocation.Equals(Byte.MaxValue))
                return;

            // This goes back to Instantaneous, the mode SetStandbyMute reads as "not muting".
            // State 0 is cleared because it holds only the siren-off Sets added by
            // AddStandbyMuteInstructions.
            Inputs[standbyLocation].InputMode = InputMode.Instantaneous;
            Inputs[standbyLocation].States[0].Instructions.Clear();
            // Only Ifs that test the standby input for state 0 are removed, which are the guards
            // AddStandbyMuteIfConstraints inserts. Ifs on any other input or state remain.
            RemoveStandbyMuteIfConstraints(20, standbyLocation);
            RemoveStandbyMuteIfConstraints(21, standbyLocation);
            RemoveStandbyMuteIfConstraints(22, standbyLocation);
            // Only the Set instructions that turn standby off are removed from slide switch inputs
            // 20 and 21.
            Inputs[20].States[1].RemoveSetInstruction(standbyLocation, 0);
            Inputs[21].States[1].RemoveSetInstruction(standbyLocation, 0);
        }

        /// <summary>
        /// Sets whether a standby input controls the activation of siren with the data loaded from the controller.
        /// </summary>
        internal void SetStandbyMute() {
            Byte standbyLocation = GetMacroLocation(Macro.StandbySwitch);
            if (!standbyLocation.Equals(Byte.MaxValue))
                StandbyMute = Inputs[standbyLocation].InputMode != InputMode.Instantaneous;
            else
                StandbyMute = false;
        }
        #endregion

        #region Inherited Methods
        /// <summary>
        /// Builds the CanTable{CenComGuiTable} configurations table.
        /// </summary>
        /// <param name="byteOrder">Indicates the byte order in which the data is built.</param>
        /// <param name="updateCrc">Indicator to update the <see cref="Controllers.Controller.CurrentCrc"/>.</param>
        /// <param name="updateSoftwareVersion">Indicator to update the software version.</param>
        /// <returns>A collection of bytes that make up the table.</returns>
        public override Collection<Byte> Build(ByteOrder byteOrder, Boolean updateCrc, Boolean updateSoftwareVersion) {
            // The table is built fresh on every call.
            ConfigurationTable<CenComGuiTable> table = GetConfigurationTable(byteOrder);
            Collection<Byte> returnValue = table.Bytes(byteOrder);
            // The checksum is read only after Bytes has run, because Bytes fills in the header.
            if (updateCrc)
                CurrentCrc = table.Header.Checksum;
            return returnValue;
        }

        /// <summary>
        /// Builds a collection of priority bytes for this type of controller.
        /// </summary>
        /// <returns>Returns a collection of priority bytes.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        protected override Collection<Byte> BuildPriorityTable() {
            Collection<Byte> returnValue = new Collection<Byte>();

            // Each priority name is inserted at the front, so the last matching entry in
            // _priorities ends up first. A name matched by zero or several inputs is skipped.
            foreach (String priority in _priorities) {
                IEnumerable<Byte> physicalIds = from input in Inputs
                                                where input.Abbreviation.Equals(priority)
                                                select input.PhysicalId;
                if (physicalIds.Count() == 1)
                    returnValue.Insert(0, physicalIds.ElementAt(0));
            }

            // Inputs whose abbreviation the list does not hold (macros and default names it
            // predates) follow at the lowest priority, in physical id order.
            foreach (CoreInput input in Inputs.Where(input => !_priorities.Contains(input.Abbreviation)))
                returnValue.Add(input.PhysicalId);

            // Every listed abbreviation must be held by one input at most. Otherwise the table
            // length differs from Inputs.Count and building fails; for example, two inputs with
            // the same abbreviation make the count one short.
            if (returnValue.Count != Inputs.Count)
                throw new ArgumentOutOfRangeException(Controllers.Properties.Strings.PrioritiesCountParameter, Controllers.Properties.Strings.PrioritiesCountErrorMessage);

            return returnValue;
        }

        /// <summary>
        /// Sets the checksum header.
        /// </summary>
        /// <param name="byteOrder">Byte order in which to set the checksum.</param>
        /// <returns>Returns the checksum value.</returns>
        public Int32 GetChecksum(ByteOrder byteOrder) {
            ConfigurationTable<CenComGuiTable> table = GetConfigurationTable(byteOrder);
            // The byte result is discarded; Bytes is called for its side effect of filling the
            // header checksum.
            table.Bytes(byteOrder);
            return table.Header.Checksum;
        }

        /// <summary>
        /// Gets the table representation of this controller's configuration.
        /// </summary>
        /// <param name="byteOrder">Byte order in which to get the configuration table with the control's data.</param>
        /// <returns>Returns <see cref="ConfigurationTable{CenComGuiTable}"/>.</returns>
        private ConfigurationTable<CenComGuiTable> GetConfigurationTable(ByteOrder byteOrder) {
            ConfigurationTable<CenComGuiTable> table = new ConfigurationTable<CenComGuiTable>();

            foreach (CoreInput input in Inputs) {
                // Each input records where its states begin, taken as the current state-table
                // count, and its states record the current operation-table count. This only works
                // if inputs are added in order, so the offsets must be read before each input's
                // data is appended.
                table.InputConfigurationTable.Add(input.BuildConfiguration(table.StateTable.Count));
                table.StateTable.AddRange(input.BuildStateTableOffsets(byteOrder, table.OperationTable.Count));
                table.OperationTable.AddRange(input.BuildOperationTableBytes());
                table.GuiTable.InputAbbreviations.AddRange(input.BuildAbbreviationBytes());
                table.GuiTable.InputNames.AddRange(input.BuildNameBytes());
            }

            // Priority Table

            table.PriorityTable.AddRange(BuildPriorityTable());

            // Module Table

            table.ModuleTable.Add((Byte)ControlHeadDeviceIdentifier);
            // The lightbar module and its bytes are included only when lightheads exist.
            if (Lightbar.Lightheads.Count > 0) {
                table.ModuleTable.Add((Byte)SupportedDevice.Lightbar);
                table.GuiTable.LightbarBytes.AddRange(Lightbar.Bytes());
            }

            // Siren Table

            table.SirenTable = new SirenTable(SirenSequences);

            // Gui Table

            table.GuiTable.ArmStyle = (Byte)ArmIdentifier;
            table.GuiTable.ControlHeadStyle = (Byte)ControlHeadIdentifier;
            table.GuiTable.Expansion = (Byte)(HasExpansionOption ? 1 : 0);

            return table;
        }

        /// <summary>
        /// Creates the <see cref="CoreInput"/> that are applicable to this controller.
        /// </summary>
        public override void CreateInputs() {
            // Control Head Inputs

            CreateControlHeadInputs(false, 0, 22);

            // Switches

            Inputs.Add(CoreInput.CreateInput(GetAbbreviationText(Abbreviation.UntilRelease), Abbreviation.UntilRelease.GetDescription(), 23, Byte.MaxValue));

            // Inputs are added in ascending physical id order, 0 to 55, so Inputs[n] matches
            // physical id n, which the fixed numbers elsewhere rely on.
            CreateSoftwareInputsRange(24, 31, 1);

            // Operation

            Inputs.Add(CoreInput.CreateLogicInput(Macro.RemoteInput1.GetDescription(), Macro.RemoteInput1.ToString(), 32, Byte.MaxValue));
            Inputs.Add(CoreInput.CreateLogicInput(Macro.RemoteInput2.GetDescription(), Macro.RemoteInput2.ToString(), 33, Byte.MaxValue));
            Inputs.Add(CoreInput.CreateLogicInput(Macro.SirenInterrupt.GetDescription(), Macro.SirenInterrupt.ToString(), 34, Byte.MaxValue));
            Inputs.Add(CoreInput.CreateLogicInput(Macro.HornRing.GetDescription(), Macro.HornRing.ToString(), 35, Byte.MaxValue));

            CreateSoftwareInputsRange(36, 38, 9);

            // Switches

            Inputs.Add(CoreInput.CreateLogicInput(Abbreviation.SFTY.ToString(), Abbreviation.SFTY.GetDescription(), 39, Byte.MaxValue));
            Inputs.Add(CoreInput.CreateLogicInput(GetAbbreviationText(Abbreviation.Backlight), Abbreviation.Backlight.GetDescription(), 40, Byte.MaxValue));

            CreateSoftwareInputsRange(41, 50, 12);

            Inputs.Add(CoreInput.CreateAnalogInput(Abbreviation.BUS_V.ToString(), Abbreviation.BUS_V.GetDescription(), 51, Byte.MaxValue));

            CreateSoftwareInputsRange(52, 54, 22);

            // The Leds5 analog input is placed at 55, the fixed location that
            // AddNewMacroReferenceInstructions reads.
            Inputs.Add(CoreInput.CreateAnalogInput(Abbreviation.Leds5.ToString(), Abbreviation.Leds5.GetDescription(), 55, Byte.MaxValue));
        }

        /// <summary>
        /// Creates the <see cref="CoreOutput"/> that are applicable to this controller.
        /// </summary>
        public override void CreateOutputs() {
            // Group 3
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.Full, 19, "J1 #01", "Output4", "10A", WireColor.Purple));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.Full, 20, "J1 #02", "Output5", "10A", WireColor.White));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.Full, 21, "J1 #03", "Output6", "10A", WireColor.Red));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.Full, 22, "J1 #04", "Output7", "10A", WireColor.Blue));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J1, OutputType.Full, 23, "J1 #07/08", "Output8", "10A-DCR", WireColor.Brown));

            // Group 8
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J8, OutputType.LED, 0, "J8 #01", "TA Lamp 1", WireColor.Green));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J8, OutputType.LED, 1, "J8 #02", "TA Lamp 2", WireColor.Yellow));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J8, OutputType.LED, 2, "J8 #03", "TA Lamp 3", WireColor.Orange));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J8, OutputType.LED, 3, "J8 #04", "TA Lamp 4", WireColor.DarkGreen));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J8, OutputType.LED, 4, "J8 #05", "TA Lamp 5", WireColor.Blue));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J8, OutputType.LED, 5, "J8 #06", "TA Lamp 6", WireColor.Red));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J8, OutputType.LED, 6, "J8 #07", "TA Lamp 7", WireColor.White));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J8, OutputType.LED, 7, "J8 #08", "TA Lamp 8", WireColor.Purple));

            // Group 5
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J5, OutputType.Full, 9, "J5 #03", "Output10", "250mA", WireColor.Yellow));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J5, OutputType.Full, 8, "J5 #04", "Output9", "250mA", WireColor.Green));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J5, OutputType.Full, 10, "J5 #10", "Output11", "250mA", WireColor.Orange));
            // Output 26 is the horn relay, which every siren tone loader turns on.
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J5, OutputType.Full, 26, "J5 #11", "HornRelay", "250mA", WireColor.DarkGreen));

            // Group 2
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Full, 16, "J2 #01/02", "Output1", "40A", WireColor.White_BlueStripe));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Full, 17, "J2 #03", "Output2", "20A", WireColor.Red));
            Outputs.Add(CoreOutput.CreateOutput(OutputConnector.J2, OutputType.Full, 18, "J2 #04", "Output3", "20A", WireColor.Blue));
        }
        #endregion

        #region Controller Properties
        /// <summary>
        /// Gets the values for this controller's ID.
        /// </summary>
        public override DeviceId ControllerId {
            get { return DeviceId.CenCom; }
        }

        /// <summary>
        /// Gets the product ID constant value: the one Sapphire reads the device with (20).
        /// </summary>
        public override Int16 ProductId {
            get { return 20; }
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// Collection of priorities.
        /// </summary>
        private static Collection<String> _priorities = new Collection<String>
                                                        {
                                                            EnumHelper.GetDescription(Macro.TA_Direction),
                                                            EnumHelper.GetDescription(Macro.TA_Flash),
                                                            Abbreviation.SFTY.ToString(),
                                                            EnumHelper.GetDescription(Macro.StandbySwitch),
                                                            EnumHelper.GetDescription(Macro.HandsFree),
                                                            EnumHelper.GetDescription(Macro.HornRing),
                                                            GetAbbreviationText(Abbreviation.Wail_O),
                                                            GetAbbreviationText(Abbreviation.Yelp_O),
                                                            Abbreviation.T3_O.ToString(),
                                                            EnumHelper.GetDescription(Macro.Wail),
                                                            EnumHelper.GetDescription(Macro.Yelp),
                                                            EnumHelper.GetDescription(Macro.T3),
                                                            EnumHelper.GetDescription(Macro.Manual),
                                                            EnumHelper.GetDescription(Macro.AuxOne),
                                                            EnumHelper.GetDescription(Macro.AuxTwo),
                                                            "VI1",
                                                            "VI2",
                                                            "VI3",
                                                            "VI4",
                                                            "VI5",
                                                            "VI6",
                                                            "VI7",
                                                            "VI8",
                                                            "VI9",
                                                            "VI10",
                                                            "VI11",
                                                            "VI12",
                                                            "VI13",
                                                            "VI14",
                                                            "VI15",
                                                            "VI16",
                                                            "VI17",
                                                            "VI18",
                                                            "VI19",
                                                            "VI20",
                                                            "VI21",
                                                            "VI22",
                                                            "VI23",
                                                            "VI24",
                                                            EnumHelper.GetDescription(Macro.SlideSwitchOne),
                                                            EnumHelper.GetDescription(Macro.SlideSwitchTwo),
                                                            EnumHelper.GetDescription(Macro.SlideSwitchThree),
                                                            EnumHelper.GetDescription(Macro.SlideSwitchOff),
                                                            EnumHelper.GetDescription(Macro.RemoteInput1),
                                                            EnumHelper.GetDescription(Macro.RemoteInput2),
                                                            GetAbbreviationText(Abbreviation.UntilRelease),
                                                            GetAbbreviationText(Abbreviation.SlideSwitch_Buffer),
                                                            EnumHelper.GetDescription(Macro.LowPowerLightning),
                                                            EnumHelper.GetDescription(Macro.Gunlock),
                                                            EnumHelper.GetDescription(Macro.PressGunlockArm),
                                                            EnumHelper.GetDescription(Macro.GunlockArm),
                                                            EnumHelper.GetDescription(Macro.GunlockHold),
                                                            EnumHelper.GetDescription(Macro.SirenInterrupt),
                                                            EnumHelper.GetDescription(Macro.RadioSwitch),
                                                            EnumHelper.GetDescription(Macro.AirHorn),
                                                            GetAbbreviationText(Abbreviation.Backlight),
                                                            Abbreviation.BUS_V.ToString(),
                                                            "SW1",
                                                            "SW2",
                                                            "SW3",
                                                            "SW4",
                                                            "SW5",
                                                            "SW6",
                                                            "SW7",
                                                            "SW8",
                                                            "SW9",
                                                            "SW10",
                                                            "SW11",
                                                            "SW12",
                                                            "SW13",
                                                            "SW14",
                                                            "SW15",
                                                            "SW16",
                                                            "SW17",
                                                            "SW18",
                                                            "SW19",
                                                            "SW20",
                                                            "SW21",
                                                            "SW22",
                                                            "SW23",
                                                            "SW24",
                                                            "SW25",
                                                            Abbreviation.Leds5.ToString(),
                                                        };
        #endregion
    }
}
