/*
 * Binds one physical button to the instruction list of the active state of a control head. On
 * construction it reads whether a deactivate, activate or set-state instruction exists for the
 * button's PhysicalId, and exposes the result as ButtonOperation and SetState. When the user
 * changes either property, the matching instruction in the state is rewritten. Rule instructions
 * are located through the position of that operation instruction. On an operation change they are
 * lifted out of the state, the operation instruction is swapped, and the rules are inserted again.
 * The edit command opens a modal RulesWindow over the same rules, and HasRule is recomputed after
 * each of these changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Alrano.Cantrol.Enums;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.View;
using Alrano.Core.ViewModel;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.WPF;

namespace Alrano.Cantrol.ViewModel
{
    /// <summary>
    /// ActiveInputViewModel supplies the state whose instructions are edited, while InputViewModel
    /// supplies this button's PhysicalId, Name and list of StateViewModels.
    /// </summary>
    public class ButtonViewModel : ViewModelBase, IRuleViewModel
    {
        private CantrolConfiguration _configuration;
        private ButtonOperation _buttonOperation;
        private ICommand _editRuleCommand;
        private bool _hasRule;
        private bool _isSelected;
        /// <summary>
        /// Target state for the SetState operation; under every other operation ParseInstructions
        /// holds it at StateViewModels[0].
        /// </summary>
        private StateViewModel _setState;
        /// <summary>
        /// Assigned only while EditRuleCommandExecuted shows the dialog, which reaches it through
        /// this object as its DataContext; it is cleared afterwards.
        /// </summary>
        public RulesWindowViewModel RulesWindowViewModel { get; set; }
        // The owner of this button. Sometimes, two control heads will contain buttons
        // with equal physical IDs. So we need to know which control head owns this.
        public InputViewModel ActiveInputViewModel { get; set; }

        public ButtonOperation ButtonOperation
        {
            get { return _buttonOperation; }
            // Equal values return before anything is touched, so re-selecting the current
            // operation leaves the instructions as they are.
            set
            {
                if (value == _buttonOperation)
                {
                    return;
                }
                // Marking the button selected is one of the two conditions
                // EditRuleCommandCanExecute checks.
                IsSelected = true;
                // UpdateInstructions runs before the field is assigned, because it needs the old
                // operation to find and remove the old instruction.
                UpdateInstructions(_buttonOperation, value);
                _buttonOperation = value;
                OnPropertyChanged("ButtonOperation");
            }
        }

        public ICommand EditRuleCommand
        {
            get
            {
                if (_editRuleCommand == null)
                {
                    // Created once on first access and reused.
                    _editRuleCommand = new RelayCommand(param => EditRuleCommandExecuted(), param => EditRuleCommandCanExecute());
                }
                return _editRuleCommand;
            }
        }

        public bool HasRule
        {
            get { return _hasRule; }
            set
            {
                if (value == _hasRule)
                {
                    return;
                }
                _hasRule = value;
                OnPropertyChanged("HasRule");
            }
        }

        public InputViewModel InputViewModel { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected)
                {
                    return;
                }
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public StateViewModel SetState
        {
            get { return _setState; }
            set
            {
                // A null value is ignored, so SetState can never be set back to null through this
                // setter.
                if (value == null)
                {
                    return;
                }
                if (value == _setState)
                {
                    return;
                }
                // The old and new indexes are cast to byte and passed on, so the existing set
                // instruction can be retargeted; for example, moving from state 3 to 7 changes
                // this input's set instruction from 3 to 7.
                UpdateStateInSetInstruction((byte)_setState.Index, (byte)value.Index);
                _setState = value;
                OnPropertyChanged("SetState");
            }
        }

        public ButtonViewModel(InputViewModel activeInputViewModel, InputViewModel inputViewModel,
            CantrolConfiguration configuration)
        {
            _configuration = configuration;
            ActiveInputViewModel = activeInputViewModel;
            InputViewModel = inputViewModel;
            // Runs last because it reads both InputViewModel and ActiveInputViewModel.
            ParseInstructions();
        }

        /// <remarks>
        ///  Assumes the preserved rule is added to the state which is a child to the old state. (see
        ///  UpdateInstructionsInState). Will ignore the rule, if ButtonOperation switches to None.
        /// </remarks>
        private void AddRulesBack(ButtonOperation operation, RulesWindowViewModel preservedRules)
        {
            // With no preserved rules the method returns early, leaving HasRule untouched.
            if (preservedRules.RuleItemViewModels.Count == 0)
            {
                return;
            }

            int ruleIndex = -1;

            // offset = the number of instructions to skip after index in a collection (so you go from
            // index to index + offset) to get the first rule instruction
            int offset = 0;

            // For ButtonOperation.None the switch leaves ruleIndex at -1, so nothing is inserted
            // and UpdateHasRule sets HasRule to false.
            UpdateRulesIndexAndOffset(operation, ref ruleIndex, ref offset);
            if (ruleIndex != -1)
            {
                Collection<InstructionBase> Instructions = preservedRules.GetInstructions((byte)offset);
                foreach (InstructionBase instruction in Instructions)
                {
                    // Each rule is inserted at the operation instruction's current index and the
                    // index then advances, which keeps the rules in order and shifts the operation
                    // instruction down by one each time.
                    ActiveInputViewModel.ActiveStateViewModel.Instructions.Insert(ruleIndex++, instruction);
                }
            }
            // After the loop ruleIndex points at the operation instruction's new position; for
            // example, an instruction at 2 with three rules leaves the rules at 2 to 4 and
            // ruleIndex at 5.
            UpdateHasRule(ruleIndex);
        }

        private bool EditRuleCommandCanExecute()
        {
            // Editing requires both a selected button and an operation other than None.
            if (!IsSelected || ButtonOperation == ButtonOperation.None)
            {
                return false;
            }
            return true;
        }

        private void EditRuleCommandExecuted()
        {
            int ruleIndex = -1;
            int offset = 0;
            // The offset is fixed by the operation and is later handed to GetInstructions as a
            // byte.
            UpdateRulesIndexAndOffset(ButtonOperation, ref ruleIndex, ref offset);

            // This should never happen, as we can't be selected without an instruction. Just a sanity check.
            if (ruleIndex == -1)
            {
                return;
            }

            var rulesWindow = new RulesWindow();
            rulesWindow.Owner = Application.Current.MainWindow;
            rulesWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // The rules are taken out of the state before the dialog opens, and are reinserted
            // from RulesWindowViewModel once it closes.
            Collection<InstructionBase> rules = StateExtensions.RemoveRules(ActiveInputViewModel.ActiveStateViewModel.State,
                ruleIndex);
            
            // Pass the rules in the constructor of this RulesWindowViewModel, and it will populate itself.
            RulesWindowViewModel = new RulesWindowViewModel(_configuration, rules, InputViewModel.Name);

            // The window is bound to this object rather than to the rules view model, so its
            // bindings go through the RulesWindowViewModel property.
            rulesWindow.DataContext = this;
            
            // Instead of doing updates as we go, wait to inject new instructions into the ButtonViewModel's State
            // to handle Cancel events (otherwise, we'll need to remove and re-add the rules).
            rulesWindow.ShowDialog();

            // GetInstructions is read whatever the dialog's result, so the view model's current
            // content is what gets inserted.
            Collection<InstructionBase> newRules = RulesWindowViewModel.GetInstructions((byte)offset);
            // Recalculating index here to avoid any possible changes that add/remove instructions that affect
            // ruleIndex while the dialog is open, since the ruleIndex is through the state of the state machine... messy states...
            ruleIndex = UpdateRulesIndex(ButtonOperation);
            // If no operation instruction is found now, the method returns and nothing is
            // inserted.
            if (ruleIndex == -1)
            {
                return;
            }
            
            foreach (InstructionBase instruction in newRules)
            {
                ActiveInputViewModel.ActiveStateViewModel.Instructions.Insert(ruleIndex++, instruction);
            }
            UpdateHasRule(ruleIndex);
            // Help the garbage collector by promising this is not going to be used anymore.
            RulesWindowViewModel = null;
        }

        /// <summary>
        /// Returns the position in Instructions of the first activate instruction for this
        /// PhysicalId, or -1 when there is none.
        /// </summary>
        private int GetActivateInstructionIndex()
        {
            IEnumerable<ActivateInstruction> activateInstructions = ActiveInputViewModel.ActiveStateViewModel
                .Instructions.OfType<ActivateInstruction>().Where(
                instruction => instruction.InputNumber == InputViewModel.PhysicalId);
            if (activateInstructions.Count() == 0)
            {
                return -1;
            }
            return ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(activateInstructions.ElementAt(0));
        }

        /// <summary>
        /// Same lookup as GetActivateInstructionIndex, but for deactivate instructions.
        /// </summary>
        private int GetDeactivateInstructionIndex()
        {
            IEnumerable<DeactivateInstruction> deactivateInstructions =
                ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<DeactivateInstruction>().Where(
                    instruction => instruction.InputNumber == InputViewModel.PhysicalId);
            if (deactivateInstructions.Count() == 0)
            {
                return -1;
            }
            return ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(deactivateInstructions.ElementAt(0));
        }

        /// <summary>
        /// Locates the rules through the old operation's instruction and removes them from the
        /// state, so it has to run while that instruction is still present.
        /// </summary>
        private RulesWindowViewModel GetPreservedRulesWindowViewModel(ButtonOperation buttonOperation)
        {
            int ruleIndex = UpdateRulesIndex(buttonOperation);
            Collection<InstructionBase> preservedRules = StateExtensions.RemoveRules(
                ActiveInputViewModel.ActiveStateViewModel.State, ruleIndex);
            return new RulesWindowViewModel(_configuration, preservedRules, InputViewModel.Name);
        }

        /// <summary>
        /// Matches both the PhysicalId and the current SetState index, so SetState must still hold
        /// the old target when this is used to find an existing instruction.
        /// </summary>
        private int GetSetInstructionIndex()
        {
            IEnumerable<SetInstruction> setInstructions = ActiveInputViewModel.ActiveStateViewModel
                .Instructions.OfType<SetInstruction>().Where(
                instruction =>
                    instruction.InputNumber == InputViewModel.PhysicalId && instruction.StateNumber == SetState.Index);
            if (setInstructions.Count() == 0)
            {
                return -1;
            }
            return ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(setInstructions.ElementAt(0));
        }

        /// <summary>
        /// Assigns the fields directly, bypassing the setters, so that reading the state never
        /// rewrites it; deactivate is checked before activate, and activate before set, so a state
        /// holding both a deactivate and an activate instruction for this input reads as TurnOff.
        /// </summary>
        public void ParseInstructions()
        {
            byte inputNumber = InputViewModel.PhysicalId;
            if (ActiveInputViewModel.ActiveStateViewModel.State.HasDeactivateInstruction(InputViewModel.PhysicalId))
            {
                _buttonOperation = ButtonOperation.TurnOff;
                // No state change, but property gets notified, anyway, for easier state handling.
                _setState = InputViewModel.StateViewModels[0];
            }
            else if (ActiveInputViewModel.ActiveStateViewModel.State.HasActivateInstruction(InputViewModel.PhysicalId))
            {
                _buttonOperation = ButtonOperation.TurnOn;
                _setState = InputViewModel.StateViewModels[0];
            }
            else if (ActiveInputViewModel.ActiveStateViewModel.State.HasSetInstruction(InputViewModel.PhysicalId))
            {
                // The StateNumber of the first matching set instruction is used as an index into
                // StateViewModels.
                IEnumerable<byte> stateNumberCollection = ActiveInputViewModel.ActiveStateViewModel
                    .Instructions.OfType<SetInstruction>().Where(
                        instruction => instruction.InputNumber == inputNumber)
                    .Select(instruction => instruction.StateNumber);
                _setState = InputViewModel.StateViewModels[stateNumberCollection.ElementAt(0)];
                _buttonOperation = ButtonOperation.SetState;
            }
            // Looks like we found a button without relevant instructions, so allow us to find them again.
            else
            {
                _buttonOperation = ButtonOperation.None;
                _setState = InputViewModel.StateViewModels[0];
            }
            // Notifications are raised by hand because the setters were bypassed.
            OnPropertyChanged("ButtonOperation");
            OnPropertyChanged("SetState");

            int ruleIndex = UpdateRulesIndex(ButtonOperation);
            UpdateHasRule(ruleIndex);
        }

        /// <summary>
        /// An index of -1 means there is no operation instruction, so HasRule is cleared without
        /// querying the state.
        /// </summary>
        private void UpdateHasRule(int index)
        {
            if (index == -1)
            {
                HasRule = false;
                return;
            }

            HasRule = ActiveInputViewModel.ActiveStateViewModel.State.HasRule(index);
        }

        private void UpdateInstructions(ButtonOperation oldOperation, ButtonOperation newOperation)
        {
            // Needs to be called first, before any instructions are changed.
            RulesWindowViewModel preservedRules = GetPreservedRulesWindowViewModel(oldOperation);

            // Removes the instruction that belongs to the old operation; None has no instruction,
            // so there is nothing to remove.
            switch (oldOperation)
            {
                case ButtonOperation.SetState:
                    ActiveInputViewModel.ActiveStateViewModel.State
                        .RemoveSetInstruction(InputViewModel.PhysicalId, (byte)SetState.Index);
                    // Reported a bug where switch from SetState 15->6 Off 
                    // -> On would result in On = 15
                    //This is a bug with stateviewmodels caching index and length of state machine on
                    //specific operations.
                    SetState = InputViewModel.StateViewModels[0];
                    // Resetting SetState goes through its setter, which only rewrites a set
                    // instruction if one for this input still remains after the removal above.
                    break;
                case ButtonOperation.TurnOff:
                    ActiveInputViewModel.ActiveStateViewModel.State
                        .RemoveDeactivateInstruction(InputViewModel.PhysicalId);
                    break;
                case ButtonOperation.TurnOn:
                    ActiveInputViewModel.ActiveStateViewModel.State
                        .RemoveActivateInstruction(InputViewModel.PhysicalId);
                    break;
            }

            // Passed as the event argument to every Add call below.
            const byte buttonPressedEvent = 14;
            switch (newOperation)
            {
                case ButtonOperation.SetState:
                    // The new set instruction targets whatever SetState holds at this point.
                    ActiveInputViewModel.ActiveStateViewModel.State
                        .AddSetInstruction(InputViewModel.PhysicalId, (byte)SetState.Index, buttonPressedEvent);
                    break;
                case ButtonOperation.TurnOff:
                    ActiveInputViewModel.ActiveStateViewModel.State.AddDeactivateInstruction(InputViewModel.PhysicalId,
                        buttonPressedEvent);
                    break;
                case ButtonOperation.TurnOn:
                    ActiveInputViewModel.ActiveStateViewModel.State.AddActivateInstruction(InputViewModel.PhysicalId,
                        buttonPressedEvent);
                    break;
            }

            // Runs after the new instruction exists, because AddRulesBack locates its insertion
            // point through that instruction.
            AddRulesBack(newOperation, preservedRules);
        }

        /// <remarks>
        ///  Gets the rule index in the instructions of our state (which is mapped to a collection). Will return -1 if there are no instructions
        ///  that destingush the rules. 
        /// </remarks>
        private int UpdateRulesIndex(ButtonOperation operation)
        {
            // Stays at -1 for ButtonOperation.None, since no case assigns it.
            int ruleIndex = -1;
            switch (operation)
            {
                case ButtonOperation.SetState:
                    ruleIndex = GetSetInstructionIndex();
                    break;
                case ButtonOperation.TurnOff:
                    ruleIndex = GetDeactivateInstructionIndex();
                    break;
                case ButtonOperation.TurnOn:
                    ruleIndex = GetActivateInstructionIndex();
                    break;
            }
            return ruleIndex;
        }

        private void UpdateRulesIndexAndOffset(ButtonOperation operation, ref int index, ref int offset)
        {
            // For None neither ref argument is assigned, so the caller's initial values of -1 and
            // 0 are kept.
            switch (operation)
            {
                case ButtonOperation.SetState:
                    index = GetSetInstructionIndex();
                    offset = 5;
                    break;
                case ButtonOperation.TurnOff:
                    index = GetDeactivateInstructionIndex();
                    offset = 4;
                    break;
                case ButtonOperation.TurnOn:
                    index = GetActivateInstructionIndex();
                    offset = 4;
                    break;
            }
        }

        private void UpdateStateInSetInstruction(byte oldState, byte newState)
        {
            // Only acts when a set instruction exists for this input; otherwise a SetState change
            // just updates the field.
            if (ActiveInputViewModel.ActiveStateViewModel.State.HasSetInstruction(InputViewModel.PhysicalId))
            {
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateSetInstruction(InputViewModel.PhysicalId,
                    oldState, newState);
            }
        }

        public override string ToString()
        {
            // For example, PhysicalId 10 with the name "Horn" yields "[0x0A] Horn"; the id is
            // formatted as two uppercase hex digits.
            if (!String.IsNullOrEmpty(InputViewModel.Name))
            {
                return String.Format(CultureInfo.InvariantCulture, "[0x{0}] {1}",
                    InputViewModel.PhysicalId.ToString("X2", CultureInfo.InvariantCulture), InputViewModel.Name);
            }
            // Without a name, the full name of the runtime type is returned.
            return GetType().ToString();
        }
    }
}
