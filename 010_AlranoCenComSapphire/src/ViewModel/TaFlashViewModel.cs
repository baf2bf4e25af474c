using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Controllers;
using Alrano.Infrastructure;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Output;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// View model for a traffic-advisor input. It edits the on and flash instructions of states 1–3
    /// of the owner's active input, and of the rear input chosen by location; state 0 is never
    /// touched here. Setters rebuild instructions before they store the new value.
    /// </summary>
    public class TaFlashViewModel : ViewModelBase
    {
        private readonly CenComConfiguration _configuration;
        private bool _disposed;
        private ProgramViewModel _owner;
        private int _activeLampCount;
        private bool _enableFront;
        private OutputType _lightType;

        /// <summary>
        /// Gets a view model of <see cref="InputViewModel"/> type.
        /// </summary>
        public InputViewModel ActiveInputViewModel { get { return _owner.ActiveInputViewModel; } }

        /// <summary>
        /// Gets and sets a value indicating how many lamp groups are active.
        /// </summary>
        public int ActiveLampCount
        {
            get
            {
                return _activeLampCount;
            }

            set
            {
                // Setting the same count again returns early, so instructions are not rebuilt.
                if (value == _activeLampCount)
                    return;

                // The rebuild runs before the field is stored. It uses the new count with the
                // current LightType. If it throws because the helper instruction is missing, the
                // old count stays and no change is raised.
                UpdateArmIntegratedTAInstructions(value, LightType);

                _activeLampCount = value;
                OnPropertyChanged("ActiveLampCount");
            }
        }

        public static Collection<int> AvailableLampCounts
        {
            // A new collection is returned on every read, so changes made by callers are not kept.
            // Valid counts are 4 to 8.
            get { return new Collection<int> { 4, 5, 6, 7, 8 }; }
        }

        /// <summary>
        /// Gets and sets a value indicating whether a front light bar TA is present.
        /// </summary>
        public bool EnableFront
        {
            get
            {
                return _enableFront;
            }

            set
            {
                // Setting the same value again returns early. Adding front instructions twice
                // would append duplicates.
                if (value == _enableFront)
                    return;

                // Adding or removing the front instructions happens before the flag is stored and
                // the change is raised.
                if (value)
                    AddFrontTAInstructions();
                else
                    RemoveFrontTAInstructions();

                _enableFront = value;
                OnPropertyChanged("EnableFront");
            }
        }

        public bool HasFrontTrafficAdvisor
        {
            get { return _configuration.Controller.Lightbar.HasFrontTrafficAdvisor; }
        }

        public bool HasRearTrafficAdvisor
        {
            get { return _configuration.Controller.Lightbar.HasRearTrafficAdvisor; }
        }

        /// <summary>
        /// Gets and sets a value indicating whether the TA is Main or Secondary
        /// </summary>
        public OutputType LightType
        {
            get { return _lightType; }

            set
            {
                if (value == _lightType)
                    return;

                // Same order as ActiveLampCount: rebuild with the current count and the new type,
                // then store. A failed rebuild leaves the old type in place.
                UpdateArmIntegratedTAInstructions(ActiveLampCount, value);

                _lightType = value;
                OnPropertyChanged("LightType");
            }
        }

        public TaFlashViewModel(ProgramViewModel owner)
        {
            if (owner == null)
                throw new ArgumentNullException(Strings.OwnerParameter);

            _owner = owner;
            // Unsubscribed in Dispose. Without that, the owner's event would keep this view model
            // alive.
            _owner.PropertyChanged += owner_PropertyChanged;

            // Captured once, so a later change to owner.Configuration is not seen here.
            _configuration = owner.Configuration;
        }

        /// <summary>
        /// Adds proper instruction that make arm integrated traffic advisor work.
        /// </summary>
        /// <param name="lampCount">How many lamp groups are in the traffic advisor.</param>
        /// <param name="lightType">Type of the traffic advisor.</param>
        private void AddArmIntegratedTAInstructions(int lampCount, OutputType lightType)
        {
            // State 1
            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.ProtocolControlDevice, false, true, TaInstructionHelper.GetBitmap(lampCount, TADirection.DriverAndPassenger));
            ActiveInputViewModel.Input.States[1].Instructions.AddRange(TaInstructionHelper.GetArmTaFlashInstructionsForStateOne(lampCount, lightType));

            // State 2
            ActiveInputViewModel.Input.States[2].UpdateOnInstruction(DeviceId.ProtocolControlDevice, false, true, TaInstructionHelper.GetBitmap(lampCount, TADirection.DriverAndPassenger));
            ActiveInputViewModel.Input.States[2].Instructions.AddRange(TaInstructionHelper.GetArmTaFlashInstructionsForStateTwo(lampCount, lightType));

            // State 3
            ActiveInputViewModel.Input.States[3].UpdateOnInstruction(DeviceId.ProtocolControlDevice, false, true, TaInstructionHelper.GetBitmap(lampCount, TADirection.DriverAndPassenger));
            ActiveInputViewModel.Input.States[3].Instructions.AddRange(TaInstructionHelper.GetArmTaFlashInstructionsForStateThree(lampCount, lightType));

            // This is the GUI command that GUI uses to find the number of lamp-group it controls.
            var helperInstructions = ActiveInputViewModel.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>().Select(instruction => instruction);
            // State 1 must hold exactly one GUI helper instruction; zero or several throw. By this
            // point all three states have already had their instructions added, so a throw leaves
            // them changed.
            if (helperInstructions.Count() != 1)
                throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);

            // Writes the count back into the helper so ParseInstructions can read it again when
            // the input is reopened.
            helperInstructions.ElementAt(0).UpdateArmIntegratedLampCount(lampCount);
        }

        /// <summary>
        /// Adds proper instruction that make light bar integrated traffic advisor work.
        /// </summary>
        private void AddFrontTAInstructions()
        {
            // Begin by updating output group instructions and state status instructions
            // Update Output Groups 1 2 & 3
            var bitIndexes = _configuration.Controller.Lightbar.FrontTABitmapIndexes;
            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.Lightbar, false, true, bitIndexes);

            // Now add tA flash instructions to it.
            ActiveInputViewModel.Input.States[1].Instructions.AddRange(TaInstructionHelper.GetLightbarTaFlashInstructionsForStateOne(_configuration.Controller.Lightbar, TALocation.Front));

            // Repeat all the steps for state number two.
            ActiveInputViewModel.Input.States[2].UpdateOnInstruction(DeviceId.Lightbar, false, true, bitIndexes);

            ActiveInputViewModel.Input.States[2].Instructions.AddRange(TaInstructionHelper.GetLightbarTaFlashInstructionsForStateTwo(_configuration.Controller.Lightbar, TALocation.Front));

            // Same for third state.
            ActiveInputViewModel.Input.States[3].UpdateOnInstruction(DeviceId.Lightbar, false, true, bitIndexes);

            ActiveInputViewModel.Input.States[3].Instructions.AddRange(TaInstructionHelper.GetLightbarTaFlashInstructionsForStateThree(_configuration.Controller.Lightbar, TALocation.Front));

            // Repeat all the steps for upper group
            var offGroup = _configuration.Controller.Lightbar.FrontUpperTABitmapIndexes;
            // The upper group is optional. An empty index list skips its on-bits and flash
            // instructions in all three states.
            if (offGroup.Count > 0)
            {
                ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.Lightbar, false, true, offGroup);

                ActiveInputViewModel.Input.States[1].Instructions.AddRange(TaInstructionHelper.GetLightbarTaFlashInstructionsForStateOne(_configuration.Controller.Lightbar, TALocation.FrontUpper));

                ActiveInputViewModel.Input.States[2].UpdateOnInstruction(DeviceId.Lightbar, false, true, offGroup);

                ActiveInputViewModel.Input.States[2].Instructions.AddRange(TaInstructionHelper.GetLightbarTaFlashInstructionsForStateTwo(_configuration.Controller.Lightbar, TALocation.FrontUpper));

                ActiveInputViewModel.Input.States[3].UpdateOnInstruction(DeviceId.Lightbar, false, true, offGroup);

                ActiveInputViewModel.Input.States[3].Instructions.AddRange(TaInstructionHelper.GetLightbarTaFlashInstructionsForStateThree(_configuration.Controller.Lightbar, TALocation.FrontUpper));
            }

            var lighthead = _configuration.Controller.Lightbar.FrontOffGroup;
            // With no off-group lightheads, nothing needs switching off, so no pattern masks are
            // added.
            if (lighthead.Count == 0)
                return;

            // The front bar writes to the input at the active view's PhysicalId. The rear path
            // uses its location argument instead, so PhysicalId must be a valid index into
            // Controller.Inputs.
            AddOffPatternsToLightingGroups(ActiveInputViewModel.PhysicalId, lighthead);
        }

        /// <summary>
        /// Adds proper instruction that make rear traffic advisor work.
        /// </summary>
        /// <param name="location">The rear-light bar's location.</param>
        private void AddRearTAInstructions(byte location)
        {
            // Begin by updating output group instructions and state status instructions
            // Update Output Groups 1 2 & 3
            var bitIndexes = _configuration.Controller.Lightbar.RearTABitmapIndexes;
            _configuration.Controller.Inputs[location].States[1].UpdateOnInstruction(DeviceId.Lightbar, false, true, bitIndexes);

            // Now add tA flash instructions to it.
            _configuration.Controller.Inputs[location].States[1].Instructions.AddRange(TaInstructionHelper.GetLightbarTaFlashInstructionsForStateOne(_configuration.Controller.Lightbar, TALocation.Rear));

            // Repeat all the steps for state number two.
            _configuration.Controller.Inputs[location].States[2].UpdateOnInstruction(DeviceId.Lightbar, false, true, bitIndexes);

            _configuration.Controller.Inputs[location].States[2].Instructions.AddRange(TaInstructionHelper.GetLightbarTaFlashInstructionsForStateTwo(_configuration.Controller.Lightbar, TALocation.Rear));

            // Same for third state.
            _configuration.Controller.Inputs[location].States[3].UpdateOnInstruction(DeviceId.Lightbar, false, true, bitIndexes);

            _configuration.Controller.Inputs[location].States[3].Instructions.AddRange(TaInstructionHelper.GetLightbarTaFlashInstructionsForStateThree(_configuration.Controller.Lightbar, TALocation.Rear));

            // Repeat all the steps for upper group
            var offGroup = _configuration.Controller.Lightbar.RearUpperTABitmapIndexes;
            // Tests the same collection held in offGroup. When it is empty, the rear upper group
            // is skipped.
            if (_configuration.Controller.Lightbar.RearUpperTABitmapIndexes.Count > 0)
            {
                _configuration.Controller.Inputs[location].States[1].UpdateOnInstruction(DeviceId.Lightbar, false, true, offGroup);

                _configuration.Controller.Inputs[location].States[1].Instructions.AddRange(TaInstructionHelper.GetLightbarTaFlashInstructionsForStateOne(_configuration.Controller.Lightbar, TALocation.RearUpper));

                _configuration.Controller.Inputs[location].States[2].UpdateOnInstruction(DeviceId.Lightbar, false, true, offGroup);

                _configuration.Controller.Inputs[location].States[2].Instructions.AddRange(TaInstructionHelper.GetLightbarTaFlashInstructionsForStateTwo(_configuration.Controller.Lightbar, TALocation.RearUpper));

                _configuration.Controller.Inputs[location].States[3].UpdateOnInstruction(DeviceId.Lightbar, false, true, offGroup);

                _configuration.Controller.Inputs[location].States[3].Instructions.AddRange(TaInstructionHelper.GetLightbarTaFlashInstructionsForStateThree(_configuration.Controller.Lightbar, TALocation.RearUpper));
            }

            var lighthead = _configuration.Controller.Lightbar.RearOffGroup;
            if (lighthead.Count == 0)
                return;

            AddOffPatternsToLightingGroups(location, lighthead);
        }

        /// <summary>
        /// Adds PatternMask instructions to make traffic advisor able to switch off the lighthead.
        /// </summary>
        /// <param name="location">Location of the lightbar of traffic advisor.</param>
        /// <param name="offGroup">Lighthead bitmap indexes.</param>
        private void AddOffPatternsToLightingGroups(byte location, Collection<byte> offGroup)
        {
            // Sets the off-group lightheads' on-bits in states 1–3 before their low-power pattern
            // masks are written.
            _configuration.Controller.Inputs[location].States[1].UpdateOnInstruction(DeviceId.Lightbar, false, true, offGroup);
            _configuration.Controller.Inputs[location].States[2].UpdateOnInstruction(DeviceId.Lightbar, false, true, offGroup);
            _configuration.Controller.Inputs[location].States[3].UpdateOnInstruction(DeviceId.Lightbar, false, true, offGroup);

            foreach (var bitmapIndex in offGroup)
            {
                // Where is lazy, so each ElementAt(0) call runs the search again.
                var outputs = _configuration.Controller.Lightbar.Lightheads.Where(lighthead => lighthead.BitmapIndex == bitmapIndex);
                // Packs two duty cycles into one byte: FlashingMaximumDutyCycle in the high
                // nibble, LowPowerDutyCycle in the low nibble. For example, 10 and 3 give 0xA3
                // (163). Each value must be 0–15, or the low value spills into the high nibble and
                // the cast drops any bits above 8. ElementAt(0) throws if no lighthead has this
                // bitmap index; if several match, only the first is used.
                var source = (byte)(outputs.ElementAt(0).FlashingMaximumDutyCycle << 4 | outputs.ElementAt(0).LowPowerDutyCycle);
                _configuration.Controller.Inputs[location].States[1].UpdatePatternMaskInstruction(DeviceId.Lightbar, bitmapIndex, true, FlashPatternId.LowPower, 0, 0, source);
                _configuration.Controller.Inputs[location].States[2].UpdatePatternMaskInstruction(DeviceId.Lightbar, bitmapIndex, true, FlashPatternId.LowPower, 0, 0, source);
                _configuration.Controller.Inputs[location].States[3].UpdatePatternMaskInstruction(DeviceId.Lightbar, bitmapIndex, true, FlashPatternId.LowPower, 0, 0, source);
            }
        }

        /// <summary>
        /// Gathers/Calculates necessary information about instructions in <see cref="InputViewModel"/>'s state.
        /// </summary>
        private void ParseInstructions()
        {
            // Check how many lamp-group TA is, assume there is only one state that has traffic-advisor.
            var lampCount = ActiveInputViewModel.Input.States[1].Instructions.OfType<SingleBytePatternInstruction>()
                                                .Where(instruction => instruction.DeviceId == DeviceId.ProtocolControlDevice);

            if (lampCount.Count() > 0)
                _lightType = lampCount.ElementAt(0).HighLow == 0xA4 ? OutputType.Main : OutputType.Secondary;

            // Check if there is any tA instructions on the front lightbar.
            var front = ActiveInputViewModel.Input.States[1].Instructions.OfType<SingleBytePatternInstruction>()
                                                .Where(instruction => instruction.DeviceId == DeviceId.Lightbar &&
                                                 _configuration.Controller.Lightbar.FrontTABitmapIndexes.Contains(instruction.OutputNumber));

            // Any state 1 lightbar pattern on a front TA index counts as the front section being
            // present.
            _enableFront = front.Count() > 0;

            // This is the GUI command that GUI uses to find the number of lamp-group it controls.
            var helperInstructions = ActiveInputViewModel.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>().Select(instruction => instruction);
            // Same rule as when adding: exactly one helper instruction in state 1, or this throws
            // before any field or change notification is touched.
            if (helperInstructions.Count() != 1)
                throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);

            var source = (byte)helperInstructions.ElementAt(0).Helper;
            // The helper's high nibble holds the lamp-group count, so a helper of 0x63 gives 6.
            // The field is set directly so the setter doesn't rebuild instructions while they are
            // only being read.
            _activeLampCount = source >> 4;
            // Raised by hand because ParseInstructions sets the fields directly, bypassing the
            // setters that would raise these changes.
            OnPropertyChanged("ActiveLampCount");
            OnPropertyChanged("LightType");
            OnPropertyChanged("EnableFront");
        }

        /// <summary>
        /// Removes arm integrated traffic advisor instructions from all three states.
        /// </summary>
        private void RemoveArmIntegratedTAInstructions()
        {
            var states = ActiveInputViewModel.Input.States;

            // Clears on-bits 0–7 whatever the old count was. This covers every entry in
            // AvailableLampCounts, up to 8 groups, so no bit from a larger earlier count is left
            // set.
            states[1].UpdateOnInstruction(DeviceId.ProtocolControlDevice, false, false, new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            states[1].RemoveArmSingleBytePatternInstructions();

            states[2].UpdateOnInstruction(DeviceId.ProtocolControlDevice, false, false, new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            states[2].RemoveArmSingleBytePatternInstructions();

            states[3].UpdateOnInstruction(DeviceId.ProtocolControlDevice, false, false, new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            states[3].RemoveArmSingleBytePatternInstructions();
        }

        /// <summary>
        /// Removes front light bar traffic advisor instructions from all three states.
        /// </summary>
        private void RemoveFrontTAInstructions()
        {
            var lightbar = _configuration.Controller.Lightbar;
            var states = ActiveInputViewModel.Input.States;

            states[1].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.FrontTABitmapIndexes);
            states[2].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.FrontTABitmapIndexes);
            states[3].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.FrontTABitmapIndexes);

            foreach (var bitmapIndex in lightbar.FrontTABitmapIndexes)
            {
                states[1].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                states[2].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                states[3].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
            }

            // Same for the upper group
            if (lightbar.FrontUpperTABitmapIndexes.Count > 0)
            {
                states[1].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.FrontUpperTABitmapIndexes);
                states[2].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.FrontUpperTABitmapIndexes);
                states[3].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.FrontUpperTABitmapIndexes);

                foreach (var bitmapIndex in lightbar.FrontUpperTABitmapIndexes)
                {
                    states[1].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                    states[2].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                    states[3].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                }
            }

            // Switch off lightheads and drop their pattern masks
            states[1].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.FrontOffGroup);
            // Takes no bitmap index, so it is called once per state rather than once per off-group
            // lighthead.
            states[1].RemoveLightbarPatternMaskInstructions();

            states[2].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.FrontOffGroup);
            states[2].RemoveLightbarPatternMaskInstructions();

            states[3].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.FrontOffGroup);
            states[3].RemoveLightbarPatternMaskInstructions();
        }

        /// <summary>
        /// Removes rear traffic advisor instructions from all three states.
        /// </summary>
        /// <param name="location">The rear traffic advisor lightbar location.</param>
        private void RemoveRearTAInstructions(byte location)
        {
            var lightbar = _configuration.Controller.Lightbar;
            var states = _configuration.Controller.Inputs[location].States;

            states[1].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.RearTABitmapIndexes);
            states[2].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.RearTABitmapIndexes);
            states[3].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.RearTABitmapIndexes);

            foreach (var bitmapIndex in lightbar.RearTABitmapIndexes)
            {
                states[1].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                states[2].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                states[3].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
            }

            // Same for the upper group
            if (lightbar.RearUpperTABitmapIndexes.Count > 0)
            {
                states[1].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.RearUpperTABitmapIndexes);
                states[2].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.RearUpperTABitmapIndexes);
                states[3].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.RearUpperTABitmapIndexes);

                foreach (var bitmapIndex in lightbar.RearUpperTABitmapIndexes)
                {
                    states[1].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                    states[2].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                    states[3].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                }
            }

            // Switch off lightheads and drop their pattern masks
            states[1].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.RearOffGroup);
            states[1].RemoveLightbarPatternMaskInstructions();

            states[2].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.RearOffGroup);
            states[2].RemoveLightbarPatternMaskInstructions();

            states[3].UpdateOnInstruction(DeviceId.Lightbar, false, false, lightbar.RearOffGroup);
            states[3].RemoveLightbarPatternMaskInstructions();
        }

        /// <summary>
        /// Updates arm integrated traffic advisor instructions.
        /// </summary>
        /// <param name="lampCount">How many lamp-groups are there for traffic advisor.</param>
        /// <param name="lightType">Type of the traffic advisor.</param>
        private void UpdateArmIntegratedTAInstructions(int lampCount, OutputType lightType)
        {
            // Remove comes first because the add step appends with AddRange. Adding without
            // removing would duplicate the flash instructions in each state.
            RemoveArmIntegratedTAInstructions();

            AddArmIntegratedTAInstructions(lampCount, lightType);
        }

        /// <summary>
        /// Updates rear traffic advisor instructions.
        /// </summary>
        /// <param name="location">The rear traffic advisor lightbar location.</param>
        public void UpdateRearTAInstructions(byte location)
        {
            // Without a rear traffic advisor on the lightbar, this call does nothing and leaves
            // the rear input unchanged.
            if (!HasRearTrafficAdvisor)
                return;

            // Remove then add, for the same reason as the arm rebuild: the add step only appends
            // instructions.
            RemoveRearTAInstructions(location);
            AddRearTAInstructions(location);
        }

        #region Event Handlers

        /// <summary>
        /// Parses instructions when active input view refreshes.
        /// </summary>
        /// <param name="sender">The owner of the event.</param>
        /// <param name="e">the event data.</param>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");
                // Instructions are parsed only for inputs whose macro is TrafficAdvisor. For any
                // other input, the three fields keep their earlier values.
                if (ActiveInputViewModel.Input.GetMacro() == Macro.TrafficAdvisor)
                {
                    ParseInstructions();
                }
            }
        }

        /// <summary>
        /// The _disposed guard makes repeated calls harmless; the handler is removed only once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_owner != null)
                    {
                        _owner.PropertyChanged -= owner_PropertyChanged;
                    }
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
