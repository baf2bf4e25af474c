/*
 * Builds and maintains the per-input configuration of a control head: which inputs an attached
 * input accessory drives, and which instruction lists the siren-mode and slide-switch inputs
 * carry. ChangeInputAccessory subscribes to the accessory's name-change event. Both that event and
 * the accessory's initial index list flow into UpdateInputAccessory. It either renames existing
 * states in place or resets the input through LoadDefault and rebuilds its states from the
 * accessory. The public mode loaders start from LoadDefault, so they append to fresh states 0 and
 * 1, then add set instructions for macros found by name or by GetMacroLocation, where
 * byte.MaxValue means not found. All of this changes the shared Inputs collection in place,
 * indexed by physical input id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.IO.Input;
using Alrano.IO.Enums;
using Alrano.IO.Interfaces;
using Alrano.IO.Instructions;
using Alrano.IO.Siren;
using Alrano.WPF;

namespace Alrano.Controllers
{
    public partial class CantrolController : CoreController
    {
        /// <summary>
        /// Changes the Input Accessory used. Sets the current value to null if an accessory already exists.
        /// </summary>
        public void ChangeInputAccessory(IInputAccessory inputAccessory)
        {
            // A null accessory is rejected before anything changes, so the current accessory stays
            // subscribed and undisposed.
            if (inputAccessory == null)
            {
                throw new ArgumentNullException(nameof(inputAccessory));
            }

            if (InputAccessory != null)
            {
                // The handler is detached before disposal so that later name events from the old
                // accessory no longer rewrite Inputs. The old accessory is disposed only if it
                // implements IDisposable.
                InputAccessory.InputNamesChanged -= InputNamesChangedHandler;
                (InputAccessory as IDisposable)?.Dispose();
            }

            // Unsubscribed from old InputAccessory, now use new accessory
            InputAccessory = inputAccessory;
            // From here on, every InputNamesChanged event from the new accessory re-runs
            // UpdateInputAccessory for the physical ids it carries. Inputs owned by the old
            // accessory that the new one does not claim are not reset here, unlike in
            // RemoveInputAccessory.
            InputAccessory.InputNamesChanged += InputNamesChangedHandler;

            // Need to update the inputs that are affected with new input accessory
            UpdateInputAccessory(InputAccessory.GetInputIndexes());
        }

        /// <summary>
        /// Removes the InputAccessory. Sets the current value to null.
        /// </summary>
        public void RemoveInputAccessory()
        {
            // With no accessory attached this returns at once, so repeated calls are harmless.
            if (InputAccessory == null)
            {
                return;
            }

            // The index list is read before the accessory is disposed and set to null, because
            // ResetInputs needs the ids it used to own and they can no longer be read afterwards.
            var originalAffectedInputs = InputAccessory.GetInputIndexes();

            // Unsubscribe from the current InputAccessory
            InputAccessory.InputNamesChanged -= InputNamesChangedHandler;
            (InputAccessory as IDisposable)?.Dispose();

            // Remove the current accessory
            InputAccessory = null;

            // Need to ensure that all inputs are back to default
            ResetInputs(originalAffectedInputs);
        }

        /// <summary>
        /// Handles the accessory's InputNamesChanged event by turning the event's physical ids into
        /// an array and reconciling those inputs.
        /// </summary>
        private void InputNamesChangedHandler(object s, InputEventArgs e)
        {
            // A missing event payload or id list throws, whereas UpdateInputAccessory itself
            // simply returns on a null array.
            if (e == null || e.PhysicalIds == null)
            {
                throw new ArgumentNullException(nameof(e.PhysicalIds));
            }

            UpdateInputAccessory(e.PhysicalIds.ToArray());
        }

        /// <summary>
        /// Reconciles each listed physical input with the attached accessory. It requires
        /// InputAccessory to be non-null, which both callers ensure. An input whose name already
        /// matches and whose state count agrees keeps its instructions; any other input is reset
        /// and rebuilt.
        /// </summary>
        private void UpdateInputAccessory(byte[] inputIndexes)
        {
            if (inputIndexes == null)
            {
                return;
            }

            // Update the affected inputs
            foreach (var index in inputIndexes)
            {
                // The physical id is mapped to its position in the accessory's own list. For
                // example, with GetInputIndexes returning {30, 31, 34}, physical id 31 gives
                // position 1. That position, not the physical id, then selects the name and state
                // list.
                int inputAccessoryIndex = Array.IndexOf(InputAccessory.GetInputIndexes(), index);
                string inputName = InputAccessory.GetInputName(inputAccessoryIndex);
                // An empty or null name means the accessory has not sent a name for this input
                // yet. Such an input falls through to LoadDefault and keeps its default name.
                bool inputNameExists = !string.IsNullOrEmpty(inputName);
                StateList inputStateList = InputAccessory.GetStateList(inputAccessoryIndex);

                // Update Inputs only if input name already received from accessory and names are unchanged
                if (inputNameExists && inputName.Equals(Inputs[index].Name))
                {
                    if (inputStateList?.StateItems != null)
                    {
                        // Update input states only if accessory and control head states are equal, otherwise load input as default
                        if (Inputs?[index]?.States != null && inputStateList.StateItems.Count == Inputs[index].States.Count)
                        {
                            // In this case the name already matches and the state counts agree, so
                            // only the state names are refreshed position by position. A null
                            // state on either side leaves that state's name as it was.
                            for (int i = 0; i < inputStateList.StateItems.Count; i++)
                            {
                                var coreState = Inputs[index].States[i];
                                var stateItem = inputStateList.StateItems[i];

                                if (coreState != null && stateItem != null)
                                {
                                    coreState.Name = stateItem.Desc;
                                }
                            }

                            // Skipping LoadDefault here is what keeps the input's configured
                            // instructions. For example, three accessory state items against three
                            // input states land here, while two against three fall through to a
                            // full reset.
                            continue;
                        }
                    }
                }

                // For all other cases, load input as default, keeping the new input accessory name in cantrol head
                LoadDefault(index);
                
                // After LoadDefault the input has states 0 and 1 with no instructions. When the
                // accessory supplies a name, those states are replaced by one fresh state per
                // accessory state item, numbered from 0, and a null item gives a state with a null
                // name. If the name exists but the state list is null, the two default states
                // remain.
                if (inputNameExists)
                {
                    // Set name and states to the ones received from accessory
                    Inputs[index].Name = inputName;

                    if (inputStateList?.StateItems != null && Inputs[index].States != null)
                    {
                        Inputs[index].States.Clear();

                        for (int i = 0; i < inputStateList.StateItems.Count; i++)
                        {
                            Inputs[index].States.Add(new CoreState(i)
                            {
                                Name = inputStateList.StateItems[i]?.Desc
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes the input a pass-through push-to-talk. The PA sequence is appended to
        /// SirenSequences, and its position, cast to byte, is passed to the OverrideToneInstruction
        /// added to state 1; a position above 255 would wrap in that cast. The input must already
        /// have at least two states. Unlike the public loaders, this does not call LoadDefault, so
        /// state 1 keeps any instructions it had.
        /// </summary>
        private void LoadPA(byte id)
        {
            // Load SirenSequence PA
            var sirenPASequence = GetPASequence();

            // Add to the Siren Sequence List
            SirenSequences.Add(sirenPASequence);

            // Get the index (SirenSequence Location)
            var sirenPASequenceLoc = (byte)SirenSequences.IndexOf(sirenPASequence);
            Inputs[id].Abbreviation = "PTT";
            Inputs[id].Name = "Push To Talk";
            Inputs[id].InputMode = InputMode.PassThru;
            Inputs[id].States[1].Instructions.Add(new OverrideToneInstruction(14, sirenPASequenceLoc));
        }

        /// <summary>
        /// Loads the slide switch extensions to switch to an accessory input
        /// </summary>
        /// <param name="slideOffId">Slide switch off. Input to turn off slide switch override.</param>
        /// <param name="slideOneId">First side of slide switch input</param>
        /// <param name="slideTwoId">Middle slide switch input</param>
        /// <param name="slideThreeId">Third slide switch input</param>
        /// <param name="slideBufferId">Buffer</param>
        public void LoadSlideSwitchBuffer(byte slideOffId, byte slideOneId, byte slideTwoId, byte slideThreeId, byte slideBufferId)
        {
            // The name, abbreviation, latching accessory mode and hold time of 2 are set before
            // the head check. An unsupported head therefore still leaves these four properties
            // changed when the exception is thrown.
            Inputs[slideBufferId].Name = Abbreviation.SloBuffer.GetDescription();
            Inputs[slideBufferId].Abbreviation = GetAbbreviationText(Abbreviation.SloBuffer);
            Inputs[slideBufferId].InputMode = InputMode.AccessoryLatching;
            Inputs[slideBufferId].HoldTime = 2;

            // Both supported head groups append the same eight instructions to state 0: a test of
            // each slide position (one, two, then three), with GoTo jumps between them, ending in
            // an Activate of slideOffId. The list is appended to, not cleared, so a second call on
            // the same buffer repeats the sequence. The buffer input must already have a state 0.
            switch (ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.V2_5:
                case ControlHeadIdentifier.V2_10:
                case ControlHeadIdentifier.V2_16:
                case ControlHeadIdentifier.V2_26:
                    Inputs[slideBufferId].States[0].Instructions.Add(new IfInstruction(slideOneId, 0, 14));
                    Inputs[slideBufferId].States[0].Instructions.Add(new GoToInstruction(4));
                    Inputs[slideBufferId].States[0].Instructions.Add(new GoToInstruction(22));
                    Inputs[slideBufferId].States[0].Instructions.Add(new IfInstruction(slideTwoId, 0, 14));
                    Inputs[slideBufferId].States[0].Instructions.Add(new GoToInstruction(4));
                    Inputs[slideBufferId].States[0].Instructions.Add(new GoToInstruction(9));

                    Inputs[slideBufferId].States[0].Instructions.Add(new IfInstruction(slideThreeId, 0, 14));

                    Inputs[slideBufferId].States[0].Instructions.Add(new ActivateInstruction(14, slideOffId));
                    break;
                case ControlHeadIdentifier.V1_15:
                case ControlHeadIdentifier.V3_15:
                case ControlHeadIdentifier.Franklin:
                    Inputs[slideBufferId].States[0].Instructions.Add(new IfInstruction(slideOneId, 0, 14));
                    Inputs[slideBufferId].States[0].Instructions.Add(new GoToInstruction(4));
                    Inputs[slideBufferId].States[0].Instructions.Add(new GoToInstruction(22));
                    Inputs[slideBufferId].States[0].Instructions.Add(new IfInstruction(slideTwoId, 0, 14));
                    Inputs[slideBufferId].States[0].Instructions.Add(new GoToInstruction(4));
                    Inputs[slideBufferId].States[0].Instructions.Add(new GoToInstruction(9));
                    
                    Inputs[slideBufferId].States[0].Instructions.Add(new IfInstruction(slideThreeId, 0, 14));
                    Inputs[slideBufferId].States[0].Instructions.Add(new ActivateInstruction(14, slideOffId));
                    break;
                default:
                    // Any other control head identifier is rejected. A new head type must be added
                    // to one of the case groups above to get this sequence.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Configures a toggle input for PA mode. LoadDefault first resets it to two empty states,
        /// then state 1 gets a set instruction for each of six named macros that exists.
        /// </summary>
        public void LoadPAMode(byte physicalId)
        {
            // Remove associated inputs, this method will load all inputs as defaults
            LoadDefault(physicalId);

            // Set base settings
            Inputs[physicalId].Name = Macro.PAMode.ToString();
            Inputs[physicalId].Abbreviation = Macro.PAMode.GetDescription();
            Inputs[physicalId].InputMode = InputMode.Toggle;

            // Each lookup returns byte.MaxValue when no macro has that name, which is why every
            // add below is guarded by that value; a missing macro is simply skipped.
            var lyricMacroId       = GetMacroLocationByName(Abbreviation.LyricString.GetDescription());
            var lyricOverrideMacroId = GetMacroLocationByName(Abbreviation.LyricOverride.GetDescription());
            var airHornOverrideMacroId = GetMacroLocationByName(Abbreviation.AirHornOverride.GetDescription());
            // These three names are literal strings rather than Abbreviation descriptions. If a
            // macro is named differently, its lookup returns byte.MaxValue and its instruction is
            // left out without any error.
            var airhornMacroId = GetMacroLocationByName("Airhorn Tone");
            var manPAId = GetMacroLocationByName("Manual Tone");
            var sloBuffMacroId = GetMacroLocationByName("Handsfree Buffer");

            // Add set instructions for those that are not 255 (invalid)
            if (!sloBuffMacroId.Equals(byte.MaxValue))
            {
                // The first four targets go through the state's AddSetInstruction helper, and the
                // last two build SetInstruction directly with the arguments in a different order.
                // The instructions in state 1 follow the order of these blocks.
                Inputs[physicalId].States[1].AddSetInstruction(sloBuffMacroId, 0, 14);
            }

            if (!lyricMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].AddSetInstruction(lyricMacroId, 0, 14);
            }

            if (!lyricOverrideMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].AddSetInstruction(lyricOverrideMacroId, 0, 14);
            }

            if (!airHornOverrideMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].AddSetInstruction(airHornOverrideMacroId, 0, 14);
            }

            if (!airhornMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, airhornMacroId, 0));
            }

            if (!manPAId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, manPAId, 0));
            }
        }

        /// <summary>
        /// Builds the same state 1 instructions in the same order as LoadPAMode. It differs only in
        /// its name, its abbreviation and the PassThru input mode instead of Toggle.
        /// </summary>
        public void LoadManualMode(byte physicalId)
        {
            // Remove associated inputs, this method will load all inputs as defaults
            LoadDefault(physicalId);

            // Set base settings
            Inputs[physicalId].Name = nameof(Macro.ManualMode);
            Inputs[physicalId].Abbreviation = Macro.ManualSirenActivation.GetDescription();
            Inputs[physicalId].InputMode = InputMode.PassThru;

            var lyricMacroId = GetMacroLocationByName(Abbreviation.LyricString.GetDescription());
            var lyricOverrideMacroId = GetMacroLocationByName(Abbreviation.LyricOverride.GetDescription());
            var airHornOverrideMacroId = GetMacroLocationByName(Abbreviation.AirHornOverride.GetDescription());
            var airhornMacroId = GetMacroLocationByName("Airhorn Tone");
            var manPAId = GetMacroLocationByName("Manual Tone");
            var sloBuffMacroId = GetMacroLocationByName("Handsfree Buffer");

            // Add set instructions for those that are not 255 (invalid)
            if (!sloBuffMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].AddSetInstruction(sloBuffMacroId, 0, 14);
            }

            if (!lyricMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].AddSetInstruction(lyricMacroId, 0, 14);
            }

            if (!lyricOverrideMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].AddSetInstruction(lyricOverrideMacroId, 0, 14);
            }

            if (!airHornOverrideMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].AddSetInstruction(airHornOverrideMacroId, 0, 14);
            }

            if (!airhornMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, airhornMacroId, 0));
            }

            if (!manPAId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, manPAId, 0));
            }
        }

        /// <summary>
        /// Expects the input to hold exactly states 0 and 1, as LoadDefault leaves it, so that the
        /// added states sit at positions 2 and 3 and match their numbers. The result is a
        /// four-state accessory input whose states 1 to 3 each play one tone.
        /// </summary>
        private void LoadHandsfreeBuffer(byte physicalId)
        {
            Inputs[physicalId].InputMode = InputMode.Accessory;
            Inputs[physicalId].States.Add(new CoreState(2));
            Inputs[physicalId].States.Add(new CoreState(3));

            // The manual airhorn macro is found by type, and GetMacroLocation throws if more than
            // one input carries it. When no input carries it, state 1 gets only its tone.
            var third_airhorn_macro_loc = GetMacroLocation(Macro.ManAirhorn);

            if (!third_airhorn_macro_loc.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].AddSetInstruction(third_airhorn_macro_loc, 0, 14);
            }

            // Wail, yelp and piercer, as the knob head's T1, T2 and T3 play them (2, 3 and 1).
            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(14, 2));
            Inputs[physicalId].States[2].Instructions.Add(new ToneInstruction(14, 3));
            Inputs[physicalId].States[3].Instructions.Add(new ToneInstruction(14, 1));
        }

        /// <summary>
        /// Resets one input to its starting point: mode, name, abbreviation, enabled flag and two
        /// empty states. Every public mode loader in this file calls this first and then appends to
        /// that result.
        /// </summary>
        public void LoadDefault(byte physicalId)
        {
            // byte.MaxValue is the not-found marker returned by the macro lookups, so it is
            // refused as a real input id.
            if (physicalId == byte.MaxValue)
            {
                throw new ArgumentOutOfRangeException(Properties.Strings.PhysicalIdParameter, Properties.Strings.PhysicalIdOutOfRangeMessage);
            }

            // Set mode based on accessory
            if (InputAccessory?.GetInputIndexes().Contains(physicalId) == true)
            {
                Inputs[physicalId].InputMode = InputMode.PassThru;
            }
            else
            {
                Inputs[physicalId].InputMode = InputMode.Toggle;
            }

            // Update Name and Abbreviation
            var nameAndAbbreviation = GetDefaultNameAndAbbreviation(physicalId);

            // When no default name exists for this id, the current name and abbreviation are kept.
            if (nameAndAbbreviation != null)
            {
                Inputs[physicalId].Name = nameAndAbbreviation.Item1;
                Inputs[physicalId].Abbreviation = nameAndAbbreviation.Item2;
            }

            Inputs[physicalId].Enabled = true;
            
            // Clear states
            Inputs[physicalId].States.Clear();
            // Clearing drops all states together with their instructions, so anything configured
            // on this input before is lost. Exactly states 0 and 1 are recreated.
            Inputs[physicalId].States.Add(new CoreState(0));
            Inputs[physicalId].States.Add(new CoreState(1));

            // Resetting input 34 also clears the state 1 instructions of input 30, so the two
            // inputs are coupled. Input 30 must have at least two states at that point.
            if (physicalId.Equals(34))
            {
                Inputs[30].States[1].Instructions.Clear();
            }
        }

        /// <summary>
        /// Appends a SetInstruction(14, id, 0) to the given state for each siren-related macro
        /// present on the head, except those in inputsToExclude. A type lookup decides whether a
        /// group applies, and a name-based companion is added only inside its group. For example,
        /// excluding Handsfree drops both the handsfree macro and the Handsfree Buffer one.
        /// </summary>
        private void TurnOffSirenAndOverrides(byte physicalId, int state, Collection<Macro> inputsToExclude)
        {
            // All lookups run before any instruction is added, so a duplicate macro makes
            // GetMacroLocation throw while the state is still unchanged.
            var manualAirhornMacroId = GetMacroLocation(Macro.ManAirhorn);
            var radioMacroId = GetMacroLocation(Macro.Radio);
            var handsfreeMacroId = GetMacroLocation(Macro.Handsfree);
            var lyricMacroId = GetMacroLocation(Macro.LyricString);
            var manualMacroId = GetMacroLocation(Macro.Manual);
            var airhornMacroId = GetMacroLocation(Macro.Airhorn);
            var sloBufferMacroId = GetMacroLocation(Macro.SloBuffer);
            var lyricMacroIdByDesc = GetMacroLocationByName(Abbreviation.LyricString.GetDescription());
            var lyricOverrideMacroIdByDesc = GetMacroLocationByName(Abbreviation.LyricOverride.GetDescription());
            var airHornOverrideMacroIdByDesc = GetMacroLocationByName(Abbreviation.AirHornOverride.GetDescription());
            var handsfreeBufferMacroIdByDesc = GetMacroLocationByName("Handsfree Buffer");

            if (!inputsToExclude.Contains(Macro.ManAirhorn) && !manualAirhornMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(14, manualAirhornMacroId, 0));
            }

            if (!inputsToExclude.Contains(Macro.Radio) && !radioMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(14, radioMacroId, 0));
            }

            if (!inputsToExclude.Contains(Macro.Handsfree) && !handsfreeMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(14, handsfreeMacroId, 0));
                if (!handsfreeBufferMacroIdByDesc.Equals(byte.MaxValue))
                    Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(14, handsfreeBufferMacroIdByDesc, 0));
            }

            if (!inputsToExclude.Contains(Macro.LyricString) && !lyricMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(14, lyricMacroId, 0));
                if (!lyricMacroIdByDesc.Equals(byte.MaxValue))
                    Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(14, lyricMacroIdByDesc, 0));
            }

            // In the Manual group the lyric override is added before the manual macro, whereas
            // every other companion follows its primary.
            if (!inputsToExclude.Contains(Macro.Manual) && !manualMacroId.Equals(byte.MaxValue))
            {
                if (!lyricOverrideMacroIdByDesc.Equals(byte.MaxValue))
                    Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(14, lyricOverrideMacroIdByDesc, 0));
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(14, manualMacroId, 0));
            }

            if (!inputsToExclude.Contains(Macro.Airhorn) && !airhornMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(14, airhornMacroId, 0));
                if (!airHornOverrideMacroIdByDesc.Equals(byte.MaxValue))
                    Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(14, airHornOverrideMacroIdByDesc, 0));
            }

            if (!inputsToExclude.Contains(Macro.SloBuffer) && !sloBufferMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[state].Instructions.Add(new SetInstruction(14, sloBufferMacroId, 0));
            }
        }

        /// <summary>
        /// Returns the physical id of the single input whose GetMacro returns the given macro. The
        /// query is lazy and re-runs over Inputs for each Count and for ElementAt. For example, one
        /// match at id 12 returns 12, no match returns byte.MaxValue, and matches at 12 and 20
        /// throw InvalidOperationException.
        /// </summary>
        public byte GetMacroLocation(Macro macro)
        {
            var macroList = Inputs.Where(input => input.GetMacro() == macro).Select(input => input.PhysicalId);
            
            if (macroList.Count() > 1)
            {
                throw new InvalidOperationException(Properties.Strings.DuplicateMacroMessage);
            }

            if (macroList.Count() <= 0)
            {
                return byte.MaxValue; // We want an invalid location (ID)
            }

            return macroList.ElementAt(0);
        }

        /// <summary>
        /// Builds the handsfree position of a knob slide switch. State 1 gets set instructions for
        /// the named macros that exist, followed by the type-based list from
        /// TurnOffSirenAndOverrides with Handsfree and SloBuffer excluded.
        /// </summary>
        public void LoadKnobSlideSwitchHandsFree(byte physicalId)
        {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.Handsfree.ToString();
            Inputs[physicalId].Abbreviation = Macro.Handsfree.GetDescription();
            // Location 23 is a fixed value, not looked up, so this instruction is added to state 0
            // whether or not a macro sits there.
            Inputs[physicalId].States[0].Instructions.Add(new SetInstruction(14, 23, 0));


            var lyricMacroId = GetMacroLocationByName(Abbreviation.LyricString.GetDescription());
            var lyricOverrideMacroId = GetMacroLocationByName(Abbreviation.LyricOverride.GetDescription());
            var airHornOverrideMacroId = GetMacroLocationByName(Abbreviation.AirHornOverride.GetDescription());
            var airhornMacroId = GetMacroLocationByName("Airhorn Tone");
            var manPAId = GetMacroLocationByName("Manual Tone");

            if (!lyricMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].AddSetInstruction(lyricMacroId, 0, 14);
            }

            if (!lyricOverrideMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].AddSetInstruction(lyricOverrideMacroId, 0, 14);
            }

            if (!airHornOverrideMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].AddSetInstruction(airHornOverrideMacroId, 0, 14);
            }

            if (!airhornMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, airhornMacroId, 0));
            }

            if (!manPAId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, manPAId, 0));
            }

            TurnOffSirenAndOverrides(physicalId, 1, new Collection<Macro>{ Macro.Handsfree, Macro.SloBuffer } );
        }

        /// <summary>
        /// Builds the radio position. Unlike the handsfree variant, state 1 starts with the
        /// type-based turn-off list, followed by tone 4 and then the named macro sets, including
        /// Handsfree Buffer.
        /// </summary>
        public void LoadKnobSlideSwitchRadio(byte physicalId)
        {
            LoadDefault(physicalId);
            
            Inputs[physicalId].Name = Macro.Radio.ToString();
            Inputs[physicalId].Abbreviation = Macro.Radio.GetDescription();
            var lyricMacroId = GetMacroLocationByName(Abbreviation.LyricString.GetDescription());
            var lyricOverrideMacroId = GetMacroLocationByName(Abbreviation.LyricOverride.GetDescription());
            var airHornOverrideMacroId = GetMacroLocationByName(Abbreviation.AirHornOverride.GetDescription());
            var airhornMacroId = GetMacroLocationByName("Airhorn Tone");
            var manPAId = GetMacroLocationByName("Manual Tone");
            var sloBuffMacroId = GetMacroLocationByName("Handsfree Buffer");

            // Radio and SloBuffer are excluded here. The Handsfree Buffer name lookup below still
            // adds that macro when it exists.
            TurnOffSirenAndOverrides(physicalId, 1, new Collection<Macro> { Macro.Radio, Macro.SloBuffer });
            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(14, 4));
            
            if (!sloBuffMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, sloBuffMacroId, 0));
            }

            if (!lyricMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, lyricMacroId, 0));
            }

            if (!lyricOverrideMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, lyricOverrideMacroId, 0));
            }

            if (!airHornOverrideMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, airHornOverrideMacroId, 0));
            }

            if (!airhornMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, airhornMacroId, 0));
            }

            if (!manPAId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, manPAId, 0));
            }
        }
        
        /// <summary>
        /// Builds the T1 position. State 1 plays tone 2 first, then sets the named lyric and
        /// airhorn-override macros, the fixed location 19, and the airhorn and manual tone macros.
        /// TurnOffSirenAndOverrides is not called here.
        /// </summary>
        public void LoadKnobSlideSwitchT1(byte physicalId)
        {
            LoadDefault(physicalId);
            Inputs[physicalId].Name = Macro.T1.ToString();
            Inputs[physicalId].Abbreviation = Macro.T1.GetDescription();
            
            var lyricMacroId = GetMacroLocationByName(Abbreviation.LyricString.GetDescription());
            var lyricOverrideMacroId = GetMacroLocationByName(Abbreviation.LyricOverride.GetDescription());
            var airHornOverrideMacroId = GetMacroLocationByName(Abbreviation.AirHornOverride.GetDescription());
            var airhornMacroId = GetMacroLocationByName("Airhorn Tone");
            var manPAId = GetMacroLocationByName("Manual Tone");

            Inputs[physicalId].States[1].Instructions.Add(new ToneInstruction(14, 2));

            if (!lyricMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, lyricMacroId, 0));
            }

            if (!lyricOverrideMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, lyricOverrideMacroId, 0));
            }

            if (!airHornOverrideMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, airHornOverrideMacroId, 0));
            }

            // Location 19 is set without a lookup or a check, between the override macros and the
            // tone macros.
            Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, 19, 0));

            if (!airhornMacroId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, airhornMacroId, 0));
            }

            if (!manPAId.Equals(byte.MaxValue))
            {
                Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(14, manPAId, 0));
            }
        }
    }
}
