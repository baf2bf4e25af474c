/*
 * Keeps traffic advisor settings and the instructions stored in a controller's input states in
 * step. Most setters for pattern, invert, lamp count, light type and off-pattern options rewrite
 * instructions and then raise a change notification. The rewrites are remove-then-add pairs:
 * Remove methods clear on, pattern, off-group and display instructions, and Add methods rebuild
 * them through TaInstructionHelper on the active input, the TaSplit input or the knob slide switch
 * inputs. State 1 carries the main direction, state 2 a second one and state 3 Both. When the
 * owner switches inputs, the Parse methods read instructions and a GuiTaHelperInstruction back
 * into the backing fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Controllers;
using Alrano.Infrastructure;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Instructions;
using Alrano.IO.Input;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.Core.ViewModel;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// A view model that supports accessory configuration of traffic advisors.
    /// </summary>
    public class TaDirectionViewModel : ViewModelBase
    {
        #region Member Variables

        /// <summary>
        /// Captured once from the owner in the constructor. The lightbar, inputs, accessories and
        /// macro lookups below mostly go through it, though a few methods reach the same data
        /// through _owner.Configuration instead.
        /// </summary>
        private readonly CenComConfiguration _configuration;
        /// <summary>
        /// Set by Dispose so that the owner's PropertyChanged handler is detached only once.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Source of the active input, the input view model list, sibling view models and the
        /// PropertyChanged events that trigger parsing.
        /// </summary>
        private ProgramViewModel _owner;
        /// <summary>
        /// Backing fields for the properties below. The Parse, Check and Get methods write them
        /// directly, so the setters' instruction rewrites do not run; the Parse methods raise the
        /// notifications afterwards, while the Check and Get helpers raise none.
        /// </summary>
        private bool _activeArmInvert;
        private int _activeArmTALampCount;
        private TAFlashPattern _activeArmRearTAPattern;
        private bool _activeFrontInvert;
        private TAFlashPattern _activeFrontTAPattern;
        private bool _allowNonTaOffPattern;
        private bool _applyOffPattern;
        private OutputType _lightType;
        /// <summary>
        /// Created lazily by the command getters and then reused, so every binding shares one
        /// command instance.
        /// </summary>
        private ICommand _removeArmRearTACommand;
        private ICommand _removeFrontTACommand;
        private bool _twoWireEnabled;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the current input view model.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            // Delegates to the owner, so the value changes whenever the owner switches inputs;
            // owner_PropertyChanged re-raises the notification so bindings on this view model
            // refresh.
            get { return _owner.ActiveInputViewModel; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to invert the arm side direction.
        /// </summary>
        /// <value>
        ///   <c>true</c> if inverted; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>If the system supports a quad arrow hinged light head, then left is up and right is down.
        /// For product/systems that do not support quad arrow hinged light heads, then left is closest to the Sync cable
        /// and right is furthest from the Sync cable.</remarks>
        public bool ActiveArmInvert
        {
            get { return _activeArmInvert; }
            set
            {
                // The rewrite runs before the field is stored. UpdateActiveArmInvertStatus gets
                // the new value as a parameter. If it throws for a missing helper instruction, the
                // instructions have already been rebuilt but the field and the notification keep
                // the old value.
                if (value == _activeArmInvert)
                    return;
                UpdateActiveArmInvertStatus(value);
                _activeArmInvert = value;
                OnPropertyChanged(_ => ActiveArmInvert);
            }
        }

        /// <summary>
        /// Gets or sets the active arm side lamp count.
        /// </summary>
        /// <value>The active arm side lamp count.
        /// 0 signifies no arm side lamps;
        /// 4 signifies 4 arm side lamps;
        /// 5 signifies 5 arm side lamps;
        /// 6 signifies 6 arm side lamps;
        /// 7 signifies 7 arm side lamps;
        /// 8 signifies 8 arm side lamps.</value>
        public int ActiveArmTALampCount
        {
            get { return _activeArmTALampCount; }
            set
            {
                if (value == _activeArmTALampCount)
                    return;
                // UpdateActiveArmTALampCount gets the new count as a parameter. Setting 0 on a
                // non-knob head removes the arm instructions and adds nothing back, because
                // AddArmIntegratedTAInstructions returns on a zero count. The helper instruction
                // must still be present exactly once, or an ArgumentException leaves the field
                // unchanged.
                UpdateActiveArmTALampCount(value);
                _activeArmTALampCount = value;
                OnPropertyChanged(_ => ActiveArmTALampCount);
            }
        }

        /// <summary>
        /// Gets or sets the active rear traffic advisor pattern.
        /// </summary>
        /// <value>The active rear traffic advisor pattern.</value>
        public TAFlashPattern ActiveArmRearTAPattern
        {
            get { return _activeArmRearTAPattern; }
            set
            {
                // Null is ignored, so a binding cannot clear the pattern. RemoveArmRearTACommand
                // clears the field directly instead.
                if (value == null)
                    return;
                if (value == _activeArmRearTAPattern)
                    return;
                UpdateActiveArmRearTAPattern(value);
                _activeArmRearTAPattern = value;
                OnPropertyChanged(_ => ActiveArmRearTAPattern);
                // The arm invert toggle depends on a pattern being present, so its enabled flag is
                // announced again together with the pattern.
                OnPropertyChanged(_ => ActiveArmInvertEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to invert the front side direction.
        /// </summary>
        /// <value>
        ///   <c>true</c> if inverted; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>Front side is the action side and the sync cable connection is the opposite side.
        /// For example, for a Ranger, front side is the driver's side.</remarks>
        public bool ActiveFrontInvert
        {
            get { return _activeFrontInvert; }
            set
            {
                if (value == _activeFrontInvert)
                    return;
                UpdateActiveFrontInvertStatus(value);
                _activeFrontInvert = value;
                OnPropertyChanged(_ => ActiveFrontInvert);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the active front TA invert is enabled.
        /// </summary>
        /// <value><c>true</c> if active front TA invert is enabled; otherwise, <c>false</c>.</value>
        public bool ActiveFrontInvertEnabled
        {
            // Front invert is only offered once a front pattern exists, and the front pattern
            // setter announces this flag whenever the pattern changes.
            get
            {
                if (_activeFrontTAPattern != null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the active arm side TA invert is enabled.
        /// </summary>
        /// <value><c>true</c> if active arm side TA invert is enabled; otherwise, <c>false</c>.</value>
        public bool ActiveArmInvertEnabled
        {
            get
            {
                if (_activeArmRearTAPattern != null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the active front traffic advisor pattern.
        /// </summary>
        /// <value>The active front traffic advisor pattern.</value>
        public TAFlashPattern ActiveFrontTAPattern
        {
            get { return _activeFrontTAPattern; }
            set
            {
                // As with the rear pattern, null is dropped here; RemoveFrontTACommand is the path
                // that clears the front pattern.
                if (value == null)
                    return;
                if (value == _activeFrontTAPattern)
                    return;
                // Existing front instructions are removed and re-added with the new pattern and
                // the current invert state.
                UpdateActiveFrontTAPattern(value);
                _activeFrontTAPattern = value;
                OnPropertyChanged(_ => ActiveFrontTAPattern);
                OnPropertyChanged(_ => ActiveFrontInvertEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all non-TA patterns controlled by an arm rear traffic advisor input are paused when TA activation occurs.
        /// </summary>
        /// <value>
        ///   <c>true</c> if all non-TA 0x64 patterns are included with pattern 0; otherwise, <c>false</c>.
        /// </value>
        public bool AllowNonTaOffPattern
        {
            get { return _allowNonTaOffPattern; }
            set
            {
                // There is no equality check and no instruction rewrite here, so every assignment
                // raises a notification. SetAllowNonTaOffPattern and UpdateAllowNonTaOffPattern
                // are what assign it.
                _allowNonTaOffPattern = value;
                OnPropertyChanged(_ => AllowNonTaOffPattern);
            }
        }

        /// <summary>
        /// Gets a value indicating whether two-wire TA is allowed.
        /// </summary>
        /// <value><c>true</c> if one-wire is used; otherwise, <c>false</c>.</value>
        public bool AllowTwoWireTa
        {
            // Read from the owner on every access. Only the KnobSlideSwitch5 control head returns
            // false.
            get { return (_owner.ControlHeadIdentifier != ControlHeadIdentifier.KnobSlideSwitch5); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether pattern 0 should be applied when a traffic advisor output is controlled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if pattern 0x64 is included with pattern 0; otherwise, <c>false</c>.
        /// </value>
        public bool ApplyOffPattern
        {
            get { return _applyOffPattern; }
            set
            {
                if (value == _applyOffPattern)
                    return;

                // The field is stored before the rewrite, and the chosen update helper gets the
                // value as a parameter. Knob slide switch heads update only the TaLeft, TaRight,
                // ChevronOn and TaSplit inputs whose state 1 already carries a TA pattern. Other
                // heads update every TA-related macro input, for each side that has a pattern
                // selected.
                _applyOffPattern = value;
                if (_configuration.ControlHeadIdentifier != ControlHeadIdentifier.KnobSlideSwitch5)
                    UpdateNonTaOffPattern(value);
                else
                    UpdateKnobSlideSwitchNonTaOffPattern(value);

                OnPropertyChanged(_ => ApplyOffPattern);
            }
        }

        /// <summary>
        /// Gets the available arm side lamp counts.
        /// </summary>
        /// <value>The available arm side lamp counts.</value>
        public static Collection<int> AvailableLampCounts
        {
            get
            {
                // A new collection is built on each read, so callers can change it freely. Zero is
                // not offered here even though ActiveArmTALampCount treats 0 as no arm lamps. Zero
                // is reached through parsing or a direct assignment.
                return new Collection<int>
                           {
                               4,
                               5,
                               6,
                               7,
                               8
                           };
            }
        }


        /// <summary>
        /// Gets the available traffic advisor patterns.
        /// </summary>
        /// <value>The available traffic advisor patterns.</value>
        public static Collection<TAFlashPattern> AvailableTAPatterns
        {
            get { return PatternReader.UniqueTAPatterns; }
        }

        /// <summary>
        /// Gets a value indicating whether there are arm side lamps.
        /// </summary>
        /// <value><c>true</c> if there are arm side lamps; otherwise, <c>false</c>.</value>
        public bool HasArmIntegratedLamps
        {
            get
            {
                // Any count other than 0 counts as having lamps. The value is not checked against
                // the 4 to 8 range here.
                if (ActiveArmTALampCount == 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the configured lightbar has a front side traffic advisor.
        /// </summary>
        /// <value><c>true</c> if the configured lightbar has front side traffic advisor components;
        /// otherwise, <c>false</c>.</value>
        public bool HasFrontTrafficAdvisor
        {
            // Reads the lightbar model on each access. ParseInstructions and
            // ParseTaSplitInstructions raise this notification so bindings refresh after an input
            // switch.
            get { return _configuration.Controller.Lightbar.HasFrontTrafficAdvisor; }
        }

        /// <summary>
        /// Gets a value indicating whether the configured lightbar has a rear side traffic advisor.
        /// </summary>
        /// <value><c>true</c> if the configured lightbar has rear side traffic advisor components;
        /// otherwise, <c>false</c>.</value>
        public bool HasRearTrafficAdvisor
        {
            get { return _configuration.Controller.Lightbar.HasRearTrafficAdvisor; }
        }

        /// <summary>
        /// Gets or sets the type of lighting used for the arm side traffic advisors.
        /// </summary>
        /// <value>The type of lighting for arm side traffic advisors.</value>
        /// <see cref="OutputType">OutputType</see>
        public OutputType LightType
        {
            get { return _lightType; }
            set
            {
                if (value == _lightType)
                    return;

                // The stored instructions are rewritten only when an arm/rear pattern is selected.
                // Otherwise only the stored type changes, and later arm builds pick it up through
                // LightType.
                UpdateArmTALightType(value);
                _lightType = value;
                OnPropertyChanged(_ => LightType);
            }
        }

        /// <summary>
        /// Gets the remove arm rear traffic advisor instructions command.
        /// </summary>
        /// <value>The remove traffic advisor instructions command.</value>
        public ICommand RemoveArmRearTACommand
        {
            get
            {
                // Built on first access with a lambda that ignores its parameter and then cached
                // in the field.
                if (_removeArmRearTACommand == null)
                    _removeArmRearTACommand = new RelayCommand(param => RemoveArmRearTACommandExecuted());
                return _removeArmRearTACommand;
            }
        }

        /// <summary>
        /// Gets the remove front traffic advisor instructions command.
        /// </summary>
        /// <value>The remove traffic advisor instructions command.</value>
        public ICommand RemoveFrontTACommand
        {
            get
            {
                if (_removeFrontTACommand == null)
                    _removeFrontTACommand = new RelayCommand(param => RemoveFrontTACommandExecuted());
                return _removeFrontTACommand;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether two-wire TA is enabled.
        /// </summary>
        /// <value><c>true</c> if two-wire TA is enabled; otherwise, <c>false</c>.</value>
        public bool TwoWireEnabled
        {
            get { return _twoWireEnabled; }
            set
            {
                if (value == _twoWireEnabled)
                    return;
                // Unlike most setters, this one stores the field before UpdateTwoWireTA runs.
                // Anything that reads TwoWireEnabled during the outputs column refresh inside that
                // method therefore already sees the new value.
                _twoWireEnabled = value;
                UpdateTwoWireTA(value);
                OnPropertyChanged(_ => TwoWireEnabled);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TaDirectionViewModel"/> class.
        /// </summary>
        /// <param name="owner">The owner view model.</param>
        /// <exception cref="ArgumentNullException">owner</exception>
        public TaDirectionViewModel(ProgramViewModel owner)
        {
            // A null owner is rejected up front because every property and method dereferences it
            // or its configuration.
            if (owner == null)
                throw new ArgumentNullException(Strings.OwnerParameter);
            _owner = owner;
            // This subscription lets the view model follow input switches on the owner; Dispose
            // detaches it.
            _owner.PropertyChanged += owner_PropertyChanged;
            _configuration = owner.Configuration;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes arm-integrated lamp instructions for device 11 into the active input. A null
        /// pattern or a lamp count of 0 adds nothing, which is how a remove-then-add pair ends when
        /// no pattern or no lamps are chosen. The direction starts as Left, or as Right when
        /// inverted.
        /// </summary>
        public void AddArmIntegratedTAInstructions(TAFlashPattern pattern, int lampCount, bool invert)
        {
            if (pattern == null)
                return;
            if (lampCount == 0)
                return;
            TADirection taDirection = invert ? TADirection.Right : TADirection.Left;

            // On KnobSlideSwitch5 heads the input's name overrides that choice. A TaLeftRight
            // input always gets Both. A TaRight input starts at Right and flips to Left when
            // inverted. Example: TaRight with invert true gives Left, while a TaLeft input with
            // invert true keeps the Right chosen above.
            if (_configuration.ControlHeadIdentifier == ControlHeadIdentifier.KnobSlideSwitch5)
            {
                if (ActiveInputViewModel.Name == Macro.TaLeftRight.ToString())
                    taDirection = TADirection.Both;
                else if (ActiveInputViewModel.Name == Macro.TaRight.ToString())
                {
                    taDirection = TADirection.Right;
                    if (invert)
                        taDirection = TADirection.Left;
                }
            }

            // State 1 gets three writes in order: the arm outputs switched on through the bitmap,
            // the arm pattern instructions for LightType, and the TA display direction.
            var instructionBitmap = TaInstructionHelper.GetBitmap(lampCount, taDirection);
            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(11, false, true, instructionBitmap);
            var instructions = TaInstructionHelper.GetArmTaInstructions(pattern, lampCount, taDirection, LightType);
            ActiveInputViewModel.Input.States[1].Instructions.AddRange(instructions);
            ActiveInputViewModel.Input.States[1].UpdateTADisplay(taDirection);
            // Inputs with more than two states get state 2 and state 3 as well. State 2 gets the
            // direction opposite to the invert choice and state 3 gets Both. The opposite is taken
            // from invert alone, so the knob overrides above do not carry into state 2.
            if (ActiveInputViewModel.Input.States.Count > 2)
            {
                taDirection = invert ? TADirection.Left : TADirection.Right;
                instructionBitmap = TaInstructionHelper.GetBitmap(lampCount, taDirection);
                ActiveInputViewModel.Input.States[2].UpdateOnInstruction(11, false, true, instructionBitmap);
                instructions = TaInstructionHelper.GetArmTaInstructions(pattern, lampCount, taDirection, LightType);
                ActiveInputViewModel.Input.States[2].Instructions.AddRange(instructions);
                ActiveInputViewModel.Input.States[2].UpdateTADisplay(taDirection);

                instructionBitmap = TaInstructionHelper.GetBitmap(lampCount, TADirection.Both);
                ActiveInputViewModel.Input.States[3].UpdateOnInstruction(11, false, true, instructionBitmap);
                instructions = TaInstructionHelper.GetArmTaInstructions(pattern, lampCount, TADirection.Both, LightType);
                ActiveInputViewModel.Input.States[3].Instructions.AddRange(instructions);
                ActiveInputViewModel.Input.States[3].UpdateTADisplay(TADirection.Both);
            }
            // Knob heads also mirror the arm lamps onto the TaSplit input, except when the active
            // input is the TaLeftRight one.
            if (_configuration.Controller.ControlHeadIdentifier == ControlHeadIdentifier.KnobSlideSwitch5
                && ActiveInputViewModel.Name != Macro.TaLeftRight.ToString())
            {
                AddArmIntegratedSplitTAInstructions(pattern, lampCount);
            }
        }

        /// <summary>
        /// Adds Both-direction arm instructions to state 1 of the input that holds the TaSplit
        /// macro. GetMacroLocation returns byte.MaxValue when that macro is not programmed, and
        /// then nothing is written. A lamp count of 0 also writes nothing.
        /// </summary>
        public void AddArmIntegratedSplitTAInstructions(TAFlashPattern pattern, int lampCount)
        {
            // add TA split state instructions if 'Split On/Off' macro is found
            if (lampCount > 0)
            {
                var splitId = _configuration.Controller.GetMacroLocation(Macro.TaSplit);
                if (!splitId.Equals(byte.MaxValue))
                {
                    var instructionBitmap = TaInstructionHelper.GetBitmap(lampCount, TADirection.Both);
                    _configuration.Controller.Inputs[splitId].States[1].UpdateOnInstruction(11, false, true, instructionBitmap);
                    var instructions = TaInstructionHelper.GetArmTaInstructions(pattern, lampCount, TADirection.Both, LightType);
                    _configuration.Controller.Inputs[splitId].States[1].Instructions.AddRange(instructions);
                    _configuration.Controller.Inputs[splitId].States[1].UpdateTADisplay(TADirection.Both);
                }
            }
        }

        public void AddKnobSlideSwitchSplitTAInstructions(TAFlashPattern pattern, bool invert, string location)
        {
            if (_configuration.Controller.ControlHeadIdentifier != ControlHeadIdentifier.KnobSlideSwitch5)
                return;

            // The rear traffic advisors are looked up through TALocation.Rear, the same as in
            // AddRearTAInstructions and RemoveRearTAInstructions.
            var taLocation = (location.ToLower() == "rear") ? TALocation.Rear : TALocation.Front;
            var trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(taLocation));

            var splitId = _configuration.Controller.GetMacroLocation(Macro.TaSplit);
            var taLeftId = _configuration.Controller.GetMacroLocation(Macro.TaLeft);
            var taRightId = _configuration.Controller.GetMacroLocation(Macro.TaRight);
            foreach (var trafficAdvisor in trafficAdvisorCollection)
            {
                var dualBitmapCollection = trafficAdvisor.DualBitmapCollection;
                // location is lower-cased before the comparison. "front" picks the lightbar's
                // front off group, and any other string picks the rear one.
                var offGroup = (location.ToLower() == "front")
                    ? _configuration.Controller.Lightbar.FrontOffGroup
                    : _configuration.Controller.Lightbar.RearOffGroup;
                var instructions = new Collection<InstructionBase>();

                // A TA is skipped when there is no split input, when it has no outputs, or when
                // split state 1 already holds its single-byte pattern. The last check keeps the
                // entries from being doubled when UpdateActiveArmRearTAPattern runs this for both
                // "rear" and "front" on the same split input.
                if (!splitId.Equals(byte.MaxValue) && trafficAdvisor.BitmapCollection.Count > 0
                    && !_configuration.Controller.Inputs[splitId].States[1].HasSingleBytePatternInstruction(
                        trafficAdvisor.DeviceId, trafficAdvisor.BitmapCollection))
                {
                    _configuration.Controller.Inputs[splitId].States[1].UpdateOnInstruction(
                        trafficAdvisor.DeviceId, false, true, trafficAdvisor.BitmapCollection);
                    // Dual outputs are switched on only when the TA has any. Patterns for all its
                    // outputs then follow in Both direction.
                    if (dualBitmapCollection.Count > 0)
                    {
                        _configuration.Controller.Inputs[splitId].States[1].UpdateOnInstruction(
                            trafficAdvisor.DeviceId, false, true, dualBitmapCollection);
                    }
                    instructions = TaInstructionHelper.GetTaInstructions(trafficAdvisor, pattern, trafficAdvisor.Location, TADirection.Both);

                    _configuration.Controller.Inputs[splitId].States[1].Instructions.AddRange(instructions);
                    // This method sets the split display only when no arm/rear pattern is
                    // selected; when one is selected, the display is left to the arm path.
                    if (ActiveArmRearTAPattern == null)
                    {
                        _configuration.Controller.Inputs[splitId].States[1].UpdateTADisplay(TADirection.Both);
                    }

                    // An empty off group skips only the off patterns of this TA; the loop goes on
                    // with the next one.
                    if (offGroup.Count == 0)
                        continue;
                    // The lightbar-wide off group is written to every non-zero state of the split
                    // input here, and this does not depend on ApplyOffPattern.
                    AddOffPatternsToLightingGroups(splitId, offGroup);
                }
            }
        }

        /// <summary>
        /// Overload that targets the active input's physical id.
        /// </summary>
        private void AddFrontTAInstructions(TAFlashPattern pattern, bool invert)
        {
            AddFrontTAInstructions(ActiveInputViewModel.PhysicalId, pattern, invert);
        }

        /// <summary>
        /// Adds front TA instructions to the input at physicalId. Nothing happens when neither the
        /// lightbar nor the InnerEdge accessory has front TAs.
        /// </summary>
        public void AddFrontTAInstructions(byte physicalId, TAFlashPattern pattern, bool invert)
        {
            const TALocation taLocation = TALocation.Front;

            var trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(taLocation));
            if (trafficAdvisorCollection.Count == 0)
                return;

            // Directions are chosen for up to three states. In AddTaInstructions, state 1 gets
            // currentDirection, state 2 secondStateDirection and state 3 Both. Without invert that
            // is Left, Right and Both; with invert it is Right, Left and Both.
            var currentDirection = invert ? TADirection.Right : TADirection.Left;
            var secondStateDirection = invert ? TADirection.Left : TADirection.Right;

            // This check reads the active input's name rather than the name of the input at
            // physicalId. For a TaRight input, state 1 gets Right without invert and Left with it.
            if (ActiveInputViewModel.Name == Macro.TaRight.ToString())
            {
                currentDirection = invert ? TADirection.Left : TADirection.Right;
            }

            foreach (var trafficAdvisor in trafficAdvisorCollection)
            {
                AddTaInstructions(physicalId, pattern, trafficAdvisor, currentDirection, secondStateDirection);
            }

            // Front off patterns need ApplyOffPattern and a non-empty lightbar front off group.
            // They are written through the lightbar-group overload to every non-zero state of the
            // input.
            if (ApplyOffPattern)
            {
                var offGroup = _configuration.Controller.Lightbar.FrontOffGroup;
                if (offGroup.Count == 0)
                    return;
                AddOffPatternsToLightingGroups(physicalId, offGroup);
            }
        }

        /// <summary>
        /// Writes arm lamps into state 1 of one knob slide switch input. Left and Right swap when
        /// invert is set, and Both stays Both. The display gets taDirection as passed, while the
        /// bitmap and instructions use newTaDirection. The calls in this class pass invert false,
        /// so the two match.
        /// </summary>
        private void AddKnobSlideSwitchArmIntegratedTAInstructions(byte physicalId, TADirection taDirection, TAFlashPattern pattern, int lampCount, bool invert)
        {
            var newTaDirection = TADirection.Both;
            if (taDirection == TADirection.Left)
            {
                newTaDirection = invert ? TADirection.Right : TADirection.Left;
            }
            if (taDirection == TADirection.Right)
            {
                newTaDirection = invert ? TADirection.Left : TADirection.Right;
            }

            var instructionBitmap = TaInstructionHelper.GetBitmap(lampCount, newTaDirection);
            _owner.Configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(11, false, true, instructionBitmap);
            var instructions = TaInstructionHelper.GetArmTaInstructions(pattern, lampCount, newTaDirection, LightType);
            _owner.Configuration.Controller.Inputs[physicalId].States[1].Instructions.AddRange(instructions);
            _owner.Configuration.Controller.Inputs[physicalId].States[1].UpdateTADisplay(taDirection);
        }

        /// <summary>
        /// Writes off patterns for a lightbar-wide off group into every state of the input except
        /// state 0. Each state first switches the group's outputs on for the lightbar device, then
        /// gets one Off pattern mask per group output.
        /// </summary>
        private void AddOffPatternsToLightingGroups(byte physicalId, Collection<byte> offGroup)
        {
            // The Where query is deferred, so it is evaluated again in each of the two loops
            // below.
            var stateCollection = _configuration.Controller.Inputs[physicalId].States.Where(state => state.Index != 0);
            foreach (var state in stateCollection)
            {
                state.UpdateOnInstruction(
                    _configuration.Controller.Lightbar.DeviceId, false, true, offGroup);
            }

            // Each off-group bitmap is mapped to the lightheads with that BitmapIndex, and only
            // the first match is used. ElementAt(0) throws on an empty match, so every bitmap in
            // the group must name an existing lighthead.
            foreach (var bitmapIndex in 
                offGroup.Select(bitmap => _configuration.Controller.Lightbar.Lightheads.Where(lighthead => lighthead.BitmapIndex == bitmap)))
            {
                // Packs two duty cycles into one byte: the flashing maximum goes in the high
                // nibble and the low-power value in the low nibble. Example: a maximum of 10 and a
                // low power of 3 give 0xA0 | 0x03 = 0xA3. A low-power value of 16 or more would
                // overlap the high nibble.
                var value = (byte)(bitmapIndex.ElementAt(0).FlashingMaximumDutyCycle << 4 | bitmapIndex.ElementAt(0).LowPowerDutyCycle);
                foreach (var tempState in stateCollection)
                {
                    tempState.UpdatePatternMaskInstruction(
                        _configuration.Controller.Lightbar.DeviceId, bitmapIndex.ElementAt(0).BitmapIndex, true, FlashPatternId.Off, 1, 0, value);
                }
            }
        }

        /// <summary>
        /// Adds the off patterns to lighting groups.
        /// </summary>
        /// <param name="physicalId">The input index.</param>
        /// <param name="trafficAdvisor">The traffic advisor.</param>
        private void AddOffPatternsToLightingGroups(byte physicalId, TrafficAdvisor trafficAdvisor)
        {
            // Per-TA variant that uses the TA's own device and off group. Its off-group lighthead
            // list already holds the lightheads, so no lookup by bitmap index is needed.
            var stateCollection = _configuration.Controller.Inputs[physicalId].States.Where(state => state.Index != 0);
            foreach (var state in stateCollection)
            {
                state.UpdateOnInstruction(trafficAdvisor.DeviceId, false, true, trafficAdvisor.OffGroupCollection);
                foreach (var lighthead in trafficAdvisor.OffGroupLightheadCollection)
                {
                    var value = (byte)(lighthead.FlashingMaximumDutyCycle << 4 | lighthead.LowPowerDutyCycle);
                    state.UpdatePatternMaskInstruction(
                        trafficAdvisor.DeviceId, lighthead.BitmapIndex, true, FlashPatternId.Off, 1, 0, value);
                }
            }
        }

        /// <summary>
        /// Overload that targets the active input's physical id.
        /// </summary>
        public void AddRearTAInstructions(TAFlashPattern pattern, bool invert)
        {
            AddRearTAInstructions(ActiveInputViewModel.PhysicalId, pattern, invert);
        }

        /// <summary>
        /// Adds the rear TA instructions to the input at this
        /// index. It does nothing if there are no rear TAs.
        /// </summary>
        public void AddRearTAInstructions(byte location, TAFlashPattern pattern, bool invert)
        {
            const TALocation taLocation = TALocation.Rear;
            var trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(taLocation));
            if (trafficAdvisorCollection.Count == 0)
                return;

            // Same three-state scheme as the front side: Left, Right and Both, or Right, Left and
            // Both when inverted.
            var currentDirection = invert ? TADirection.Right : TADirection.Left;
            var secondStateDirection = invert ? TADirection.Left : TADirection.Right;
            // The TaRight flip applies only on KnobSlideSwitch5 heads, and it reads the name of
            // the target input.
            if (_configuration.ControlHeadIdentifier == ControlHeadIdentifier.KnobSlideSwitch5
                && ((_configuration.Controller.Inputs[location].Name == Macro.TaRight.ToString())))
            {
                currentDirection = invert ? TADirection.Left : TADirection.Right;
            }
            // A TaLeftRight input gets Both in state 1 on any control head. This check runs last,
            // so it wins over the TaRight flip.
            if (_configuration.Controller.Inputs[location].Name == Macro.TaLeftRight.ToString())
            {
                currentDirection = TADirection.Both;
            }


            foreach (var trafficAdvisor in trafficAdvisorCollection)
            {
                AddTaInstructions(location, pattern, trafficAdvisor, currentDirection, secondStateDirection);
                // Rear off patterns are per TA, unlike the front path's lightbar-wide group. They
                // need ApplyOffPattern and at least one off-group lighthead on that TA.
                if (ApplyOffPattern
                    && trafficAdvisor.OffGroupLightheadCollection.Count != 0)
                {
                    AddOffPatternsToLightingGroups(location, trafficAdvisor);
                }
            }
        }

        /// <summary>
        /// Rewrites only the state 1 display of the active input, and only for TaLeft, TaRight and
        /// ChevronLeftRight inputs; other inputs are left alone.
        /// </summary>
        private void AddTaDisplayBasedOnFrontAndRear(TAFlashPattern activeFront, TAFlashPattern activeRear, bool invert)
        {
            // A rear pattern takes precedence and uses the _activeArmInvert field rather than the
            // invert parameter. Without invert, TaLeft and ChevronLeftRight show Left and TaRight
            // shows Right; inverting swaps them.
            if (activeRear != null)
            {
                if (ActiveInputViewModel.Name == Macro.TaLeft.ToString())
                {
                    if (_activeArmInvert)
                    {
                        ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Right);
                    }
                    else
                    {
                        ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Left);
                    }
                }
                if (ActiveInputViewModel.Name == Macro.TaRight.ToString())
                {
                    if (_activeArmInvert)
                    {
                        ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Left);
                    }
                    else
                    {
                        ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Right);
                    }
                }

                if (ActiveInputViewModel.Name == Macro.ChevronLeftRight.ToString())
                {
                    if (_activeArmInvert)
                        ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Right);
                    else
                        ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Left);
                }
            }
            else if (activeFront != null)
            {
                // A front-only display uses the invert parameter and runs the other way round. A
                // non-inverted TaLeft or ChevronLeftRight shows Right and a TaRight shows Left,
                // and inverting swaps them.
                if (ActiveInputViewModel.Name == Macro.TaLeft.ToString())
                {
                    if (invert)
                        ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Left);
                    else
                        ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Right);
                }

                if (ActiveInputViewModel.Name == Macro.TaRight.ToString())
                {
                    if (invert)
                        ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Right);
                    else
                        ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Left);
                }

                if (ActiveInputViewModel.Name == Macro.ChevronLeftRight.ToString())
                {
                    if (invert)
                        ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Left);
                    else
                        ActiveInputViewModel.Input.States[1].UpdateTADisplay(TADirection.Right);
                }
            }
        }

        /// <summary>
        /// Turns the input at physicalId into a complete TaLeft input, replacing its state 0 and
        /// state 1 instruction lists. Front TAs are handled before rear ones. Each gets
        /// Left-direction patterns, and its dual outputs are switched on together with the main
        /// ones.
        /// </summary>
        public void AddTaDirectionLeft(byte physicalId, TAFlashPattern activeTAPattern)
        {
            // initialize input values
            var taRightId = _configuration.Controller.GetMacroLocation(Macro.TaRight);
            var taSplitId = _configuration.Controller.GetMacroLocation(Macro.TaSplit);

            const TADirection taDirection = TADirection.Left;
            var instructionBitmap = TaInstructionHelper.GetBitmap(8, taDirection);

            var trafficAdvisor = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Front));
            trafficAdvisor.AddRange(new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Rear)));

            var instructions = new Collection<InstructionBase>();
            // The name matters because other code here finds TA inputs by name, for example
            // AddRearTAInstructions and UpdateTaMacroGroupedLightsOffPattern.
            _configuration.Controller.Inputs[physicalId].Name = Macro.TaLeft.ToString();
            _configuration.Controller.Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.TaLeft);

            // set State 1 instructions
            _configuration.Controller.Inputs[physicalId].States[0].Instructions.Clear();
            // State 0 is cleared and left with one set instruction on the TaSplit input with value
            // 0, the counterpart of the value-1 write that can end state 1.
            _configuration.Controller.Inputs[physicalId].States[0].Instructions.Add(
                new SetInstruction(11, taSplitId, 0));

            // State 1 starts over. When ChevronOn is programmed, its set instruction with 0 comes
            // first.
            _configuration.Controller.Inputs[physicalId].States[1].Instructions.Clear();
            var chevronOnId = _configuration.Controller.GetMacroLocation(Macro.ChevronOn);
            if (!chevronOnId.Equals(byte.MaxValue))
            {
                _configuration.Controller.Inputs[physicalId].States[1].Instructions.Add(
                    new SetInstruction(11, chevronOnId, 0));
            }
            foreach (var ta in trafficAdvisor)
            {
                // Main and dual outputs are combined so that one on instruction covers both for
                // the TA's device.
                var instructionCollection = new Collection<byte>(ta.BitmapCollection);
                instructionCollection.AddRange(ta.DualBitmapCollection);

                _configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(
                    ta.DeviceId, false, true, instructionCollection);
                instructions = TaInstructionHelper.GetTaInstructions(ta, activeTAPattern, ta.Location, TADirection.Left);

                _configuration.Controller.Inputs[physicalId].States[1].Instructions.AddRange(instructions);
            }
            // Lightbar.RearOffGroup builds a new collection on each read, so the AddRange below
            // adds the front group to this call's copy only, not to the lightbar.
            var offGroup = _configuration.Controller.Lightbar.RearOffGroup;
            var frontOffGroup = _configuration.Controller.Lightbar.FrontOffGroup;
            if (HasFrontTrafficAdvisor && frontOffGroup.Count > 0)
            {
                offGroup.AddRange(frontOffGroup);
            }
            // The rear off group, plus the front group when a front TA exists, goes to every
            // non-zero state of this input, not only state 1.
            if (offGroup.Count > 0)
            {
                AddOffPatternsToLightingGroups(physicalId, offGroup);
            }

            // Setup off Arm only if it has arm lights
            if (ActiveArmTALampCount > 0)
            {
                // The arm lamps use a lamp count of 8 and OutputType.LED whatever
                // ActiveArmTALampCount and LightType hold. The count only decides whether the arm
                // part is written.
                _configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(11, false, true, instructionBitmap);
                instructions = TaInstructionHelper.GetArmTaInstructions(activeTAPattern, 8, TADirection.Left, OutputType.LED);
                _configuration.Controller.Inputs[physicalId].States[1].Instructions.AddRange(instructions);
            }
            // The display is written before the conditional pair below, so it is not part of that
            // appended sequence.
            _configuration.Controller.Inputs[physicalId].States[1].UpdateTADisplay(TADirection.Left);

            // When a TaRight input exists, this appends a conditional that checks TaRight against
            // 1, followed by a set instruction that writes 1 to the TaSplit input.
            if (!taRightId.Equals(byte.MaxValue))
            {
                _configuration.Controller.Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(taRightId, 1, 11));
                _configuration.Controller.Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, taSplitId, 1));
            }

            // A helper instruction with the fixed value 0x88 is appended last, and only when arm
            // lamps exist. The Parse and Check methods read this instruction back later.
            if (ActiveArmTALampCount > 0)
            {
                _configuration.Controller.Inputs[physicalId].States[1].Instructions.Add(
                    new GuiTaHelperInstruction(11, 0x88));
            }
        }

        /// <summary>
        /// Mirror of AddTaDirectionLeft for a TaRight input: Right-direction patterns and arm
        /// lamps, and the closing conditional checks the TaLeft input instead.
        /// </summary>
        public void AddTaDirectionRight(byte physicalId, TAFlashPattern activeTAPattern)
        {
            // initialize input values
            var taLeftId = _configuration.Controller.GetMacroLocation(Macro.TaLeft);
            var taSplitId = _configuration.Controller.GetMacroLocation(Macro.TaSplit);

            // The arm step below reassigns this to a Right bitmap before it writes anything.
            var instructionBitmap = TaInstructionHelper.GetBitmap(8, TADirection.Left);

            var trafficAdvisor = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Front));
            trafficAdvisor.AddRange(new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Rear)));

            var instructions = new Collection<InstructionBase>();
            _configuration.Controller.Inputs[physicalId].Name = Macro.TaRight.ToString();
            _configuration.Controller.Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.TaRight);

            // set State 1 instructions
            _configuration.Controller.Inputs[physicalId].States[0].Instructions.Clear();
            _configuration.Controller.Inputs[physicalId].States[0].Instructions.Add(
                new SetInstruction(11, taSplitId, 0));

            _configuration.Controller.Inputs[physicalId].States[1].Instructions.Clear();
            var chevronOnId = _configuration.Controller.GetMacroLocation(Macro.ChevronOn);
            if (!chevronOnId.Equals(byte.MaxValue))
            {
                _configuration.Controller.Inputs[physicalId].States[1].Instructions.Add(
                    new SetInstruction(11, chevronOnId, 0));
            }
            foreach (var ta in trafficAdvisor)
            {
                var instructionCollection = new Collection<byte>(ta.BitmapCollection);
                instructionCollection.AddRange(ta.DualBitmapCollection);

                _configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(
                    ta.DeviceId, false, true, instructionCollection);
                instructions = TaInstructionHelper.GetTaInstructions(ta, activeTAPattern, ta.Location, TADirection.Right);

                _configuration.Controller.Inputs[physicalId].States[1].Instructions.AddRange(instructions);
            }

            // As in the left version, the front off group is added to this call's copy of
            // RearOffGroup only.
            var offGroup = _configuration.Controller.Lightbar.RearOffGroup;
            var frontOffGroup = _configuration.Controller.Lightbar.FrontOffGroup;
            if (HasFrontTrafficAdvisor && frontOffGroup.Count > 0)
            {
                offGroup.AddRange(frontOffGroup);
            }
            if (offGroup.Count > 0)
            {
                AddOffPatternsToLightingGroups(physicalId, offGroup);
            }

            // Setup off Arm only if it has arm lights
            if (ActiveArmTALampCount > 0)
            {
                instructionBitmap = TaInstructionHelper.GetBitmap(8, TADirection.Right);
                _configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(11, false, true, instructionBitmap);
                instructions = TaInstructionHelper.GetArmTaInstructions(activeTAPattern, 8, TADirection.Right, OutputType.LED);
                _configuration.Controller.Inputs[physicalId].States[1].Instructions.AddRange(instructions);
            }
            _configuration.Controller.Inputs[physicalId].States[1].UpdateTADisplay(TADirection.Right);

            // Same conditional and split set pair as the left version, but the condition reads the
            // TaLeft input.
            if (!taLeftId.Equals(byte.MaxValue))
            {
                _configuration.Controller.Inputs[physicalId].States[1].Instructions.Add(new IfInstruction(taLeftId, 1, 11));
                _configuration.Controller.Inputs[physicalId].States[1].Instructions.Add(new SetInstruction(11, taSplitId, 1));
            }

            if (ActiveArmTALampCount > 0)
            {
                _configuration.Controller.Inputs[physicalId].States[1].Instructions.Add(
                    new GuiTaHelperInstruction(11, 0x88));
            }
        }

        /// <summary>
        /// Turns the input into a TaSplit input. State 1 is cleared and rebuilt with Both-direction
        /// patterns for every front and rear TA, plus Both arm lamps at count 8 as LED when arm
        /// lamps exist. Unlike the left and right builders, it leaves state 0 and off groups alone
        /// and adds no helper instruction.
        /// </summary>
        public void AddTaSplit(byte physicalId, TAFlashPattern activeTAPattern)
        {
            // initialize input values
            var instructionBitmap = TaInstructionHelper.GetBitmap(8, TADirection.Left);

            var trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Front));
            trafficAdvisorCollection.AddRange(new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Rear)));

            var instructions = new Collection<InstructionBase>();
            _configuration.Controller.Inputs[physicalId].Name = Macro.TaSplit.ToString();
            _configuration.Controller.Inputs[physicalId].Abbreviation = EnumHelper.GetDescription(Macro.TaSplit);

            _configuration.Controller.Inputs[physicalId].States[1].Instructions.Clear();

            foreach (var trafficAdvisor in trafficAdvisorCollection)
            {
                var instructionCollection = new Collection<byte>(trafficAdvisor.BitmapCollection);
                instructionCollection.AddRange(trafficAdvisor.DualBitmapCollection);

                _configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(
                    trafficAdvisor.DeviceId, false, true, instructionCollection);
                instructions = TaInstructionHelper.GetTaInstructions(
                    trafficAdvisor, activeTAPattern, trafficAdvisor.Location, TADirection.Both);

                _configuration.Controller.Inputs[physicalId].States[1].Instructions.AddRange(instructions);
            }
            if (ActiveArmTALampCount > 0)
            {
                _configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(11, false, true, instructionBitmap);
                instructions = TaInstructionHelper.GetArmTaInstructions(activeTAPattern, 8, TADirection.Both, OutputType.LED);
                _configuration.Controller.Inputs[physicalId].States[1].Instructions.AddRange(instructions);
            }
            _configuration.Controller.Inputs[physicalId].States[1].UpdateTADisplay(TADirection.Both);
        }

        /// <summary>
        /// Appends Both-direction patterns for all front and rear TAs to state 1 of the input. It
        /// does not clear the state, rename the input, or write arm lamps or a display.
        /// </summary>
        public void AddTaSplitSwitch(byte physicalId, TAFlashPattern activeTAPattern)
        {
            var trafficAdvisor = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Front));
            trafficAdvisor.AddRange(new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Rear)));

            var instructions = new Collection<InstructionBase>();

            foreach (var ta in trafficAdvisor)
            {
                var instructionCollection = new Collection<byte>(ta.BitmapCollection);
                instructionCollection.AddRange(ta.DualBitmapCollection);

                _configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(
                    ta.DeviceId, false, true, instructionCollection);
                instructions = TaInstructionHelper.GetTaInstructions(ta, activeTAPattern, ta.Location, TADirection.Both);

                _configuration.Controller.Inputs[physicalId].States[1].Instructions.AddRange(instructions);
            }
        }

        /// <summary>
        /// Adds the TA instructions.
        /// </summary>
        /// <param name="inputIndex">The input index.</param>
        /// <param name="pattern">The pattern.</param>
        /// <param name="trafficAdvisor">The traffic advisor.</param>
        /// <param name="currentDirection">The current direction.</param>
        /// <param name="secondStateDirection">The second state direction.</param>
        private void AddTaInstructions(byte inputIndex, TAFlashPattern pattern, TrafficAdvisor trafficAdvisor, TADirection currentDirection, TADirection secondStateDirection)
        {
            // Writes one TA into up to three states of an input: state 1 always, state 2 when the
            // input has more than two states, and state 3 when it has more than three. Each state
            // gets the main outputs on, the dual outputs when present, patterns for its direction,
            // and a display. Example: a two-state input gets only the currentDirection part.
            var instructionCollection = trafficAdvisor.BitmapCollection;
            var instructionCollectionDual = trafficAdvisor.DualBitmapCollection;
            var location = trafficAdvisor.Location;
            _configuration.Controller.Inputs[inputIndex].States[1].UpdateOnInstruction(trafficAdvisor.DeviceId, false, true, instructionCollection);
            if (instructionCollectionDual.Count > 0)
            {
                _configuration.Controller.Inputs[inputIndex].States[1].UpdateOnInstruction(trafficAdvisor.DeviceId, false, true, instructionCollectionDual);
            }
            var instructions = TaInstructionHelper.GetTaInstructions(trafficAdvisor, pattern, location, currentDirection);

            _configuration.Controller.Inputs[inputIndex].States[1].Instructions.AddRange(instructions);
            _configuration.Controller.Inputs[inputIndex].States[1].UpdateTADisplay(currentDirection);

            if (_configuration.Controller.Inputs[inputIndex].States.Count > 2)
            {
                _configuration.Controller.Inputs[inputIndex].States[2].UpdateOnInstruction(
                    trafficAdvisor.DeviceId, false, true, instructionCollection);
                if (instructionCollectionDual.Count > 0)
                {
                    _configuration.Controller.Inputs[inputIndex].States[2].UpdateOnInstruction(
                        trafficAdvisor.DeviceId, false, true, instructionCollectionDual);
                }
                instructions = TaInstructionHelper.GetTaInstructions(trafficAdvisor, pattern, location, secondStateDirection);

                _configuration.Controller.Inputs[inputIndex].States[2].Instructions.AddRange(instructions);
                _configuration.Controller.Inputs[inputIndex].States[2].UpdateTADisplay(secondStateDirection);
            }
            if (_configuration.Controller.Inputs[inputIndex].States.Count > 3)
            {
                _configuration.Controller.Inputs[inputIndex].States[3].UpdateOnInstruction(
                    trafficAdvisor.DeviceId, false, true, instructionCollection);
                if (instructionCollectionDual.Count > 0)
                {
                    _configuration.Controller.Inputs[inputIndex].States[3].UpdateOnInstruction(
                        trafficAdvisor.DeviceId, false, true, instructionCollectionDual);
                }
                instructions = TaInstructionHelper.GetTaInstructions(trafficAdvisor, pattern, location, TADirection.Both);

                _configuration.Controller.Inputs[inputIndex].States[3].Instructions.AddRange(instructions);
                _configuration.Controller.Inputs[inputIndex].States[3].UpdateTADisplay(TADirection.Both);
            }
        }

        /// <summary>
        /// Restores the arm lamp count and both invert flags from the helper instruction on the
        /// TaLeft input, or on TaRight when there is no TaLeft. Fields are set directly, so no
        /// instructions are rewritten and no notifications are raised. Nothing changes when neither
        /// input exists or no helper is present.
        /// </summary>
        public void CheckForGuiTaHelperInstructions()
        {
            var taLeftId = _configuration.Controller.GetMacroLocation(Macro.TaLeft);
            if (taLeftId.Equals(byte.MaxValue))
            {
                taLeftId = _configuration.Controller.GetMacroLocation(Macro.TaRight);
            }
            if (!taLeftId.Equals(byte.MaxValue))
            {
                var instructions = _configuration.Controller.Inputs[taLeftId].States[1].
                    Instructions.OfType<GuiTaHelperInstruction>().Select(instruction => instruction);
                if (instructions.Count() > 0)
                {
                    // More than one helper instruction is rejected with an exception rather than
                    // resolved by picking one.
                    if (instructions.Count() != 1)
                        throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);

                    var helper = instructions.ElementAt(0).Helper;
                    // Decoded layout: the high nibble holds the lamp count, bit 0x04 the arm
                    // invert and bit 0x02 the front invert. Example: 0x86 gives a count of 8, arm
                    // invert true because 0x86 & 0x04 = 0x04, and front invert true because 0x86 &
                    // 0x02 = 0x02.
                    _activeArmTALampCount = helper >> 4;
                    _activeArmInvert = (helper & 0x04) == 0x04;
                    _activeFrontInvert = (helper & 0x02) == 0x02;
                }
            }
        }

        /// <summary>
        /// Returns nothing. It only stores the lamp count from the input's helper instruction into
        /// the field, leaving the invert flags and notifications untouched, and it throws when
        /// there is more than one helper.
        /// </summary>
        public void GetActiveArmTALampCount(byte input)
        {
            var instructions = _configuration.Controller.Inputs[input].States[1].Instructions.OfType<GuiTaHelperInstruction>().
                Select(instruction => instruction);
            if (instructions.Count() > 0)
            {
                if (instructions.Count() != 1)
                    throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);
                var helper = instructions.ElementAt(0).Helper;
                _activeArmTALampCount = helper >> 4;
            }
        }

        /// <summary>
        /// Gets the traffic advisor collection.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns>Collection containing the <see cref="TrafficAdvisor">TrafficAdvisor</see> object.</returns>
        private Collection<TrafficAdvisor> GetTrafficAdvisorCollection(TALocation location)
        {
            // The lightbar's TAs for the location come first, followed by those of the first
            // InnerEdge accessory when one is installed.
            var innerEdge = _configuration.Controller.Accessories.FirstOrDefault(accessory => accessory is InnerEdge) as InnerEdge;
            var taCollection = new Collection<TrafficAdvisor>(_configuration.Controller.Lightbar.GetTrafficAdvisorCollection(location));
            if (innerEdge != null)
            {
                taCollection.AddRange(innerEdge.GetTrafficAdvisorCollection(location));
            }
            return taCollection;
        }

        /// <summary>
        /// Returns true when TaInstructionHelper finds this TA's instructions in the state and the
        /// state also has an Off pattern mask with the bit of any off-group output set. The mask
        /// search is not limited to the TA's device.
        /// </summary>
        public static bool HasOffInstructionAndTrafficAdvisor(CoreState state, TrafficAdvisor trafficAdvisor)
        {
            if (TaInstructionHelper.HasTaInstructions(state.Instructions, trafficAdvisor.DeviceId, trafficAdvisor.BitmapCollection))
            {
                var bitmapCollection = trafficAdvisor.OffGroupCollection;
                foreach (var bitmap in bitmapCollection)
                {
                    var instructions = state.Instructions.OfType<PatternMaskInstruction>().
                        Where(instruction => instruction.PatternId == (byte) FlashPatternId.Off && instruction.IsBitHigh(bitmap));
                    if (instructions.Count() > 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parses the selected input for any traffic advisor related instructions.
        /// </summary>
        internal void ParseInstructions()
        {
            // get TA state information
            if (ActiveInputViewModel.Input.States.Count < 3)
            {
                // Assigning through the property means that a change here also runs
                // UpdateTwoWireTA, which writes into the active input's state view models.
                TwoWireEnabled = false;
            }
            else
            {
                // Two-wire is read back from state 3. Exactly one CenCom On pattern mask must be
                // there, and its bit 8 gives the setting. With zero or several such masks,
                // TwoWireEnabled keeps its value.
                var instructions = ActiveInputViewModel.Input.States[3].Instructions.OfType<PatternMaskInstruction>().
                    Where(instruction => instruction.DeviceId == (byte)DeviceId.CenCom && instruction.Pattern == (short)FlashPatternId.On);
                if (instructions.Count() == 1)
                {
                    TwoWireEnabled = instructions.ElementAt(0).IsBitHigh(8);
                }
            }

            var innerEdge = _configuration.Controller.Accessories.FirstOrDefault(accessory => accessory is InnerEdge) as InnerEdge;
            // Arm and rear patterns can sit on device 11, on the lightbar when it has rear TAs, or
            // on the InnerEdge when it has rear TAs; only these devices are searched.
            var deviceIdCollection = new Collection<byte> {11};
            if (_configuration.Controller.Lightbar.HasRearTrafficAdvisor)
            {
                deviceIdCollection.Add(_configuration.Controller.Lightbar.DeviceId);
            }
            if (innerEdge != null && innerEdge.HasRearTrafficAdvisor)
            {
                deviceIdCollection.Add((byte)innerEdge.DeviceId);
            }

            var singleBytePatternInstructions = ActiveInputViewModel.Input.States[1].Instructions.
                OfType<SingleBytePatternInstruction>().
                Where(instruction => deviceIdCollection.Contains(instruction.DeviceId));
            if (singleBytePatternInstructions.Count() == 0)
            {
                // No matching single-byte pattern on state 1 means that no arm/rear pattern is
                // selected.
                _activeArmRearTAPattern = null;
            }
            else
            {
                // Only the first matching instruction decides. Its id becomes the pattern only
                // when PatternReader lists it among the TA patterns; otherwise the previous field
                // value stays. The light type comes from the same instruction either way: Halogen
                // when its HighLow equals 0xA4, LED otherwise.
                var id = (FlashPatternId) singleBytePatternInstructions.ElementAt(0).Pattern;
                if (PatternReader.TAPatterns.Where(pattern => pattern.Id == id).FirstOrDefault() != null)
                {
                    _activeArmRearTAPattern = PatternReader.GetUniqueTAPattern(id);
                }
                _lightType = (singleBytePatternInstructions.ElementAt(0).HighLow == 0xA4 ? OutputType.Halogen : OutputType.LED);
            }

            var trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Front));
            var frontTaActiveCollection = new Collection<FlashPatternId>();
            // For each front TA, the first single-byte pattern on that TA's device and one of its
            // outputs is collected.
            foreach (var ta in trafficAdvisorCollection)
            {
                var options = ActiveInputViewModel.Input.States[1].Instructions.OfType<SingleBytePatternInstruction>().
                    Where(instruction => instruction.DeviceId == ta.DeviceId && ta.BitmapCollection.Contains(instruction.OutputNumber));
                if (options.Count().Equals(0))
                    continue;
                frontTaActiveCollection.Add((FlashPatternId) options.ElementAt(0).Pattern);
            }
            // The front pattern is adopted only when exactly one front TA contributed. With no
            // contribution, or with two TAs even on the same pattern, the field keeps its earlier
            // value.
            if (frontTaActiveCollection.Count == 1)
            {
                _activeFrontTAPattern = PatternReader.GetUniqueTAPattern(frontTaActiveCollection.FirstOrDefault());
            }

            // get Helper Instruction to refresh UI
            var instructions2 = ActiveInputViewModel.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>().
                Select(instruction => instruction);
            // Same helper decoding as CheckForGuiTaHelperInstructions. When a helper is present,
            // it overrides the lamp count and invert flags with the values it holds.
            if (instructions2.Count() > 0)
            {
                if (instructions2.Count() != 1)
                    throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);

                var helper = instructions2.ElementAt(0).Helper;
                _activeArmTALampCount = helper >> 4;
                _activeArmInvert = (helper & 0x04) == 0x04;
                _activeFrontInvert = (helper & 0x02) == 0x02;
            }
            // The fields above were written directly, so the setters' rewrites did not run. Every
            // affected property is announced here in one batch.
            OnPropertyChanged(_ => ActiveArmRearTAPattern);
            OnPropertyChanged(_ => ActiveFrontTAPattern);
            OnPropertyChanged(_ => ActiveFrontInvertEnabled);
            OnPropertyChanged(_ => ActiveArmInvertEnabled);
            OnPropertyChanged(_ => ActiveArmTALampCount);
            OnPropertyChanged(_ => ActiveArmInvert);
            OnPropertyChanged(_ => ActiveFrontInvert);
            OnPropertyChanged(_ => HasFrontTrafficAdvisor);
            OnPropertyChanged(_ => LightType);
            OnPropertyChanged(_ => HasArmIntegratedLamps);
        }

        internal void ParseTaSplitInstructions()
        {
            // The input named TaSplit is used when one exists, the last such one in the list if
            // there are several; otherwise the active input is used.
            var input = ActiveInputViewModel;
            foreach (var viewModel in _owner.InputViewModels)
            {
                if (viewModel.Name == Macro.TaSplit.ToString())
                {
                    input = viewModel;
                }
            }

            // get TA state information
            if (input.Input.States.Count < 3)
            {
                TwoWireEnabled = false;
            }
            else
            {
                var tempInstructions = input.Input.States[3].Instructions.OfType<PatternMaskInstruction>().
                    Where(instruction => instruction.DeviceId == (byte)DeviceId.CenCom && instruction.Pattern == (short)FlashPatternId.On);
                if (tempInstructions.Count() == 1)
                {
                    TwoWireEnabled = tempInstructions.ElementAt(0).IsBitHigh(8);
                }
            }

            // For the rear pattern, CenCom single-byte patterns are preferred, and lightbar-device
            // patterns are the fallback when there are none. The same TA-list check and 0xA4 light
            // type rule as in ParseInstructions follow.
            var instructions = input.Input.States[1].Instructions.OfType<SingleBytePatternInstruction>().
                Where(instruction => instruction.DeviceId == (byte)DeviceId.CenCom);
            if (instructions.Count() == 0)
            {
                instructions = input.Input.States[1].Instructions.OfType<SingleBytePatternInstruction>().
                    Where(instruction => instruction.DeviceId == _configuration.Controller.Lightbar.DeviceId);
            }
            if (instructions.Count() == 0)
            {
                _activeArmRearTAPattern = null;
            }
            else
            {
                var id = (FlashPatternId)instructions.ElementAt(0).Pattern;
                if (PatternReader.TAPatterns.Where(pattern => pattern.Id == id).FirstOrDefault() != null)
                {
                    _activeArmRearTAPattern = PatternReader.GetUniqueTAPattern(id);
                }
                _lightType = (instructions.ElementAt(0).HighLow == 0xA4 ? OutputType.Halogen : OutputType.LED);
            }

            var frontTaOutputCollection = new Collection<byte>();
            var trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Front));
            foreach (var ta in trafficAdvisorCollection)
            {
                frontTaOutputCollection.AddRange(ta.BitmapCollection);
            }

            // The front pattern comes from the first lightbar-device pattern that sits on any
            // front TA output. Unlike ParseInstructions, the field is set to null when there is no
            // such pattern.
            var instructions2 = input.Input.States[1].Instructions.OfType<SingleBytePatternInstruction>().
                Where(instruction => instruction.DeviceId == _configuration.Controller.Lightbar.DeviceId && frontTaOutputCollection.Contains(instruction.OutputNumber));
            if (instructions2.Count() == 0)
            {
                _activeFrontTAPattern = null;
            }
            else
            {
                var id = (FlashPatternId)instructions2.ElementAt(0).Pattern;
                _activeFrontTAPattern = PatternReader.GetUniqueTAPattern(id);
            }

            // get Helper Instruction to refresh UI
            var helperInstructions = input.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>().
                Select(instruction => instruction);
            if (helperInstructions.Count() > 0)
            {
                if (helperInstructions.Count() != 1)
                    throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);

                var helper = helperInstructions.ElementAt(0).Helper;
                _activeArmTALampCount = helper >> 4;
                _activeArmInvert = (helper & 0x04) == 0x04;
                _activeFrontInvert = (helper & 0x02) == 0x02;
            }
            OnPropertyChanged(_ => ActiveArmRearTAPattern);
            OnPropertyChanged(_ => ActiveFrontTAPattern);
            OnPropertyChanged(_ => ActiveFrontInvertEnabled);
            OnPropertyChanged(_ => ActiveArmInvertEnabled);
            OnPropertyChanged(_ => ActiveArmTALampCount);
            OnPropertyChanged(_ => ActiveArmInvert);
            OnPropertyChanged(_ => ActiveFrontInvert);
            OnPropertyChanged(_ => HasFrontTrafficAdvisor);
            OnPropertyChanged(_ => LightType);
            OnPropertyChanged(_ => HasArmIntegratedLamps);
        }

        /// <summary>
        /// Clears arm outputs 0 to 7 on device 11 from state 1 of the TaSplit input: the outputs
        /// are switched off and then their single-byte patterns are removed. Nothing happens
        /// without a TaSplit input.
        /// </summary>
        public void RemoveArmIntegratedSplitTAInstructions()
        {
            // remove TA split state instructions if 'Split On/Off' macro is found
            var splitId = _configuration.Controller.GetMacroLocation(Macro.TaSplit);
            if (!splitId.Equals(byte.MaxValue))
            {
                _configuration.Controller.Inputs[splitId].States[1].
                    UpdateOnInstruction(11, false, false,
                                        new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
                _configuration.Controller.Inputs[splitId].States[1].
                    RemoveSingleBytePatternInstructions(11, new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            }
        }

        /// <summary>
        /// Removes the TA instructions from the selected input.
        /// </summary>
        public void RemoveArmIntegratedTAInstructions()
        {
            // The same clearing on the active input, moving up through the states and stopping at
            // the input's last state. Example: a two-state input returns after state 1, and a
            // three-state input returns after state 2.
            ActiveInputViewModel.Input.States[1].UpdateOnInstruction(11, false, false,
                new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            ActiveInputViewModel.Input.States[1].
                RemoveSingleBytePatternInstructions(11, new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            if (ActiveInputViewModel.Input.States.Count == 2)
                return;
            ActiveInputViewModel.Input.States[2].UpdateOnInstruction(11, false, false,
                new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            ActiveInputViewModel.Input.States[2].
                RemoveSingleBytePatternInstructions(11, new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            if (ActiveInputViewModel.Input.States.Count == 3)
                return;
            ActiveInputViewModel.Input.States[3].UpdateOnInstruction(11, false, false,
                new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            ActiveInputViewModel.Input.States[3].
                RemoveSingleBytePatternInstructions(11, new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
        }

        /// <summary>
        /// Variant for the input at physicalId, reached through the owner's configuration, with the
        /// same stops by state count.
        /// </summary>
        private void RemoveArmIntegratedTAInstructions(byte physicalId)
        {
            _owner.Configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(11, false, false,
                new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            _owner.Configuration.Controller.Inputs[physicalId].States[1].
                RemoveSingleBytePatternInstructions(11, new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            if (_owner.Configuration.Controller.Inputs[physicalId].States.Count == 2)
                return;

            _owner.Configuration.Controller.Inputs[physicalId].States[2].UpdateOnInstruction(11, false, false,
                new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            _owner.Configuration.Controller.Inputs[physicalId].States[2].
                RemoveSingleBytePatternInstructions(11, new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            if (_owner.Configuration.Controller.Inputs[physicalId].States.Count == 3)
                return;

            _owner.Configuration.Controller.Inputs[physicalId].States[3].UpdateOnInstruction(11, false, false,
                new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            _owner.Configuration.Controller.Inputs[physicalId].States[3].
                RemoveSingleBytePatternInstructions(11, new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
        }

        /// <summary>
        /// Knob slide switch variant: it clears state 1 only and also removes the TA display
        /// instruction there.
        /// </summary>
        public void RemoveKnobSlideSwitchArmIntegratedTaInstructions(byte physicalId)
        {
            _owner.Configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(11, false, false,
                new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            _owner.Configuration.Controller.Inputs[physicalId].States[1].
                RemoveSingleBytePatternInstructions(11, new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 });
            _owner.Configuration.Controller.Inputs[physicalId].States[1].RemoveTADisplayInstruction();
        }

        /// <summary>
        /// Clears the arm and rear side everywhere, then rebuilds the active input's state 1
        /// display from the front pattern alone. The displays are removed first because
        /// AddTaDisplayBasedOnFrontAndRear writes state 1 only.
        /// </summary>
        private void RemoveArmRearTACommandExecuted()
        {
            RemoveArmIntegratedTAInstructions();
            RemoveRearTAInstructions();
            RemoveKnobSlideSwitchSplitTAInstructions("rear");
            RemoveTADisplayInstructionWithoutSingleBytePatternCheck(ActiveInputViewModel.PhysicalId);
            AddTaDisplayBasedOnFrontAndRear(ActiveFrontTAPattern, null, ActiveFrontInvert);
            // For inputs with more than two states, states 2 and 3 follow state 1's new display:
            // the opposite direction for state 2 and Both for state 3. Example: state 1 Left gives
            // Right and Both. When state 1 has no display, states 2 and 3 stay without one.
            if (ActiveInputViewModel.Input.States.Count > 2)
            {
                var taDisplayDirection =
                    ActiveInputViewModel.Input.States[1].GetTADisplayDirection();
                if (!taDisplayDirection.Equals(TADirection.None))
                {
                    if (taDisplayDirection == TADirection.Left)
                        ActiveInputViewModel.Input.States[2].UpdateTADisplay(TADirection.Right);
                    else
                        ActiveInputViewModel.Input.States[2].UpdateTADisplay(TADirection.Left);
                    ActiveInputViewModel.Input.States[3].UpdateTADisplay(TADirection.Both);
                }
            }
            // The TaSplit input loses its arm lamps and all of its displays as well.
            var splitId = _configuration.Controller.GetMacroLocation(Macro.TaSplit);
            if (!splitId.Equals(byte.MaxValue))
            {
                RemoveArmIntegratedTAInstructions(splitId);
                RemoveUpdateTADisplayInstructions(splitId);
            }
            // The fields are cleared directly because the pattern setter ignores null. Invert is
            // reset too, so a later pattern starts non-inverted.
            _activeArmRearTAPattern = null;
            OnPropertyChanged(_ => ActiveArmRearTAPattern);
            _activeArmInvert = false;
            OnPropertyChanged(_ => ActiveArmInvert);
            OnPropertyChanged(_ => ActiveArmInvertEnabled);
        }

        /// <summary>
        /// Clears front TAs from the active input and from the knob split input, then removes the
        /// displays of both inputs. Unlike the rear command, it rebuilds no display from the side
        /// that remains.
        /// </summary>
        private void RemoveFrontTACommandExecuted()
        {
            RemoveFrontTAInstructions();
            RemoveKnobSlideSwitchSplitTAInstructions("front");
            RemoveUpdateTADisplayInstructions();
            var splitId = _configuration.Controller.GetMacroLocation(Macro.TaSplit);
            if (!splitId.Equals(byte.MaxValue))
            {
                RemoveUpdateTADisplayInstructions(splitId);
            }
            _activeFrontTAPattern = null;
            OnPropertyChanged(_ => ActiveFrontTAPattern);
            _activeFrontInvert = false;
            OnPropertyChanged(_ => ActiveFrontInvert);
            OnPropertyChanged(_ => ActiveFrontInvertEnabled);
        }

        /// <summary>
        /// On KnobSlideSwitch5 heads, clears one side's TAs from every non-zero state of the
        /// TaSplit input. For each TA the outputs are switched off, single-byte patterns are
        /// removed one output at a time, off-group outputs are switched off and the grouped off
        /// patterns are cleared.
        /// </summary>
        public void RemoveKnobSlideSwitchSplitTAInstructions(string location)
        {
            if (_configuration.Controller.ControlHeadIdentifier != ControlHeadIdentifier.KnobSlideSwitch5)
                return;

            var splitId = _configuration.Controller.GetMacroLocation(Macro.TaSplit);

            // "rear" selects TALocation.Rear, and every other string selects front.
            var taLocation = (location.ToLower() == "rear") ? TALocation.Rear : TALocation.Front;
            var trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(taLocation));
            if (!splitId.Equals(byte.MaxValue))
            {
                // The state query is deferred, so it is evaluated again for each TA.
                var stateCollection = _configuration.Controller.Inputs[splitId].States.Where(state => state.Index != 0);
                foreach (var trafficAdvisor in trafficAdvisorCollection)
                {
                    var dualBitmapCollection = trafficAdvisor.DualBitmapCollection;
                    var offGroupCollection = trafficAdvisor.OffGroupCollection;
                    foreach (var state in stateCollection)
                    {
                        state.UpdateOnInstruction(
                            trafficAdvisor.DeviceId, false, false, trafficAdvisor.BitmapCollection);
                        state.UpdateOnInstruction(
                            trafficAdvisor.DeviceId, false, false, dualBitmapCollection);
                        foreach (var bitmap1 in trafficAdvisor.BitmapCollection)
                        {
                            state.RemoveSingleBytePatternInstructions(trafficAdvisor.DeviceId, new Collection<byte> { bitmap1 });
                        }
                        foreach (var bitmap2 in dualBitmapCollection)
                        {
                            state.RemoveSingleBytePatternInstructions(trafficAdvisor.DeviceId, new Collection<byte> { bitmap2 });
                        }
                        state.UpdateOnInstruction(
                            trafficAdvisor.DeviceId, false, false, offGroupCollection);
                        state.UpdateGroupedLightsOffPattern(
                            trafficAdvisor.OffGroupLightheadCollection, false, trafficAdvisor.DeviceId);
                    }
                }
            }
        }

        /// <summary>
        /// The same clearing as the knob split version, applied to every non-zero state of the
        /// active input for front TAs.
        /// </summary>
        private void RemoveFrontTAInstructions()
        {
            var trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Front));
            var stateCollection = ActiveInputViewModel.Input.States.Where(state => state.Index != 0);
            foreach (var trafficAdvisor in trafficAdvisorCollection)
            {
                var dualBitmapCollection = trafficAdvisor.DualBitmapCollection;
                var offGroupCollection = trafficAdvisor.OffGroupCollection;
                foreach (var state in stateCollection)
                {
                    state.UpdateOnInstruction(
                        trafficAdvisor.DeviceId, false, false, trafficAdvisor.BitmapCollection);
                    state.UpdateOnInstruction(
                        trafficAdvisor.DeviceId, false, false, dualBitmapCollection);
                    foreach (var bitmap1 in trafficAdvisor.BitmapCollection)
                    {
                        state.RemoveSingleBytePatternInstructions(trafficAdvisor.DeviceId, new Collection<byte> { bitmap1 });
                    }
                    foreach (var bitmap2 in dualBitmapCollection)
                    {
                        state.RemoveSingleBytePatternInstructions(trafficAdvisor.DeviceId, new Collection<byte> { bitmap2 });
                    }
                    state.UpdateOnInstruction(
                        trafficAdvisor.DeviceId, false, false, offGroupCollection);
                    state.UpdateGroupedLightsOffPattern(
                        trafficAdvisor.OffGroupLightheadCollection, false, trafficAdvisor.DeviceId);
                }
            }
        }

        /// <summary>
        /// Undoes the lightbar rear part of a knob TaLeft or TaRight input's state 1: rear and
        /// upper rear outputs off with their patterns removed, the If and Set pair appended by
        /// AddTaDirectionLeft and AddTaDirectionRight, the rear off group, and all lightbar Off
        /// pattern masks. Passing byte.MaxValue for otherId or SplitId skips that removal.
        /// </summary>
        private void RemoveKnobSlideSwitchRearTaInstructions(byte physicalId, byte otherId, byte SplitId)
        {
            _owner.Configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(
                _configuration.Controller.Lightbar.DeviceId, false, false, _configuration.Controller.Lightbar.RearTABitmapIndexes);
            foreach (var bitmap1 in _configuration.Controller.Lightbar.RearTABitmapIndexes)
            {
                _owner.Configuration.Controller.Inputs[physicalId].States[1].RemoveSingleBytePatternInstructions(_configuration.Controller.Lightbar.DeviceId, new Collection<byte> { bitmap1 });
            }
            if (_configuration.Controller.Lightbar.RearUpperTABitmapIndexes.Count > 0)
            {
                _owner.Configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(
                    _configuration.Controller.Lightbar.DeviceId, false, false, _configuration.Controller.Lightbar.RearUpperTABitmapIndexes);
                foreach (var bitmap3 in _configuration.Controller.Lightbar.RearUpperTABitmapIndexes)
                {
                    _owner.Configuration.Controller.Inputs[physicalId].States[1].RemoveSingleBytePatternInstructions(_configuration.Controller.Lightbar.DeviceId, new Collection<byte> { bitmap3 });
                }
            }
            if (!otherId.Equals(byte.MaxValue))
            {
                _owner.Configuration.Controller.Inputs[physicalId].States[1].RemoveIfInstruction(otherId, 1);
            }
            if (!SplitId.Equals(byte.MaxValue))
            {
                _owner.Configuration.Controller.Inputs[physicalId].States[1].RemoveSetInstruction(SplitId, 1);
            }
            _owner.Configuration.Controller.Inputs[physicalId].States[1].UpdateOnInstruction(
                _configuration.Controller.Lightbar.DeviceId, false, false, _configuration.Controller.Lightbar.RearOffGroup);

            _owner.Configuration.Controller.Inputs[physicalId].States[1].RemovePatternMaskInstructions(
                _configuration.Controller.Lightbar.DeviceId, FlashPatternId.Off);
        }

        /// <summary>
        /// Clears rear TAs from the active input's non-zero states, then tells the owning view
        /// model to drop its TA patterns: the lightbar view model for lightbar TAs, the accessories
        /// view model for the InnerEdge. TAs without outputs are skipped entirely.
        /// </summary>
        private void RemoveRearTAInstructions()
        {
            var innerEdge = _configuration.Controller.Accessories.FirstOrDefault(accessory => accessory is InnerEdge) as InnerEdge;
            var trafficAdvisorCollection = new Collection<TrafficAdvisor>(GetTrafficAdvisorCollection(TALocation.Rear));
            var stateCollection = ActiveInputViewModel.Input.States.Where(state => state.Index != 0);
            foreach (var trafficAdvisor in trafficAdvisorCollection)
            {
                if (trafficAdvisor.BitmapCollection.Count > 0)
                {
                    foreach (var state in stateCollection)
                    {
                        var dualBitmapCollection = trafficAdvisor.DualBitmapCollection;
                        state.RemoveTALightbarInstructions(trafficAdvisor.Location, trafficAdvisor.BitmapCollection, trafficAdvisor.DeviceId);
                        state.RemoveTALightbarInstructions(trafficAdvisor.Location, dualBitmapCollection, trafficAdvisor.DeviceId);
                        state.RemoveSingleBytePatternInstructions(trafficAdvisor.DeviceId, trafficAdvisor.BitmapCollection);
                        state.RemoveSingleBytePatternInstructions(trafficAdvisor.DeviceId, dualBitmapCollection);
                    }
                    // Ownership is decided by device id. A rear TA on any other device has its
                    // instructions removed, but no owner view model is told.
                    if (trafficAdvisor.DeviceId == _configuration.Controller.Lightbar.DeviceId)
                    {
                        _owner.LightbarViewModel.RemoveTrafficAdvisorPatterns(trafficAdvisor.BitmapCollection);
                    }
                    else if (innerEdge != null && trafficAdvisor.DeviceId == (byte)innerEdge.DeviceId)
                    {
                        _owner.AccessoriesViewModel.RemoveTrafficAdvisorPatterns(trafficAdvisor);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the update TA display instructions of the current input.
        /// </summary>
        public void RemoveUpdateTADisplayInstructions()
        {
            RemoveUpdateTADisplayInstructions(ActiveInputViewModel.PhysicalId);
        }

        /// <summary>
        /// Removes the update TA display instructions of the specified input.
        /// </summary>
        public void RemoveUpdateTADisplayInstructions(byte location)
        {
            // State 1 is always cleared. States 2 and 3 are cleared only when the input has more
            // than two states.
            _configuration.Controller.Inputs[location].States[1].RemoveTADisplayInstruction();
            if (_configuration.Controller.Inputs[location].States.Count > 2)
            {
                _configuration.Controller.Inputs[location].States[2].RemoveTADisplayInstruction();
                _configuration.Controller.Inputs[location].States[3].RemoveTADisplayInstruction();
            }
        }

        /// <summary>
        /// Same shape as RemoveUpdateTADisplayInstructions, but it calls the state method named
        /// without a single-byte pattern check.
        /// </summary>
        public void RemoveTADisplayInstructionWithoutSingleBytePatternCheck(byte location)
        {
            _configuration.Controller.Inputs[location].States[1].RemoveTADisplayInstructionWithoutSingleBytePatternCheck();
            if (_configuration.Controller.Inputs[location].States.Count > 2)
            {
                _configuration.Controller.Inputs[location].States[2].RemoveTADisplayInstructionWithoutSingleBytePatternCheck();
                _configuration.Controller.Inputs[location].States[3].RemoveTADisplayInstructionWithoutSingleBytePatternCheck();
            }
        }

        /// <summary>
        /// Gets the active traffic advisor pattern.
        /// </summary>
        /// <returns>The active traffic advisor pattern.</returns>
        public TAFlashPattern RetrieveArmRearTAPattern()
        {
            // check Chevron Left/Right then Left Arrow then Right Arrow
            var location = _configuration.Controller.GetMacroLocation(Macro.ChevronLeftRight);
            if (location.Equals(byte.MaxValue))
            {
                location = _configuration.Controller.GetMacroLocation(Macro.TaLeft);
            }
            if (location.Equals(byte.MaxValue))
            {
                location = _configuration.Controller.GetMacroLocation(Macro.TaRight);
            }
            if (location.Equals(byte.MaxValue))
                return null;
            // Returns the pattern of the first matching instruction, with the CenCom device
            // preferred and the lightbar device as fallback. It returns null when no such input or
            // instruction exists. Unlike ParseInstructions, it does not check the id against
            // PatternReader.TAPatterns.
            var instructions = _configuration.Controller.Inputs[location].States[1].Instructions.
                OfType<SingleBytePatternInstruction>().
                Where(instruction => instruction.DeviceId == (byte)DeviceId.CenCom);
            if (instructions.Count() == 0)
            {
                instructions = _configuration.Controller.Inputs[location].States[1].Instructions.
                    OfType<SingleBytePatternInstruction>().
                    Where(instruction => instruction.DeviceId == _configuration.Controller.Lightbar.DeviceId);
            }
            if (instructions.Count() == 0)
                return null;
            var id = (FlashPatternId) instructions.ElementAt(0).Pattern;
            return PatternReader.GetUniqueTAPattern(id);
        }

        public void SetAllowNonTaOffPattern()
        {
            // Nothing is decided until the owner exposes its TaDirectionViewModel.
            if (_owner.TaDirectionViewModel == null)
                return;

            var innerEdge = _configuration.Controller.Accessories.FirstOrDefault(accessory => accessory is InnerEdge) as InnerEdge;

            var isDuoPlusBar = _configuration.Controller.Lightbar.IsDuoPlusBar();

            bool hasChevronOffGroup = false;
            var lightingGroupCollection = _configuration.Controller.Lightbar.Lightheads.
                Where(lighthead => lighthead.LightingGroup != -1);
            // On a solo bar, a lighthead counts here when its DualPortIndex is 255 and it is a
            // takedown or auxiliary light.
            var hasMacroFlash = _configuration.Controller.Lightbar.Lightheads.
                Where(lighthead => _configuration.Controller.Lightbar.IsSoloBar() && lighthead.DualPortIndex == 255 && (lighthead.LightType != Alrano.IO.Enums.LightType.Flood &&
                    (lighthead.LightType == Alrano.IO.Enums.LightType.Takedown || lighthead.LightType == Alrano.IO.Enums.LightType.Auxiliary)));
            // aux light and/or takedown macro flashes need to be considered as lightingGroups
            if (hasMacroFlash.Count() > 0)
                isDuoPlusBar = true;

            if (lightingGroupCollection.Count() > 0)
                hasChevronOffGroup = true;
            // Order matters: the duo-plus assignment comes after this one, so a bar that has both
            // lighting groups and duo-plus ends with AllowNonTaOffPattern true.
            if (hasChevronOffGroup)
                AllowNonTaOffPattern = false;

            if (isDuoPlusBar)
                AllowNonTaOffPattern = true;

            // When neither holds, the InnerEdge decides both flags: true when it has a TA off
            // group, false otherwise, including when there is no InnerEdge. Assigning
            // ApplyOffPattern runs its setter, which rewrites off patterns if the value changed.
            if (!hasChevronOffGroup && !isDuoPlusBar)
            {
                if (innerEdge != null && innerEdge.HasTrafficAdvisorOffGroup)
                {
                    AllowNonTaOffPattern = true;
                    ApplyOffPattern = true;
                }
                else
                {
                    AllowNonTaOffPattern = false;
                    ApplyOffPattern = false;
                }
            }
            else
            {
                // Otherwise, only a lightbar device id of 0 combined with an InnerEdge off group
                // forces both flags on. In every other case ApplyOffPattern is left as it was.
                if (_configuration.Controller.Lightbar.DeviceId == 0 && innerEdge != null && innerEdge.HasTrafficAdvisorOffGroup)
                {
                    AllowNonTaOffPattern = true;
                    ApplyOffPattern = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds arm and rear TAs with the new invert. With no pattern selected, nothing is
        /// rewritten and the helper instruction is not updated, although the setter still stores
        /// the flag.
        /// </summary>
        private void UpdateActiveArmInvertStatus(bool value)
        {
            if (ActiveArmRearTAPattern == null)
                return;
            RemoveArmIntegratedTAInstructions();
            RemoveRearTAInstructions();
            // Only states 1 and 2 lose their display here. The add calls below write the new
            // displays.
            _configuration.Controller.Inputs[ActiveInputViewModel.PhysicalId].States[1].RemoveTADisplayInstructionWithoutSingleBytePatternCheck();
            if (_configuration.Controller.Inputs[ActiveInputViewModel.PhysicalId].States.Count() > 2)
                _configuration.Controller.Inputs[ActiveInputViewModel.PhysicalId].States[2].RemoveTADisplayInstructionWithoutSingleBytePatternCheck();
            AddRearTAInstructions(ActiveArmRearTAPattern, value);
            AddArmIntegratedTAInstructions(ActiveArmRearTAPattern, ActiveArmTALampCount, value);

            var instructions = ActiveInputViewModel.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>().
                Select(instruction => instruction);
            // The helper must appear exactly once. Otherwise the ArgumentException comes after the
            // instructions have already been rebuilt, and the setter keeps the old field value.
            if (instructions.Count() != 1)
                throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);

            // Both the arm-integrated and the rear invert values in the helper follow the same
            // value.
            instructions.ElementAt(0).UpdateArmIntegratedInvertStatus(value);
            instructions.ElementAt(0).UpdateRearInvertStatus(value);
        }

        /// <summary>
        /// The rear pattern rebuild also clears and re-adds the front split entries, so the split
        /// input keeps both sides consistent. The arm instructions and the rear TAs keep
        /// _activeArmInvert.
        /// </summary>
        private void UpdateActiveArmRearTAPattern(TAFlashPattern pattern)
        {
            RemoveArmIntegratedTAInstructions();
            RemoveRearTAInstructions();
            RemoveKnobSlideSwitchSplitTAInstructions("rear");
            RemoveKnobSlideSwitchSplitTAInstructions("front");
            RemoveTADisplayInstructionWithoutSingleBytePatternCheck(ActiveInputViewModel.PhysicalId);
            // The arm rebuild takes its lamp count from the property, and a count of 0 adds
            // nothing. Arm instructions are written before the rear TAs.
            AddArmIntegratedTAInstructions(pattern, ActiveArmTALampCount, _activeArmInvert);
            AddRearTAInstructions(pattern, _activeArmInvert);
            AddKnobSlideSwitchSplitTAInstructions(pattern, false, "rear");
            AddKnobSlideSwitchSplitTAInstructions(pattern, false, "front");
        }

        private void UpdateActiveArmTALampCount(int lampCount)
        {
            // Knob heads keep arm lamps on three inputs at once. TaLeft, TaRight and TaSplit are
            // each cleared and rebuilt with Left, Right and Both, never inverted, and any helper
            // instruction on them then gets the new count.
            if (_configuration.ControlHeadIdentifier == ControlHeadIdentifier.KnobSlideSwitch5)
            {
                var taLeftId = _configuration.Controller.GetMacroLocation(Macro.TaLeft);
                var taRightId = _configuration.Controller.GetMacroLocation(Macro.TaRight);
                var taSplitId = _configuration.Controller.GetMacroLocation(Macro.TaSplit);
                RemoveKnobSlideSwitchArmIntegratedTaInstructions(taLeftId);
                RemoveKnobSlideSwitchArmIntegratedTaInstructions(taRightId);
                RemoveKnobSlideSwitchArmIntegratedTaInstructions(taSplitId);

                AddKnobSlideSwitchArmIntegratedTAInstructions(taLeftId, TADirection.Left, ActiveArmRearTAPattern, lampCount, false);
                AddKnobSlideSwitchArmIntegratedTAInstructions(taRightId, TADirection.Right, ActiveArmRearTAPattern, lampCount, false);
                AddKnobSlideSwitchArmIntegratedTAInstructions(taSplitId, TADirection.Both, ActiveArmRearTAPattern, lampCount, false);

                var instructions = _owner.Configuration.Controller.Inputs[taLeftId].States[1].Instructions.OfType<GuiTaHelperInstruction>().
                    Select(instruction => instruction);
                var instructions2 = _owner.Configuration.Controller.Inputs[taRightId].States[1].Instructions.OfType<GuiTaHelperInstruction>().
                    Select(instruction => instruction);
                var instructions3 = _owner.Configuration.Controller.Inputs[taSplitId].States[1].Instructions.OfType<GuiTaHelperInstruction>().
                    Select(instruction => instruction);
                if (instructions.Count() > 0)
                    instructions.ElementAt(0).UpdateArmIntegratedLampCount(lampCount);
                if (instructions2.Count() > 0)
                    instructions2.ElementAt(0).UpdateArmIntegratedLampCount(lampCount);
                if (instructions3.Count() > 0)
                    instructions3.ElementAt(0).UpdateArmIntegratedLampCount(lampCount);
            }
            else
            {
                // Rebuilds only the arm instructions on the active input, keeping its invert. The
                // rear TAs are not touched.
                RemoveArmIntegratedTAInstructions();
                AddArmIntegratedTAInstructions(ActiveArmRearTAPattern, lampCount, _activeArmInvert);

                var instructions = ActiveInputViewModel.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>().
                    Select(instruction => instruction);
                // Non-knob heads require exactly one helper on the active input. Otherwise an
                // ArgumentException is thrown after the rebuild, and the setter keeps the old
                // count.
                if (instructions.Count() != 1)
                    throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);

                instructions.ElementAt(0).UpdateArmIntegratedLampCount(lampCount);
            }
        }

        /// <summary>
        /// Rebuilds front TAs on the active input and on the knob split input with the new invert.
        /// All display instructions of the active input are removed first, so the add step writes
        /// fresh ones.
        /// </summary>
        private void UpdateActiveFrontInvertStatus(bool value)
        {
            RemoveFrontTAInstructions();
            RemoveKnobSlideSwitchSplitTAInstructions("front");
            RemoveTADisplayInstructionWithoutSingleBytePatternCheck(ActiveInputViewModel.PhysicalId);
            AddFrontTAInstructions(ActiveFrontTAPattern, value);
            AddKnobSlideSwitchSplitTAInstructions(ActiveFrontTAPattern, value, "front");

            var instructions = ActiveInputViewModel.Input.States[1].Instructions.OfType<GuiTaHelperInstruction>().
                Select(instruction => instruction);
            // As with the arm invert, a missing or repeated helper throws only after the rebuild,
            // and the field keeps its old value.
            if (instructions.Count() != 1)
                throw new ArgumentException(Strings.GuiTAHelperInstructionNotFoundMessage);

            instructions.ElementAt(0).UpdateFrontInvertStatus(value);
        }

        /// <summary>
        /// The front pattern is reapplied with the current invert. The split input is refreshed
        /// alongside it.
        /// </summary>
        private void UpdateActiveFrontTAPattern(TAFlashPattern pattern)
        {
            RemoveFrontTAInstructions();
            RemoveKnobSlideSwitchSplitTAInstructions("front");
            AddFrontTAInstructions(pattern, _activeFrontInvert);
            AddKnobSlideSwitchSplitTAInstructions(pattern, false, "front");
        }

        /// <summary>
        /// Updates whether the AllowNonTaOffPattern property is True or False.
        /// </summary>
        internal void UpdateAllowNonTaOffPattern()
        {
            // Derives the flags from instructions already stored. _applyOffPattern becomes true
            // when any state of a TA macro input drives a rear TA and holds an Off mask for one of
            // its off-group outputs. The loop only ever sets true, otherwise keeping the earlier
            // value, and it bypasses the setter's rewrite.
            var macroCollection = new Collection<Macro>
                                      {
                                          Macro.ChevronOn,
                                          Macro.ChevronLeftRight,
                                          Macro.TaLeft,
                                          Macro.TaRight,
                                          Macro.TaSplit,
                                          Macro.TaLeftRight
                                      };

            var innerEdge = _configuration.Controller.Accessories.FirstOrDefault(accessory => accessory is InnerEdge) as InnerEdge;
            var trafficAdvisorCollection = GetTrafficAdvisorCollection(TALocation.Rear);
            var lightingGroupCollection = _configuration.Controller.Lightbar.Lightheads.
                Where(lighthead => lighthead.LightingGroup != -1);

            foreach (var trafficAdvisor in trafficAdvisorCollection)
            {
                var chevronStates =
                    from input in _configuration.Controller.Inputs
                    where macroCollection.Any(macro => input.Name == macro.ToString())
                    from state in input.States
                    where state.Instructions != null && state.Instructions.Any
                           (instruction => instruction.DeviceId == trafficAdvisor.DeviceId)
                    select state;

                foreach (var state in chevronStates)
                {
                    if (HasOffInstructionAndTrafficAdvisor(state, trafficAdvisor))
                    {
                        _applyOffPattern = true;
                    }
                }
            }
            // By precedence this reads as (no lighting groups && _applyOffPattern) || duo-plus
            // bar. Example: a bar with lighting groups that is not duo-plus gives false.
            AllowNonTaOffPattern = lightingGroupCollection.Count() == 0 && _applyOffPattern || _configuration.Controller.Lightbar.IsDuoPlusBar();
            // A lightbar device id of 0 with an InnerEdge present hands the decision to the
            // InnerEdge's off group alone, overriding the line above.
            if (_configuration.Controller.Lightbar.DeviceId == 0 && innerEdge != null)
            {
                AllowNonTaOffPattern = innerEdge.HasTrafficAdvisorOffGroup;
            }

            // Only ApplyOffPattern is announced here because its field was set directly.
            // AllowNonTaOffPattern announces itself through its own setter.
            OnPropertyChanged(_ => ApplyOffPattern);
        }

        private void UpdateArmTALightType(OutputType lightType)
        {
            // Light type applies to CenCom single-byte patterns in States[1] through States[3] of
            // the active input. Without an arm/rear pattern there is nothing to update.
            if (ActiveArmRearTAPattern == null)
                return;
            for (var i = 1; i <= 3; i++)
            {
                var instructions = ActiveInputViewModel.Input.States[i].Instructions.OfType<SingleBytePatternInstruction>().
                    Where(instruction => instruction.DeviceId == (byte)DeviceId.CenCom);
                if (instructions.Count() > 0)
                {
                    foreach (var instruction in instructions)
                    {
                        instruction.UpdateHighLow(lightType);
                    }
                }
            }
        }

        public void UpdateExistingTaInstructions()
        {
            // Reapplies both sides with their current patterns, front first and then rear. Calling
            // the update methods bypasses the setters' equality checks, so instructions are
            // rebuilt even when the selection is unchanged.
            UpdateActiveFrontTAPattern(ActiveFrontTAPattern);
            UpdateActiveArmRearTAPattern(ActiveArmRearTAPattern);
        }

        public void UpdateKnobSlideSwitchNonTaOffPattern(bool value)
        {
            if (_configuration.ControlHeadIdentifier != ControlHeadIdentifier.KnobSlideSwitch5)
                return;

            // Rear and front TAs are handled in one pass, rear first.
            var trafficAdvisorCollection = GetTrafficAdvisorCollection(TALocation.Rear);
            trafficAdvisorCollection.AddRange(GetTrafficAdvisorCollection(TALocation.Front));

            var taLeftId = _configuration.Controller.GetMacroLocation(Macro.TaLeft);
            var taRightId = _configuration.Controller.GetMacroLocation(Macro.TaRight);

            foreach (var trafficAdvisor in trafficAdvisorCollection)
            {
                // A TA counts for a side when that side's input holds its single-byte pattern in
                // state 1. Each matching side's input is updated, and ChevronOn and TaSplit are
                // updated when either side matched.
                var leftTa = !taLeftId.Equals(byte.MaxValue)
                             &&
                             _configuration.Controller.Inputs[taLeftId].States[1].HasSingleBytePatternInstruction(
                                 trafficAdvisor.DeviceId, trafficAdvisor.BitmapCollection);
                var rightTa = !taRightId.Equals(byte.MaxValue)
                              &&
                              _configuration.Controller.Inputs[taRightId].States[1].HasSingleBytePatternInstruction(
                                  trafficAdvisor.DeviceId, trafficAdvisor.BitmapCollection);
                if (leftTa)
                {
                    UpdateTaMacroGroupedLightsOffPattern(trafficAdvisor, new Collection<Macro> { Macro.TaLeft }, value);
                }
                if (rightTa)
                {
                    UpdateTaMacroGroupedLightsOffPattern(trafficAdvisor, new Collection<Macro> { Macro.TaRight }, value);
                }
                if (leftTa || rightTa)
                {
                    UpdateTaMacroGroupedLightsOffPattern(trafficAdvisor,
                                                         new Collection<Macro> { Macro.ChevronOn, Macro.TaSplit }, value);
                }
            }
        }

        /// <summary>
        /// Rear TAs get off-pattern masks only while an arm/rear pattern is selected, and front TAs
        /// only while a front pattern is. Each update goes to every state of the six TA-related
        /// macro inputs that already has instructions for the TA's device.
        /// </summary>
        public void UpdateNonTaOffPattern(bool value)
        {
            var trafficAdvisorCollection = GetTrafficAdvisorCollection(TALocation.Rear);
            var macroCollection = new Collection<Macro>
                                      {
                                          Macro.ChevronOn,
                                          Macro.ChevronLeftRight,
                                          Macro.TaLeft,
                                          Macro.TaRight,
                                          Macro.TaSplit,
                                          Macro.TaLeftRight
                                      };
            foreach (var trafficAdvisor in trafficAdvisorCollection)
            {
                if (ActiveArmRearTAPattern != null)
                {
                    UpdateTaMacroGroupedLightsOffPattern(trafficAdvisor, macroCollection, value);
                }
            }

            trafficAdvisorCollection = GetTrafficAdvisorCollection(TALocation.Front);
            foreach (var trafficAdvisor in trafficAdvisorCollection)
            {
                if (ActiveFrontTAPattern != null)
                {
                    UpdateTaMacroGroupedLightsOffPattern(trafficAdvisor, macroCollection, value);
                }
            }
        }

        private void UpdateTaMacroGroupedLightsOffPattern(
            TrafficAdvisor trafficAdvisor, Collection<Macro> macroCollection, bool value)
        {
            var lighthead = trafficAdvisor.OffGroupLightheadCollection;
            // A TA with no off-group lightheads has nothing to mask, so it returns before the
            // query is built.
            if (lighthead == null || lighthead.Count == 0)
                return;

            // Deferred query, evaluated again for each lighthead below.
            var stateCollection =
                (from input in _configuration.Controller.Inputs 
                 where macroCollection.Any(macro => input.Name == macro.ToString())
                 from state in input.States
                 where state.Instructions != null && state.Instructions.Any
                        (instruction => instruction.DeviceId == trafficAdvisor.DeviceId)
                 select state);

            foreach (var singleLight in lighthead)
            {
                // Same duty-cycle packing as in AddOffPatternsToLightingGroups, for example 10 and
                // 3 give 0xA3. The value parameter decides the flag passed with each Off mask.
                var value2 = (byte)(singleLight.FlashingMaximumDutyCycle << 4 | singleLight.LowPowerDutyCycle);
                foreach (var tempState in stateCollection)
                {
                    tempState.UpdatePatternMaskInstruction(
                        trafficAdvisor.DeviceId, singleLight.BitmapIndex, value, FlashPatternId.Off, 1, 0, value2);
                }
            }
        }

        private void UpdateTwoWireTA(bool value)
        {
            // Two-wire on: state 1 sets output 8 and clears 9, state 2 does the reverse, and state
            // 3 sets both, all on device 11. Off: each state clears only the outputs it would set.
            // The outputs column then parses the instructions again so its view follows.
            if (value)
            {
                ActiveInputViewModel.StateViewModels[1].State.UpdateOnInstruction(11, true, true, new Collection<byte> { 8 });
                ActiveInputViewModel.StateViewModels[1].State.UpdateOnInstruction(11, true, false, new Collection<byte> { 9 });
                ActiveInputViewModel.StateViewModels[2].State.UpdateOnInstruction(11, true, false, new Collection<byte> { 8 });
                ActiveInputViewModel.StateViewModels[2].State.UpdateOnInstruction(11, true, true, new Collection<byte> { 9 });
                ActiveInputViewModel.StateViewModels[3].State.UpdateOnInstruction(11, true, true, new Collection<byte> { 8, 9 });
            }
            else
            {
                ActiveInputViewModel.StateViewModels[1].State.UpdateOnInstruction(11, true, false, new Collection<byte> { 8 });
                ActiveInputViewModel.StateViewModels[2].State.UpdateOnInstruction(11, true, false, new Collection<byte> { 9 });
                ActiveInputViewModel.StateViewModels[3].State.UpdateOnInstruction(11, true, false, new Collection<byte> { 8, 9 });
            }
            _owner.OutputsColumnViewModel.ParseInstructions();
            _owner.OutputsColumnViewModel.UpdateEnableOnOff();
        }

        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the active input matters. TaLeft, TaRight and ChevronLeftRight
            // inputs are parsed with ParseInstructions and a TaLeftRight input with
            // ParseTaSplitInstructions. Other inputs leave the fields as they were.
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged(_ => ActiveInputViewModel);
                if (ActiveInputViewModel.Input.GetMacro() == Macro.ChevronLeftRight)
                {
                    ParseInstructions();
                }
                if (ActiveInputViewModel.Input.GetMacro() == Macro.TaLeft)
                {
                    ParseInstructions();
                }
                if (ActiveInputViewModel.Input.GetMacro() == Macro.TaRight)
                {
                    ParseInstructions();
                }
                if (ActiveInputViewModel.Input.GetMacro() == Macro.TaLeftRight)
                {
                    ParseTaSplitInstructions();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The handler is detached only on explicit disposal and only once, while the base
                // class gets its Dispose call every time.
                if (disposing
                    && _owner != null)
                {
                    _owner.PropertyChanged -= owner_PropertyChanged;
                }
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
