/*
 * Turns byte payloads read from the Cantrol into its model (the second accessory, customer
 * details, flash pattern ids and the software version) and reorders input priorities and siren
 * tone indexes in place. The methods share the controller's Inputs, SirenSequences, AccessoryTwo,
 * CustomerInfo and ControlHeadIdentifier. UpdatePatternInstructionId first calls
 * ValidatePatternList, so that no instruction is remapped unless every one of them can be.
 * UpdatePriorities and UpdatePhotocellPriority both choose the same per-head hidden input tables
 * from ControlHeadIdentifier.
 */
namespace Alrano.Controllers
{
    #region Using Directives

    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;

    using Alrano.Controllers.Properties;
    using Alrano.IO;
    using Alrano.IO.Enums;
    using Alrano.IO.Instructions;
    using Alrano.IO.Input;
    using Alrano.IO.Output;
    using Alrano.IO.Siren;
    using Alrano.WPF;
    using Alrano.Utilities.ExtensionMethods;

    #endregion

    /// <summary>
    /// Object model that represents the Cantrol's configuration.
    /// </summary>
    public partial class CantrolController : CoreController
    {
        #region Internal Methods

        /// <summary>
        /// Picks the model type for the second accessory from the id in byte 0. A null or empty
        /// payload, or an id matched by none of the branches, returns without replacing the current
        /// AccessoryTwo.
        /// </summary>
        internal void UpdateAccessoryTwo(Collection<byte> bytes)
        {
            if (bytes == null)
            {
                return;
            }

            if (bytes.Count == 0)
            {
                return;
            }

            var accessoryId = (AccessoryId)bytes[0];
            if (bytes.Count > 5)
            {
                bytes[1].GetBitValue(6);
                bytes[1].GetBitValue(7);
            }

            if (accessoryId == AccessoryId.IntegratedFlasherModuleComposite7Channel ||
                accessoryId == AccessoryId.IntegratedFlasherModuleComposite8Channel)
            {
                // The composite flasher modules are built from just the id and Accessory2 and are
                // then filled from the payload by UpdateProperties, so both steps are needed.
                AccessoryTwo = new ExpansionModule(accessoryId, DeviceId.Accessory2);
                AccessoryTwo.UpdateProperties(bytes);
            }
            else if (accessoryId == AccessoryId.IntegratedFlasherModule15Channel)
            {
                // The 15-channel module uses the same two-step build as the composite modules, but
                // with an InnerEdge.
                AccessoryTwo = new InnerEdge(accessoryId, DeviceId.Accessory2);
                AccessoryTwo.UpdateProperties(bytes);
            }
            else if (accessoryId == AccessoryId.Govelette || accessoryId == AccessoryId.HiIntensityWarningLightingKitProtector ||
                     accessoryId == AccessoryId.HiIntensityWarningLightingKitClassic)
            {
                // These ids pass the whole payload to the InnerEdge constructor, and no
                // UpdateProperties call follows.
                AccessoryTwo = new InnerEdge(bytes);
            }
            else if (accessoryId == AccessoryId.ControlUnitPower ||
                accessoryId == AccessoryId.ExpansionModuleIn ||
                accessoryId == AccessoryId.Mtbp8Out ||
                accessoryId == AccessoryId.InputAndHornSteadyBurn ||
                accessoryId == AccessoryId.ExpansionModuleOut ||
                accessoryId == AccessoryId.CouncilConcept ||
                accessoryId == AccessoryId.DualSplitCalf ||
                accessoryId == AccessoryId.DualSplitCalfWithFlasher ||
                accessoryId == AccessoryId.DualSplitLowProfile ||
                accessoryId == AccessoryId.DualSplitLowProfileWithFlasher ||
                accessoryId == AccessoryId.DualSplitStandard ||
                accessoryId == AccessoryId.DualSplitStandardWithFlasher ||
                accessoryId == AccessoryId.TriSplitCalf ||
                accessoryId == AccessoryId.TriSplitCalfWithFlasher ||
                accessoryId == AccessoryId.TriSplitLowProfile ||
                accessoryId == AccessoryId.TriSplitLowProfileWithFlasher ||
                accessoryId == AccessoryId.TriSplitStandard ||
                accessoryId == AccessoryId.TriSplitStandardWithFlasher ||
                accessoryId == AccessoryId.ArrowLight ||
                accessoryId == AccessoryId.Broadcaster ||
                accessoryId == AccessoryId.BroadcasterLite ||
                accessoryId == AccessoryId.Lancer ||
                accessoryId == AccessoryId.FourInputDataPort ||
                accessoryId == AccessoryId.FourInputDataPortFirmwareOnly ||
                accessoryId == AccessoryId.FourInputNonDataPort ||
                accessoryId == AccessoryId.FourInputNonDataPortFirmwareOnly ||
                accessoryId == AccessoryId.FiveInputDataPort ||
                accessoryId == AccessoryId.FiveInputDataPortFirmwareOnly ||
                accessoryId == AccessoryId.FiveInputNonDataPort ||
                accessoryId == AccessoryId.FiveInputNonDataPortFirmwareOnly)
            {
                // All of these ids are handled like the previous group, with the payload given
                // straight to the constructor.
                AccessoryTwo = new InnerEdge(bytes);
            }
        }

