/*
 * Lets a view edit the TA setup of the owner's active input by rewriting instructions in its
 * states 1, 2 and 3, which the code pairs with Left, Right and Both TA displays. Each property
 * setter removes the affected instructions and adds them again from the new value and the other
 * current properties, then stores the value and raises PropertyChanged. ParseInstructions works
 * the other way: it reads the patterns, light type, lamp count and invert flags back out of the
 * instructions when the owner switches to an input whose macro is MacroTALeft. Lamp count and both
 * invert flags are also kept in the single GuiTaHelperInstruction of state 1, which must exist or
 * an ArgumentException is thrown. All lightbar data comes from the configuration's controller,
 * cast to CoreController on each use.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Controllers;
using Alrano.Infrastructure;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;

#endregion

namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// Holds no instructions itself; every setting is stored in the active input's states, and the
    /// backing fields only mirror what was last written or parsed.
    /// </summary>
    public class TaDirectionViewModel :
        ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Taken from the owner once in the constructor. Each lightbar lookup casts its Controller
        /// to CoreController, so a controller of another type fails with InvalidCastException.
        /// </summary>
        private readonly CenComConfiguration _configuration;

        /// <summary>
        /// Set by Dispose so the owner's event is unsubscribed at most once.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Source of ActiveInputViewModel and OutputsColumnViewModel; its PropertyChanged event is
        /// what triggers ParseInstructions.
        /// </summary>
        private ProgramViewModel _owner;

        /// <summary>
        /// This and the following pattern, lamp count and invert fields are written directly by
        /// ParseInstructions and by the remove commands, bypassing the setters so that no
        /// instructions get rewritten.
        /// </summary>
        private bool _activeArmInvert;
        private int _activeArmTALampCount;
        private TAFlashPattern _activeArmRearTAPattern;

        private bool _activeFrontInvert;
        private TAFlashPattern _activeFrontTAPattern;

        /// <summary>
        /// Read back from the HighLow byte of the arm instruction during parsing, and passed to
        /// TaInstructionHelper whenever arm instructions are added.
        /// </summary>
        private OutputType _lightType;

        private ICommand _removeArmRearTACommand;
        private ICommand _removeFrontTACommand;

        /// <summary>
        /// Mirrors bit 0x08 of the state 3 two-wire pattern-mask instruction as read by
        /// ParseInstructions.
        /// </summary>
        private bool _twoWireEnabled;

        #endregion // Private Fields

        #region Public Properties

        /// <summary>
        /// Read through to the owner on every get, so each method below writes to whichever input
        /// is active at the time of the call, not necessarily the one parsed last.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            get { return _owner.ActiveInputViewModel; }
        }

        public bool ActiveArmInvert
        {
            get { return _activeArmInvert; }
            set
            {
                if (value == _activeArmInvert)
                {
                    return;
                }

                // The update runs before the field is assigned, so the helper reads the pattern
                // and lamp count from the other properties and takes only the new flag from value.
                // If it throws, the field keeps its old value even though the instructions were
                // already rewritten.
                UpdateActiveArmInvertStatus(value);
                _activeArmInvert = value;
                OnPropertyChanged("ActiveArmInvert");
            }
        }

        public int ActiveArmTALampCount
        {
            get { return _activeArmTALampCount; }
            set
            {
                if (value == _activeArmTALampCount)
                {
                    return;
                }

                // Same order as ActiveArmInvert: instructions and the helper are rewritten with
                // the new count before it is stored.
                UpdateActiveArmTALampCount(value);
                _activeArmTALampCount = value;
                OnPropertyChanged("ActiveArmTALampCount");
            }
        }

        public TAFlashPattern ActiveArmRearTAPattern
        {
            get { return _activeArmRearTAPattern; }
            set
            {
                // Null is ignored, so the pattern can only be cleared through
                // RemoveArmRearTACommand, which writes the field directly.
                if (value == null)
                {
                    return;
                }

                if (value == _activeArmRearTAPattern)
                {
                    return;
                }

                // Rewrites both the arm-integrated and the rear lightbar instructions for the new
                // pattern, using the current lamp count and arm invert flag.
                UpdateActiveArmRearTAPattern(value);
                _activeArmRearTAPattern = value;
                OnPropertyChanged("ActiveArmRearTAPattern");
            }
        }

        public bool ActiveFrontInvert
        {
            get { return _activeFrontInvert; }
            set
            {
                if (value == _activeFrontInvert)
                {
                    return;
                }

                UpdateActiveFrontInvertStatus(value);
                _activeFrontInvert = value;
                OnPropertyChanged("ActiveFrontInvert");
            }
        }

        public TAFlashPattern ActiveFrontTAPattern
        {
            get { return _activeFrontTAPattern; }
            set
            {
                // Null is ignored here too; clearing goes through RemoveFrontTACommand.
                if (value == null)
                {
                    return;
                }

                if (value == _activeFrontTAPattern)
                {
                    return;
                }

                // Only the front lightbar instructions are rewritten; the arm and rear ones stay
                // as they are.
                UpdateActiveFrontTAPattern(value);
                _activeFrontTAPattern = value;
                OnPropertyChanged("ActiveFrontTAPattern");
            }
        }

        public static Collection<int> AvailableLampCounts
        {
            // Builds a new collection on each get. ParseInstructions reads the count back as the
            // helper byte shifted right by four.
            get { return new Collection<int> { 4, 5, 6, 7, 8 }; }
        }

        public static Collection<TAFlashPattern> AvailableTAPatterns
        {
            // Static, so every instance offers the same patterns from PatternReader.
            get { return PatternReader.UniqueTAPatterns; }
        }

        public bool HasFrontTrafficAdvisor
        {
            // Read live from the lightbar on each get with nothing cached; ParseInstructions
            // raises its change notification, while HasRearTrafficAdvisor never gets one from this
            // class.
            get { return ((CoreController)_configuration.Controller).Lightbar.HasFrontTrafficAdvisor; }
        }

        public bool HasRearTrafficAdvisor
        {
            get { return ((CoreController)_configuration.Controller).Lightbar.HasRearTrafficAdvisor; }
        }

        public OutputType LightType
        {
            get { return _lightType; }
            set
            {
                if (value == _lightType)
                {
                    return;
                }

                // UpdateArmTALightType retypes the existing arm instructions first. Later
                // AddArmIntegratedTAInstructions calls read this property, so instructions added
                // after this point carry the new type.
                UpdateArmTALightType(value);
                _lightType = value;
                OnPropertyChanged("LightType");
            }
        }

        public ICommand RemoveArmRearTACommand
        {
            get
            {
                // Created on first get and cached, so bindings always see the same command
                // instance.
                return _removeArmRearTACommand ??
                    (_removeArmRearTACommand = new RelayCommand(param => RemoveArmRearTACommandExecuted()));
            }
        }

        public ICommand RemoveFrontTACommand
        {
            get
            {
                return _removeFrontTACommand ??
                    (_removeFrontTACommand = new RelayCommand(param => RemoveFrontTACommandExecuted()));
            }
        }

        public bool TwoWireEnabled
        {
            get { return _twoWireEnabled; }
            set
            {
                if (value == _twoWireEnabled)
                {
                    return;
                }

                // Unlike the other setters, the field is assigned before UpdateTwoWireTA runs, so
                // code that reads TwoWireEnabled during that update sees the new value.
                _twoWireEnabled = value;
                UpdateTwoWireTA(value);
                OnPropertyChanged("TwoWireEnabled");
            }
        }

        #endregion // Public Properties

        #region Constructors

        /// <summary>
        /// Throws ArgumentNullException for a null owner. Subscribes to the owner's
        /// PropertyChanged, which Dispose undoes. No parsing happens here, so the backing fields
        /// keep their defaults until the owner reports a new ActiveInputViewModel.
        /// </summary>
        public TaDirectionViewModel(ProgramViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }

            _owner = owner;
            _owner.PropertyChanged += owner_PropertyChanged;
            _configuration = owner.Configuration;
        }
        #endregion // Constructors

        #region Private Methods

        /// <summary>
        /// Writes arm-integrated instructions into states 1 to 3. Each state gets its bitmap turned
        /// on for OBZarmintegrated, the pattern instructions from TaInstructionHelper appended for
        /// one direction, and its TA display set. With invert false, state 1 gets Left and state 2
        /// gets Right; with invert true those two bitmaps and instruction sets swap, but the
        /// displays stay Left and Right. State 3 always uses Both. A null pattern writes nothing,
        /// so removing first and then adding with null leaves the arm empty.
        /// </summary>
        private void AddArmIntegratedTAInstructions(TAFlashPattern pattern, int lampCount, bool invert)
        {
            if (pattern == null)
            {
                return;
            }

            var direction = invert ? TADirection.Right : TADirection.Left;

            var bitmap = TaInstructionHelper.GetBitmap(lampCount, direction);
            // Instructions are appended, not replaced, so callers run
            // RemoveArmIntegratedTAInstructions first; calling this twice without it would leave
            // two copies.
            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.OBZarmintegrated, false, true, bitmap);
            var instructions = TaInstructionHelper.GetArmTaInstructions(pattern, lampCount, direction, LightType);
            ActiveInputViewModel.Input.States[1].Instructions.AddRange(instructions);
            ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Left);

            direction = invert ? TADirection.Left : TADirection.Right;
            bitmap = TaInstructionHelper.GetBitmap(lampCount, direction);
            ActiveInputViewModel.Input.States[2].UpdateOnInstruction(DeviceId.OBZarmintegrated, false, true, bitmap);
            instructions = TaInstructionHelper.GetArmTaInstructions(pattern, lampCount, direction, LightType);
            ActiveInputViewModel.Input.States[2].Instructions.AddRange(instructions);
            ActiveInputViewModel.Input.States[2].UpdateTADisplay(TADirection.Right);

            bitmap = TaInstructionHelper.GetBitmap(lampCount, TADirection.Both);
            ActiveInputViewModel.Input.States[3].UpdateOnInstruction(DeviceId.OBZarmintegrated, false, true, bitmap);
            instructions = TaInstructionHelper.GetArmTaInstructions(pattern, lampCount, TADirection.Both, LightType);
            ActiveInputViewModel.Input.States[3].Instructions.AddRange(instructions);
            ActiveInputViewModel.Input.States[3].UpdateTADisplay(TADirection.Both);
        }

        /// <summary>
        /// Same three-state layout as the arm version, but for the lightbar's front TA bitmap
        /// indexes under DeviceId.PatternController. It then handles the front upper indexes when
        /// there are any, and the front off group last. Returns without writing anything when
        /// pattern is null or the lightbar has no front TA.
        /// </summary>
        private void AddFrontTAInstructions(TAFlashPattern pattern, bool invert)
        {
            if (pattern == null)
            {
                return;
            }
            if (!((CoreController)_configuration.Controller).Lightbar.HasFrontTrafficAdvisor)
            {
                return;
            }

            var direction = invert ? TADirection.Right : TADirection.Left;
            // The same index collection is turned on in all three states; only the direction
            // passed to TaInstructionHelper differs between them.
            var bitmapIndexes = ((CoreController)_configuration.Controller).Lightbar.FrontTABitmapIndexes;
            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.PatternController, false, true,
                bitmapIndexes);
            var instructions = TaInstructionHelper.GetLightbarTaDirectionInstructions(
                ((CoreController)_configuration.Controller).Lightbar, pattern, TALocation.Front, direction);
            ActiveInputViewModel.Input.States[1].Instructions.AddRange(instructions);
            // The lower front block sets the display only when no arm/rear pattern is active. With
            // an arm/rear pattern set, only the upper front block, if present, touches the display
            // here.
            if (ActiveArmRearTAPattern == null)
            {
                ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Left);
            }

            direction = invert ? TADirection.Left : TADirection.Right;
            ActiveInputViewModel.Input.States[2].UpdateOnInstruction(DeviceId.PatternController, false, true,
                bitmapIndexes);
            instructions = TaInstructionHelper.GetLightbarTaDirectionInstructions(
                ((CoreController)_configuration.Controller).Lightbar, pattern, TALocation.Front, direction);
            ActiveInputViewModel.Input.States[2].Instructions.AddRange(instructions);
            if (ActiveArmRearTAPattern == null)
            {
                ActiveInputViewModel.Input.States[2].UpdateTADisplay(TADirection.Right);
            }

            ActiveInputViewModel.Input.States[3].UpdateOnInstruction(DeviceId.PatternController, false, true,
                bitmapIndexes);
            instructions = TaInstructionHelper.GetLightbarTaDirectionInstructions(
                ((CoreController)_configuration.Controller).Lightbar, pattern, TALocation.Front, TADirection.Both);
            ActiveInputViewModel.Input.States[3].Instructions.AddRange(instructions);
            if (ActiveArmRearTAPattern == null)
            {
                ActiveInputViewModel.Input.States[3].UpdateTADisplay(TADirection.Both);
            }

            var upperBitmapIndexes = ((CoreController)_configuration.Controller).Lightbar.FrontUpperTABitmapIndexes;
            // Upper indexes are optional; an empty collection skips this whole block.
            if (upperBitmapIndexes.Count > 0)
            {
                ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.PatternController, false, true,
                    upperBitmapIndexes);
                instructions = TaInstructionHelper.GetLightbarTaDirectionInstructions(
                    ((CoreController)_configuration.Controller).Lightbar, pattern, TALocation.FrontUpper, TADirection.Left);
                ActiveInputViewModel.Input.States[1].Instructions.AddRange(instructions);
                ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Left);

                ActiveInputViewModel.Input.States[2].UpdateOnInstruction(DeviceId.PatternController, false, true,
                    upperBitmapIndexes);
                instructions = TaInstructionHelper.GetLightbarTaDirectionInstructions(
                    ((CoreController)_configuration.Controller).Lightbar, pattern, TALocation.FrontUpper, TADirection.Right);
                ActiveInputViewModel.Input.States[2].Instructions.AddRange(instructions);
                ActiveInputViewModel.Input.States[2].UpdateTADisplay(TADirection.Right);

                ActiveInputViewModel.Input.States[3].UpdateOnInstruction(DeviceId.PatternController, false, true,
                    upperBitmapIndexes);
                instructions = TaInstructionHelper.GetLightbarTaDirectionInstructions(
                    ((CoreController)_configuration.Controller).Lightbar, pattern, TALocation.FrontUpper, TADirection.Both);
                ActiveInputViewModel.Input.States[3].Instructions.AddRange(instructions);
                ActiveInputViewModel.Input.States[3].UpdateTADisplay(TADirection.Both);
            }

            var offGroup = ((CoreController)_configuration.Controller).Lightbar.FrontOffGroup;
            // An empty off group ends the method. Otherwise the off group is written to the
            // controller's input at the active input's PhysicalId.
            if (offGroup.Count == 0)
            {
                return;
            }

            AddOffPatternsToLightingGroups(ActiveInputViewModel.PhysicalId, offGroup);
        }

        /// <summary>
        /// Turns the off group's indexes on in states 1 to 3 of the controller input at location.
        /// Each index then gets a pattern-mask instruction with zeros in the three middle arguments
        /// and a duty byte built from its lighthead.
        /// </summary>
        private void AddOffPatternsToLightingGroups(byte location, Collection<byte> offGroup)
        {
            ((CoreController)_configuration.Controller).Inputs[location].States[1].UpdateOnInstruction(DeviceId.PatternController, false, true, offGroup);
            ((CoreController)_configuration.Controller).Inputs[location].States[2].UpdateOnInstruction(DeviceId.PatternController, false, true, offGroup);
            ((CoreController)_configuration.Controller).Inputs[location].States[3].UpdateOnInstruction(DeviceId.PatternController, false, true, offGroup);

            foreach (var bitmapIndex in offGroup)
            {
                // Lazy query. ElementAt(0) below throws ArgumentOutOfRangeException if no
                // lighthead has this BitmapIndex, and when several match only the first is used.
                var lighthead =
                    ((CoreController)_configuration.Controller).Lightbar.Lightheads.Where(
                        lighthead1 => lighthead1.BitmapIndex == bitmapIndex);

                // Puts FlashingMaximumDutyCycle in the high nibble and LowPowerDutyCycle in the
                // low nibble; for example, 5 and 3 give 0x53.
                var dualMargin = (byte)(lighthead.ElementAt(0).FlashingMaximumDutyCycle << 4 |
                                              lighthead.ElementAt(0).LowPowerDutyCycle);

                ((CoreController)_configuration.Controller).Inputs[location].States[1].UpdatePatternMaskInstruction(
                    DeviceId.PatternController, bitmapIndex, true, 0, 0, 0, dualMargin);

                ((CoreController)_configuration.Controller).Inputs[location].States[2].UpdatePatternMaskInstruction(
                    DeviceId.PatternController, bitmapIndex, true, 0, 0, 0, dualMargin);

                ((CoreController)_configuration.Controller).Inputs[location].States[3].UpdatePatternMaskInstruction(
                    DeviceId.PatternController, bitmapIndex, true, 0, 0, 0, dualMargin);
            }
        }

        public void AddRearTAInstructions(TAFlashPattern pattern)
        {
            // Convenience overload that targets the active input through its PhysicalId.
            AddRearTAInstructions(ActiveInputViewModel.PhysicalId, pattern);
        }

        /// <summary>
        /// Writes rear TA instructions straight into the controller's input at location, so it can
        /// set up inputs other than the active one. The rear has no invert: state 1 always gets
        /// Left and state 2 always gets Right. Returns early when the lightbar has no rear TA.
        /// </summary>
        public void AddRearTAInstructions(byte location, TAFlashPattern pattern)
        {
            if (!((CoreController)_configuration.Controller).Lightbar.HasRearTrafficAdvisor)
            {
                return;
            }

            // As on the front, the same index set is turned on in each state and the direction
            // goes only to the instruction helper.
            var bitmapIndexes = ((CoreController)_configuration.Controller).Lightbar.RearTABitmapIndexes;
            ((CoreController)_configuration.Controller).Inputs[location].States[1].UpdateOnInstruction(DeviceId.PatternController,
                false, true, bitmapIndexes);
            var instructions = TaInstructionHelper.GetLightbarTaDirectionInstructions(
                ((CoreController)_configuration.Controller).Lightbar, pattern, TALocation.Rear, TADirection.Left);
            ((CoreController)_configuration.Controller).Inputs[location].States[1].Instructions.AddRange(instructions);
            ((CoreController)_configuration.Controller).Inputs[location].States[1].UpdateTADisplay(TADirection.Left);

            ((CoreController)_configuration.Controller).Inputs[location].States[2].UpdateOnInstruction(DeviceId.PatternController,
                false, true, bitmapIndexes);
            instructions = TaInstructionHelper.GetLightbarTaDirectionInstructions(
                ((CoreController)_configuration.Controller).Lightbar, pattern, TALocation.Rear, TADirection.Right);
            ((CoreController)_configuration.Controller).Inputs[location].States[2].Instructions.AddRange(instructions);
            ((CoreController)_configuration.Controller).Inputs[location].States[2].UpdateTADisplay(TADirection.Right);

            ((CoreController)_configuration.Controller).Inputs[location].States[3].UpdateOnInstruction(DeviceId.PatternController,
                false, true, bitmapIndexes);
            instructions = TaInstructionHelper.GetLightbarTaDirectionInstructions(
                ((CoreController)_configuration.Controller).Lightbar, pattern, TALocation.Rear, TADirection.Both);
            ((CoreController)_configuration.Controller).Inputs[location].States[3].Instructions.AddRange(instructions);
            ((CoreController)_configuration.Controller).Inputs[location].States[3].UpdateTADisplay(TADirection.Both);

            var upperBitmapIndexes = ((CoreController)_configuration.Controller).Lightbar.RearUpperTABitmapIndexes;
            // Upper rear indexes are optional; an empty collection skips this block.
            if (upperBitmapIndexes.Count > 0)
            {
                ((CoreController)_configuration.Controller).Inputs[location].States[1].UpdateOnInstruction(DeviceId.PatternController,
                    false, true, upperBitmapIndexes);
                instructions = TaInstructionHelper.GetLightbarTaDirectionInstructions(
                    ((CoreController)_configuration.Controller).Lightbar, pattern, TALocation.RearUpper, TADirection.Left);
                ((CoreController)_configuration.Controller).Inputs[location].States[1].Instructions.AddRange(instructions);
                ((CoreController)_configuration.Controller).Inputs[location].States[1].UpdateTADisplay(TADirection.Left);

                ((CoreController)_configuration.Controller).Inputs[location].States[2].UpdateOnInstruction(DeviceId.PatternController,
                    false, true, upperBitmapIndexes);
                instructions = TaInstructionHelper.GetLightbarTaDirectionInstructions(
                    ((CoreController)_configuration.Controller).Lightbar, pattern, TALocation.RearUpper, TADirection.Right);
                ((CoreController)_configuration.Controller).Inputs[location].States[2].Instructions.AddRange(instructions);
                ((CoreController)_configuration.Controller).Inputs[location].States[2].UpdateTADisplay(TADirection.Right);

                ((CoreController)_configuration.Controller).Inputs[location].States[3].UpdateOnInstruction(DeviceId.PatternController,
                    false, true, upperBitmapIndexes);
                instructions = TaInstructionHelper.GetLightbarTaDirectionInstructions(
                    ((CoreController)_configuration.Controller).Lightbar, pattern, TALocation.RearUpper, TADirection.Both);
                ((CoreController)_configuration.Controller).Inputs[location].States[3].Instructions.AddRange(instructions);
                ((CoreController)_configuration.Controller).Inputs[location].States[3].UpdateTADisplay(TADirection.Both);
            }

            var offGroup = ((CoreController)_configuration.Controller).Lightbar.RearOffGroup;
            // An empty rear off group ends the method before any pattern-mask instructions are
            // written.
            if (offGroup.Count == 0)
            {
                return;
            }

            AddOffPatternsToLightingGroups(location, offGroup);
        }

        /// <summary>
        /// Rebuilds the fields from the active input's instructions without going through the
        /// setters, because their update helpers would remove and rewrite instructions. Change
        /// notifications are raised by hand at the end instead.
        /// </summary>
        private void ParseInstructions()
        {
            // Two-wire is read from state 3. Exactly one OBZarmintegrated pattern-mask instruction
            // with Pattern 0x01 must exist, and bit 0x08 of it gives the flag.
            var twoWireTAInstructions = ActiveInputViewModel.Input.States[3].Instructions
                .OfType<PatternMaskInstruction>()
                .Where(instruction => instruction.DeviceId == DeviceId.OBZarmintegrated &&
                                      instruction.Pattern == (byte)0x01);
            if (twoWireTAInstructions.Count() == 1)
            {
                // This is the one value set through its property, so a change here also runs
                // UpdateTwoWireTA. With zero or several matches, TwoWireEnabled keeps its prior
                // value.
                TwoWireEnabled = twoWireTAInstructions.ElementAt(0).IsBitHigh(0x08);
            }

            // The arm pattern and light type come from the first OBZarmintegrated single-byte
            // pattern instruction of state 1. With none, the arm pattern is cleared and LightType
            // is left unchanged.
            var rearTAInstructions = ActiveInputViewModel.Input.States[1].Instructions
                .OfType<SingleBytePatternInstruction>()
                .Where(instruction => instruction.DeviceId == DeviceId.OBZarmintegrated);
            if (rearTAInstructions.Count() == 0)
            {
                _activeArmRearTAPattern = null;
            }
            else
            {
                var patternId = (FlashPatternId)rearTAInstructions.ElementAt(0).Pattern;
                _activeArmRearTAPattern = PatternReader.GetUniqueTAPattern(patternId);
                // A HighLow of 0xA4 maps to Flashing; any other value maps to Takedown.
                _lightType = rearTAInstructions.ElementAt(0).HighLow == 0xA4 ? OutputType.Flashing : OutputType.Takedown;
            }

            // A front pattern is found as a PatternController instruction in state 1 whose
            // OutputNumber is one of the front TA bitmap indexes. The first match decides, and the
            // upper front indexes are not consulted.
            var frontTAInstructions = ActiveInputViewModel.Input.States[1].Instructions
                .OfType<SingleBytePatternInstruction>()
                .Where(instruction => instruction.DeviceId == DeviceId.PatternController &&
                                      ((CoreController)_configuration.Controller).Lightbar.FrontTABitmapIndexes.Contains(
                                          instruction.OutputNumber));
            if (frontTAInstructions.Count() == 0)
            {
                _activeFrontTAPattern = null;
            }
            else
            {
                var patternId = (FlashPatternId)frontTAInstructions.ElementAt(0).Pattern;
                _activeFrontTAPattern = PatternReader.GetUniqueTAPattern(patternId);
            }

            var helperInstructions =
                ActiveInputViewModel.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>()
                    .Select(instruction => instruction);
            // Exactly one helper instruction is required. None or several throw ArgumentException,
            // after the pattern fields above have already been overwritten.
            if (helperInstructions.Count() != 1)
            {
                throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);
            }
            var helper = helperInstructions.ElementAt(0).Helper;
            // Helper byte as read here: the high nibble is the lamp count, bit 0x04 is the arm
            // invert and bit 0x02 is the front invert. For example, 0x64 gives lamp count 6, arm
            // invert true and front invert false.
            _activeArmTALampCount = helper >> 4;
            _activeArmInvert = ((helper & 0x04) == 0x04);
            _activeFrontInvert = ((helper & 0x02) == 0x02);

            // HasRearTrafficAdvisor and TwoWireEnabled get no notification here; TwoWireEnabled
            // raises its own when its setter changes it.
            OnPropertyChanged("ActiveArmRearTAPattern");
            OnPropertyChanged("ActiveFrontTAPattern");
            OnPropertyChanged("ActiveArmTALampCount");
            OnPropertyChanged("ActiveArmInvert");
            OnPropertyChanged("ActiveFrontInvert");
            OnPropertyChanged("HasFrontTrafficAdvisor");
            OnPropertyChanged("LightType");
        }

        /// <summary>
        /// Turns off all eight OBZarmintegrated indexes 0 to 7 in states 1 to 3, passing false
        /// where the add path passes true. It then removes the arm single-byte pattern instructions
        /// from each state.
        /// </summary>
        private void RemoveArmIntegratedTAInstructions()
        {
            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.OBZarmintegrated, false, false,
                new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            ActiveInputViewModel.Input.States[1].RemoveArmSingleBytePatternInstructions();

            ActiveInputViewModel.Input.States[2].UpdateOnInstruction(DeviceId.OBZarmintegrated, false, false,
                 new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            ActiveInputViewModel.Input.States[2].RemoveArmSingleBytePatternInstructions();

            ActiveInputViewModel.Input.States[3].UpdateOnInstruction(DeviceId.OBZarmintegrated, false, false,
                 new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            ActiveInputViewModel.Input.States[3].RemoveArmSingleBytePatternInstructions();
        }

        /// <summary>
        /// Clears the arm, rear and TA display instructions, then resets the pattern and invert
        /// through their fields so that no setter rewrites anything. Lamp count, light type and the
        /// helper instruction are left as they are.
        /// </summary>
        private void RemoveArmRearTACommandExecuted()
        {
            RemoveArmIntegratedTAInstructions();
            RemoveRearTAInstructions();
            RemoveUpdateTADisplayInstructions();

            _activeArmRearTAPattern = null;
            OnPropertyChanged("ActiveArmRearTAPattern");
            _activeArmInvert = false;
            OnPropertyChanged("ActiveArmInvert");
        }

        /// <summary>
        /// Runs the same display removal as the arm/rear command. No display is added back
        /// afterwards for an arm/rear pattern that is still set.
        /// </summary>
        private void RemoveFrontTACommandExecuted()
        {
            RemoveFrontTAInstructions();
            RemoveUpdateTADisplayInstructions();

            _activeFrontTAPattern = null;
            OnPropertyChanged("ActiveFrontTAPattern");
            _activeFrontInvert = false;
            OnPropertyChanged("ActiveFrontInvert");
        }

        /// <summary>
        /// Undoes AddFrontTAInstructions in states 1 to 3. Front indexes are turned off and their
        /// single-byte instructions removed one index at a time, the same follows for upper front
        /// indexes when there are any, and then the front off group is turned off and the lightbar
        /// pattern-mask instructions are removed. The off-group step runs even when FrontOffGroup
        /// is empty or the lightbar has no front TA.
        /// </summary>
        private void RemoveFrontTAInstructions()
        {
            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.PatternController, false, false,
                ((CoreController)_configuration.Controller).Lightbar.FrontTABitmapIndexes);
            ActiveInputViewModel.Input.States[2].UpdateOnInstruction(DeviceId.PatternController, false, false,
                ((CoreController)_configuration.Controller).Lightbar.FrontTABitmapIndexes);
            ActiveInputViewModel.Input.States[3].UpdateOnInstruction(DeviceId.PatternController, false, false,
                ((CoreController)_configuration.Controller).Lightbar.FrontTABitmapIndexes);
            foreach (var bitmapIndex in ((CoreController)_configuration.Controller).Lightbar.FrontTABitmapIndexes)
            {
                ActiveInputViewModel.Input.States[1].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                ActiveInputViewModel.Input.States[2].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                ActiveInputViewModel.Input.States[3].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
            }

            if (((CoreController)_configuration.Controller).Lightbar.FrontUpperTABitmapIndexes.Count > 0)
            {
                ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.PatternController, false, false,
                    ((CoreController)_configuration.Controller).Lightbar.FrontUpperTABitmapIndexes);
                ActiveInputViewModel.Input.States[2].UpdateOnInstruction(DeviceId.PatternController, false, false,
                    ((CoreController)_configuration.Controller).Lightbar.FrontUpperTABitmapIndexes);
                ActiveInputViewModel.Input.States[3].UpdateOnInstruction(DeviceId.PatternController, false, false,
                    ((CoreController)_configuration.Controller).Lightbar.FrontUpperTABitmapIndexes);
                foreach (var bitmapIndex in ((CoreController)_configuration.Controller).Lightbar.FrontUpperTABitmapIndexes)
                {
                    ActiveInputViewModel.Input.States[1].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                    ActiveInputViewModel.Input.States[2].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                    ActiveInputViewModel.Input.States[3].RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                }
            }

            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.PatternController, false, false,
                ((CoreController)_configuration.Controller).Lightbar.FrontOffGroup);
            ActiveInputViewModel.Input.States[1].RemoveLightbarPatternMaskInstructions();
            ActiveInputViewModel.Input.States[2].UpdateOnInstruction(DeviceId.PatternController, false, false,
                ((CoreController)_configuration.Controller).Lightbar.FrontOffGroup);
            ActiveInputViewModel.Input.States[2].RemoveLightbarPatternMaskInstructions();
            ActiveInputViewModel.Input.States[3].UpdateOnInstruction(DeviceId.PatternController, false, false,
                ((CoreController)_configuration.Controller).Lightbar.FrontOffGroup);
            ActiveInputViewModel.Input.States[3].RemoveLightbarPatternMaskInstructions();
        }

        /// <summary>
        /// Rear counterpart of RemoveFrontTAInstructions, covering the rear indexes, the upper rear
        /// indexes and the rear off group. It always works on the active input, whereas
        /// AddRearTAInstructions can target any location.
        /// </summary>
        private void RemoveRearTAInstructions()
        {
            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(
                    DeviceId.PatternController, false, false,
                    ((CoreController)_configuration.Controller).Lightbar.RearTABitmapIndexes);
            ActiveInputViewModel.Input.States[2].UpdateOnInstruction(
                DeviceId.PatternController, false, false,
                ((CoreController)_configuration.Controller).Lightbar.RearTABitmapIndexes);
            ActiveInputViewModel.Input.States[3].UpdateOnInstruction(
                DeviceId.PatternController, false, false,
                ((CoreController)_configuration.Controller).Lightbar.RearTABitmapIndexes);
            foreach (var bitmapIndex in ((CoreController)_configuration.Controller).Lightbar.RearTABitmapIndexes)
            {
                ActiveInputViewModel.Input.States[1]
                    .RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                ActiveInputViewModel.Input.States[2]
                    .RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                ActiveInputViewModel.Input.States[3]
                    .RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
            }

            if (((CoreController)_configuration.Controller).Lightbar.RearUpperTABitmapIndexes.Count > 0)
            {
                ActiveInputViewModel.Input.States[1].UpdateOnInstruction(
                    DeviceId.PatternController, false, false,
                ((CoreController)_configuration.Controller).Lightbar.RearUpperTABitmapIndexes);
                ActiveInputViewModel.Input.States[2].UpdateOnInstruction(
                    DeviceId.PatternController, false, false,
                ((CoreController)_configuration.Controller).Lightbar.RearUpperTABitmapIndexes);
                ActiveInputViewModel.Input.States[3].UpdateOnInstruction(
                    DeviceId.PatternController, false, false,
                ((CoreController)_configuration.Controller).Lightbar.RearUpperTABitmapIndexes);
                foreach (var bitmapIndex in ((CoreController)_configuration.Controller).Lightbar.RearUpperTABitmapIndexes)
                {
                    ActiveInputViewModel.Input.States[1]
                        .RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                    ActiveInputViewModel.Input.States[2]
                        .RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                    ActiveInputViewModel.Input.States[3]
                        .RemoveLightbarSingleBytePatternInstruction(bitmapIndex);
                }
            }

            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(
                DeviceId.PatternController, false, false,
                                ((CoreController)_configuration.Controller).Lightbar.RearOffGroup);
            ActiveInputViewModel.Input.States[1]
                .RemoveLightbarPatternMaskInstructions();
            ActiveInputViewModel.Input.States[2].UpdateOnInstruction(
                DeviceId.PatternController, false, false,
                                ((CoreController)_configuration.Controller).Lightbar.RearOffGroup);
            ActiveInputViewModel.Input.States[2]
                .RemoveLightbarPatternMaskInstructions();
            ActiveInputViewModel.Input.States[3].UpdateOnInstruction(
                DeviceId.PatternController, false, false,
                                ((CoreController)_configuration.Controller).Lightbar.RearOffGroup);
            ActiveInputViewModel.Input.States[3]
                .RemoveLightbarPatternMaskInstructions();
        }

        public void RemoveUpdateTADisplayInstructions()
        {
            // Convenience overload for the active input.
            RemoveUpdateTADisplayInstructions(ActiveInputViewModel.PhysicalId);
        }

        /// <summary>
        /// Removes the TA display instruction from states 1 to 3 of the controller input at
        /// location; both remove commands call it through the overload above.
        /// </summary>
        public void RemoveUpdateTADisplayInstructions(byte location)
        {
            ((CoreController)_configuration.Controller).Inputs[location].States[1].RemoveTADisplayInstruction();
            ((CoreController)_configuration.Controller).Inputs[location].States[2].RemoveTADisplayInstruction();
            ((CoreController)_configuration.Controller).Inputs[location].States[3].RemoveTADisplayInstruction();
        }

        /// <summary>
        /// Looks up the arm/rear pattern of whichever input holds the MacroTALeft macro, not
        /// necessarily the active one. It uses the same first-OBZarmintegrated-instruction rule as
        /// ParseInstructions.
        /// </summary>
        public TAFlashPattern RetrieveArmRearTAPattern()
        {
            var location = _configuration.Controller.GetMacroLocation(Macro.MacroTALeft);
            // A location of 255 from GetMacroLocation is taken as meaning no such input and gives
            // null, as does an input with no matching instruction.
            if (location.Equals((byte)255))
            {
                return null;
            }

            var rearTAInstructions = ((CoreController)_configuration.Controller).Inputs[location].States[1].Instructions
                .OfType<SingleBytePatternInstruction>()
                .Where(instruction => instruction.DeviceId == DeviceId.OBZarmintegrated);
            if (rearTAInstructions.Count() == 0)
            {
                return null;
            }

            var patternId = (FlashPatternId)rearTAInstructions.ElementAt(0).Pattern;
            return PatternReader.GetUniqueTAPattern(patternId);
        }

        /// <summary>
        /// Rewrites the arm instructions for the new invert flag, then stores it in the helper as
        /// both the arm invert and the rear invert, so one flag drives both bits. The pattern and
        /// lamp count are read from the current properties.
        /// </summary>
        private void UpdateActiveArmInvertStatus(bool value)
        {
            RemoveArmIntegratedTAInstructions();

            if (value)
            {
                AddArmIntegratedTAInstructions(ActiveArmRearTAPattern, ActiveArmTALampCount, true);
            }
            else
            {
                AddArmIntegratedTAInstructions(ActiveArmRearTAPattern, ActiveArmTALampCount, false);
            }

            var helperInstructions =
                ActiveInputViewModel.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>()
                    .Select(instruction => instruction);
            if (helperInstructions.Count() != 1)
            {
                throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);
            }
            helperInstructions.ElementAt(0).UpdateArmIntegratedInvertStatus(value);
            helperInstructions.ElementAt(0).UpdateRearInvertStatus(value);
        }

        /// <summary>
        /// Removes the arm and rear instructions and adds both back for the new pattern. The rear
        /// side goes through AddRearTAInstructions to the active input's PhysicalId, and the helper
        /// instruction is not touched.
        /// </summary>
        private void UpdateActiveArmRearTAPattern(TAFlashPattern pattern)
        {
            RemoveArmIntegratedTAInstructions();
            RemoveRearTAInstructions();

            AddArmIntegratedTAInstructions(pattern, ActiveArmTALampCount, ActiveArmInvert);
            AddRearTAInstructions(pattern);
        }

        /// <summary>
        /// Only the arm instructions depend on lamp count, so the rear lightbar instructions are
        /// left alone. The new count is then stored in the helper.
        /// </summary>
        private void UpdateActiveArmTALampCount(int lampCount)
        {
            RemoveArmIntegratedTAInstructions();
            AddArmIntegratedTAInstructions(ActiveArmRearTAPattern, lampCount, ActiveArmInvert);

            var helperInstructions =
                ActiveInputViewModel.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>()
                    .Select(instruction => instruction);
            if (helperInstructions.Count() != 1)
            {
                throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);
            }
            helperInstructions.ElementAt(0).UpdateArmIntegratedLampCount(lampCount);
        }

        /// <summary>
        /// Front counterpart of UpdateActiveArmInvertStatus; only the front invert bit of the
        /// helper is updated.
        /// </summary>
        private void UpdateActiveFrontInvertStatus(bool value)
        {
            RemoveFrontTAInstructions();

            if (value)
            {
                AddFrontTAInstructions(ActiveFrontTAPattern, true);
            }
            else
            {
                AddFrontTAInstructions(ActiveFrontTAPattern, false);
            }

            var helperInstructions =
                ActiveInputViewModel.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>()
                    .Select(instruction => instruction);
            if (helperInstructions.Count() != 1)
            {
                throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);
            }
            helperInstructions.ElementAt(0).UpdateFrontInvertStatus(value);
        }

        /// <summary>
        /// Front counterpart of UpdateActiveArmRearTAPattern, taking its invert flag from
        /// ActiveFrontInvert.
        /// </summary>
        private void UpdateActiveFrontTAPattern(TAFlashPattern pattern)
        {
            RemoveFrontTAInstructions();

            AddFrontTAInstructions(pattern, ActiveFrontInvert);
        }

        /// <summary>
        /// Retypes the existing OBZarmintegrated single-byte instructions in states 1 to 3 in place
        /// rather than adding them again. With no arm pattern set nothing changes, and the new type
        /// only takes effect when instructions are next added.
        /// </summary>
        private void UpdateArmTALightType(OutputType lightType)
        {
            if (ActiveArmRearTAPattern == null)
            {
                return;
            }

            for (var state = 1; state <= 3; state++)
            {
                var rearTAInstructions = ActiveInputViewModel.Input.States[state].Instructions
                    .OfType<SingleBytePatternInstruction>()
                    .Where(instruction => instruction.DeviceId == DeviceId.OBZarmintegrated);
                if (rearTAInstructions.Count() > 0)
                {
                    foreach (var instruction in rearTAInstructions)
                    {
                        instruction.UpdateHighLow(lightType);
                    }
                }
            }
        }

        /// <summary>
        /// Sets OBZarmintegrated indexes 0x08 and 0x09 through the state view models, passing true
        /// as the second argument, unlike every other call here. When enabled, state 1 has 0x08 on
        /// and 0x09 off, state 2 the reverse, and state 3 both on. When disabled, it turns off 0x08
        /// in state 1, 0x09 in state 2 and both in state 3, and leaves the other index of states 1
        /// and 2 untouched.
        /// </summary>
        private void UpdateTwoWireTA(bool value)
        {
            if (value)
            {
                ActiveInputViewModel.StateViewModels[1].State.UpdateOnInstruction(DeviceId.OBZarmintegrated, true,
                    true, new Collection<byte> { 0x08 });
                ActiveInputViewModel.StateViewModels[1].State.UpdateOnInstruction(DeviceId.OBZarmintegrated, true,
                    false, new Collection<byte> { 0x09 });
                ActiveInputViewModel.StateViewModels[2].State.UpdateOnInstruction(DeviceId.OBZarmintegrated, true,
                    false, new Collection<byte> { 0x08 });
                ActiveInputViewModel.StateViewModels[2].State.UpdateOnInstruction(DeviceId.OBZarmintegrated, true,
                    true, new Collection<byte> { 0x09 });
                ActiveInputViewModel.StateViewModels[3].State.UpdateOnInstruction(DeviceId.OBZarmintegrated, true,
                    true, new Collection<byte> { 0x08, 0x09 });
            }
            else
            {
                ActiveInputViewModel.StateViewModels[1].State.UpdateOnInstruction(DeviceId.OBZarmintegrated, true,
                    false, new Collection<byte> { 0x08 });
                ActiveInputViewModel.StateViewModels[2].State.UpdateOnInstruction(DeviceId.OBZarmintegrated, true,
                    false, new Collection<byte> { 0x09 });
                ActiveInputViewModel.StateViewModels[3].State.UpdateOnInstruction(DeviceId.OBZarmintegrated, true,
                    false, new Collection<byte> { 0x08, 0x09 });
            }

            // The owner's outputs column re-parses afterwards so that it reflects the changed
            // indexes.
            _owner.OutputsColumnViewModel.ParseInstructions();
        }

        #endregion // Private Methods

        #region Event Handlers

        /// <summary>
        /// Forwards the owner's ActiveInputViewModel change so that bindings re-read it. It
        /// re-parses only when the new input's macro is MacroTALeft; for any other input the fields
        /// keep the values of the last parsed input.
        /// </summary>
        void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");

                if (ActiveInputViewModel.Input.GetMacro() == Macro.MacroTALeft)
                {
                    ParseInstructions();
                }
            }
        }

        #endregion // Event Handlers

        #region Cleanup

        protected override void Dispose(bool disposing)
        {
            // The _disposed guard makes the unsubscribe run only once, while base.Dispose is still
            // called on every call.
            if (!_disposed)
            {
                if (disposing && _owner != null)
                {
                    _owner.PropertyChanged -= owner_PropertyChanged;
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }
        #endregion // Cleanup
    }
}