        /// <summary>
        /// Reads a payload of fixed length as six space-padded ASCII fields, given as (offset,
        /// length): company (0, 30), first name (30, 16), last name (46, 16), phone (62, 16),
        /// extension (78, 5) and email (83, 30). A payload of the wrong length throws before any
        /// field is changed.
        /// </summary>
        internal void UpdateCustomerInformation(Collection<byte> bytes)
        {
            if (bytes.Count != Constants.CUSTOMER_INFORMATION_BYTE_COUNT)
            {
                throw new ArgumentOutOfRangeException(Strings.BytesParameter, Strings.CusomterInformationSizeErrorMessage);
            }

            // Trim strips only white space, so padding bytes that are not white space stay in the
            // strings.
            CustomerInfo.BillingAddress.CompanyName = Encoding.ASCII.GetString(bytes.GetRange(0, 30).ToArray()).Trim();
            CustomerInfo.BillingAddress.FirstName = Encoding.ASCII.GetString(bytes.GetRange(30, 16).ToArray()).Trim();
            CustomerInfo.BillingAddress.LastName = Encoding.ASCII.GetString(bytes.GetRange(46, 16).ToArray()).Trim();
            CustomerInfo.PhoneNumber = Encoding.ASCII.GetString(bytes.GetRange(62, 16).ToArray()).Trim();
            CustomerInfo.PhoneNumberExtension = Encoding.ASCII.GetString(bytes.GetRange(78, 5).ToArray()).Trim();
            CustomerInfo.EmailAddress = Encoding.ASCII.GetString(bytes.GetRange(83, 30).ToArray()).Trim();
        }

        /// <summary>
        /// Decodes the device's flash pattern list, then rewrites each pattern instruction so that
        /// it holds the actual pattern id at the list position it stores.
        /// </summary>
        internal void UpdatePatternInstructionId(Collection<byte> bytes)
        {
            var patternList = new System.Collections.Generic.List<FlashPatternId>();
            // Each id takes two bytes, high byte first. The bytes are swapped because BitConverter
            // reads little-endian on common hardware. For example, 0x01, 0x2C becomes { 0x2C, 0x01
            // }, which reads as 0x012C = 300. An odd byte count makes bytes[i + 1] run past the
            // end and throw.
            for (var i = 0; i < bytes.Count; i += 2)
            {
                var array = new[] { bytes[i + 1], bytes[i] };
                var flashPatternId = (FlashPatternId)BitConverter.ToInt16(array, 0);
                patternList.Add(flashPatternId);
            }

            // Update the instruction values if they are pattern instructions
            var instructions =
                Inputs.SelectMany(input => input.States, (input, state) => new { input, state }).SelectMany(
                    pair => pair.state.Instructions, (pair, instruction) => new { pair, instruction }).Where(
                        item => item.instruction is PatternMaskInstruction || item.instruction is SingleBytePatternInstruction).Select(
                            item => item.instruction).Distinct().ToList();

            // Pattern is used as an index into patternList below, so the check runs first. A
            // single out-of-range instruction aborts the whole update and leaves every instruction
            // untouched.
            if (!ValidatePatternList(instructions, patternList))
            {
                // Can't do anything.    Instructions have flash patterns that are no longer in the flash pattern list.
                return;
            }

            // Because of Distinct, an instruction object shared by several states is remapped only
            // once. For example, Pattern 2 with the list [A, B, C] calls UpdatePattern((short)C).
            foreach (var instruction in instructions)
            {
                var patternMask = instruction as PatternMaskInstruction;
                var instructionSingle = instruction as SingleBytePatternInstruction;

                if (patternMask != null)
                {
                    patternMask.UpdatePattern((short)patternList[patternMask.Pattern]);
                }
                else if (instructionSingle != null)
                {
                    instructionSingle.UpdatePattern((short)patternList[instructionSingle.Pattern]);
                }
            }
        }

        /// <summary>
        /// The whole payload is taken as one ASCII string.
        /// </summary>
        internal void UpdateSoftwareVersionNumber(Collection<byte> bytes)
        {
            SoftwareVersion = Encoding.ASCII.GetString(bytes.ToArray()).Trim();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the tone instructions and override tone instructions in all inputs to move their siren tone indexes down one because one tone will be removed from the list of siren sequences.
        /// </summary>
        /// <param name="sequenceToRemove">The sequence to remove.</param>
        public void UpdateToneInstructionIndexes(SirenSequence sequenceToRemove)
        {
            // Stays true only if no tone or override tone instruction still points at the tone
            // being removed. If one does, the method returns without changing anything and without
            // reporting it.
            var upgradeTones = true;
            // The index is found by name, and byte.MaxValue means no match. The sequence that is
            // actually removed below is matched by UniqueIndex instead.
            var index = this.GetSirenToneIndex(sequenceToRemove.Name);

            if (index.Equals(byte.MaxValue))
            {
                throw new ArgumentException(Strings.ToneToRemoveNotFoundErrorMessage);
            }

            if ((from input in this.Inputs
                 from state in input.States
                 from instruction in state.Instructions.OfType<ToneInstruction>()
                 where instruction.ToneIndex == index
                 select instruction).Count() > 0)
            {
                upgradeTones = false;
            }

            if ((from input in this.Inputs
                 from state in input.States
                 from instruction in state.Instructions.OfType<OverrideToneInstruction>()
                 where instruction.ToneIndex == index
                 select instruction).Count() > 0)
            {
                upgradeTones = false;
            }

            // Index 0 is never removed. The sequence is removed only when exactly one sequence has
            // the same non-null UniqueIndex, but the index shift below runs even when there is no
            // such match.
            if (upgradeTones && index != 0)
            {
                var siren = from s in this.SirenSequences
                            where s.UniqueIndex != null && s.UniqueIndex.Equals(sequenceToRemove.UniqueIndex)
                            select s;
                if (siren.Count() == 1)
                {
                    this.SirenSequences.Remove(siren.ElementAt(0));
                }

                // The queries are deferred, so they are evaluated again by Count and by foreach.
                // Each matching instruction is still yielded once and shifted once. For example,
                // removing tone 2 turns indexes 3 and 4 into 2 and 3.
                var instructions =
                       from input in this.Inputs
                       from state in input.States
                       from instruction in state.Instructions.OfType<ToneInstruction>()
                       where instruction.ToneIndex > index
                       select instruction;

                if (instructions.Count() > 0)
                {
                    foreach (var i in instructions)
                    {
                        i.SetToneIndex((byte)(i.ToneIndex - 1));
                    }
                }

                // Override tone instructions are shifted the same way, so both kinds keep pointing
                // at the same sequences.
                var overrideInstructions =
                     from input in this.Inputs
                     from state in input.States
                     from instruction in state.Instructions.OfType<OverrideToneInstruction>()
                     where instruction.ToneIndex > index
                     select instruction;

                if (overrideInstructions.Count() > 0)
                {
                    foreach (var i in overrideInstructions)
                    {
                        i.SetToneIndex((byte)(i.ToneIndex - 1));
                    }
                }
            }
        }

        /// <summary>
        /// Updates the priority of the Cantrol Page input button 
        /// based on the control head identifier
        /// </summary>
        public void UpdatePhotocellPriority()
        {
            // A head type not listed in the switch leaves this empty, and then every input takes
            // part in the comparison below. Membership is checked against PhysicalId.
            var hiddenInputs = new Collection<byte>();

            // Get the hidden inputs that are applicable to this control head.
            switch (this.ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.HandHeldSiren:
                    hiddenInputs = new Collection<byte>(Constants.HIDDEN_HHS_INPUTS);
                    break;
                case ControlHeadIdentifier.LargeSingleButton:
                    hiddenInputs = new Collection<byte>(Constants.HIDDEN_LARGE_SINGLE_BUTTON_INPUTS);
                    break;
                case ControlHeadIdentifier.LargeSlideSwitch:
                    hiddenInputs = new Collection<byte>(Constants.HIDDEN_LARGE_SLIDE_SWITCH_INPUTS);
                    break;
                case ControlHeadIdentifier.LargeTripleButton:
                    hiddenInputs = new Collection<byte>(Constants.HIDDEN_LARGE_TRIPLE_BUTTON_INPUTS);
                    break;
                case ControlHeadIdentifier.SmallTripleButton:
                    hiddenInputs = new Collection<byte>(Constants.HIDDEN_SIX_AND_SLIDE_INPUTS);
                    break;
            }

            // Get the inputs that have a lower priority than the photocell and are not hidden inputs.
            var inputs =
                (Inputs.Where(input => input.Priority > this.Inputs[55].Priority && !hiddenInputs.Contains(input.PhysicalId))).ToList();

            // If no visible input ranks below index 55, it is already last and nothing changes.
            if (inputs.Count > 0)
            {
                // Move other inputs' priorities up
                foreach (var input in inputs)
                {
                    // Each input that ranks lower moves up one place to close the gap. Index 55
                    // then takes the last visible slot. For example, with 60 inputs and 4 hidden
                    // ones it gets 60 - 4 - 1 = 55.
                    input.Priority--;
                }

                // Since Input indexing starts at 0, need to add hidden inputs and subtract 1 so the priorities stay in range.
                this.Inputs[55].Priority = (byte)(Inputs.Count - hiddenInputs.Count - 1);
            }
        }

        /// <summary>
        /// Updates the priorities of some of the inputs.
        /// </summary>
        public void UpdatePriorities()
        {
            // Move the cancel button to the second lowest priority so every input can cancel a siren.
            MovePrioritiesUp(new Collection<byte> { 41 });

            // Move extended pause i and extended pause ii up so that they are first and second
            MovePrioritiesDown(new Collection<byte> { 49, 50 });

            // Move the hidden inputs down so that the CantrolPage input is higher priority.
            switch (this.ControlHeadIdentifier)
            {
                // The hidden-input move runs after the cancel and extended-pause moves, so it
                // decides the final order at the low end. Head types not listed here skip this
                // step.
                case ControlHeadIdentifier.HandHeldSiren:
                    MovePrioritiesDown(Constants.HIDDEN_HHS_INPUTS);
                    break;
                case ControlHeadIdentifier.LargeSingleButton:
                    MovePrioritiesDown(Constants.HIDDEN_LARGE_SINGLE_BUTTON_INPUTS);
                    break;
                case ControlHeadIdentifier.LargeSlideSwitch:
                    MovePrioritiesDown(Constants.HIDDEN_LARGE_SLIDE_SWITCH_INPUTS);
                    break;
                case ControlHeadIdentifier.LargeTripleButton:
                    MovePrioritiesDown(Constants.HIDDEN_LARGE_TRIPLE_BUTTON_INPUTS);
                    break;
                case ControlHeadIdentifier.SmallTripleButton:
                    MovePrioritiesDown(Constants.HIDDEN_SIX_AND_SLIDE_INPUTS);
                    break;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Validates that all flash patterns and tone instructions are in the flash pattern list and sirens respectively.
        /// </summary>
        /// <param name="instructions">A list of all tone instructions in the inputs.</param>
        /// <param name="patternList">A pattern list to validate against.</param>
        /// <returns>A value indicating if the sirens are all valid.</returns>
        private bool ValidatePatternList(System.Collections.Generic.List<InstructionBase> instructions, System.Collections.Generic.List<FlashPatternId> patternList)
        {
            // Stops at the first pattern instruction whose Pattern is not a valid position. For
            // example, with three patterns, Pattern 3 returns false. Instructions of other types
            // are skipped, and an empty list returns true.
            foreach (var t in instructions)
            {
                var instruction = t as PatternMaskInstruction;
                var instructionSingle = t as SingleBytePatternInstruction;

                if (instruction != null)
                {
                    if (instruction.Pattern >= patternList.Count)
                    {
                        return false;
                    }
                }
                else if (instructionSingle != null)
                {
                    if (instructionSingle.Pattern >= patternList.Count)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
