#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Properties;
using Alrano.Core.ViewModel;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using static Alrano.IO.Output.Lightbar;
using Alrano.WPF;

#endregion //Using Directives

namespace Alrano.Cantrol.ViewModel
{
	/// <remarks>
	/// This class is responsible for handling the management of all rules that will be created.
	/// </remarks>
	public class RulesWindowViewModel : ViewModelBase
	{
		#region Fields

		private Model.CantrolConfiguration _configuration;
		private Collection<CoreInput> _inputCollection;
		private ICommand _addRuleCommand;
		private ICommand _clearRuleCommand;
		private ICommand _moveRuleDownCommand;
		private ICommand _moveRuleUpCommand;
		private ICommand _removeRuleCommand;
		private ObservableCollection<Model.RuleItemViewModel> _ruleItemViewModels;
		private Model.RuleItemViewModel _selectedRuleItemViewModel;
		
		#endregion //Fields

		#region Properties

		/// <summary>
		/// Gets the add rule command.
		/// </summary>
		public ICommand AddRuleCommand
		{
			get
			{
				if (_addRuleCommand == null)
				{
					_addRuleCommand = new RelayCommand(param => this.AddRuleCommandExecuted(), param => this.AddRuleCommandCanExecute());
				}

				return _addRuleCommand;
			}
		}

		/// <summary>
		/// Gets the clear rule command.
		/// </summary>
		public ICommand ClearRuleCommand
		{
			get
			{
				if (_clearRuleCommand == null)
				{
					_clearRuleCommand = new RelayCommand(param => this.ClearRuleCommandExecuted(), param => this.ClearRuleCommandCanExecute());
				}

				return _clearRuleCommand;
			}
		}

		/// <summary>
		/// Get the filter for filtering the input list
		/// </summary>
		private bool InputFilter(object item)
		{
			CoreInput input = item as CoreInput;

			if (input == null) { return false; }
			// PhysicalIds 49 and 50 are never offered as rule inputs, whatever control head is
			// chosen.
			if (input.PhysicalId.Equals((byte)49) || input.PhysicalId.Equals((byte)50)) { return false; }
			// PhysicalId 55 is shown only when the lightbar has AutoHighLow enabled. The check
			// happens before the control-head lists, so those lists cannot override it.
			if (input.PhysicalId.Equals(GeneralInput.Photocell)) { return _configuration.Controller.Lightbar.AutoHighLow; }

			// Each control head hides its own set of inputs. Any head not listed here shows every
			// input that made it past the checks above.
			switch (_configuration.ControlHeadIdentifier)
			{
				case ControlHeadIdentifier.Handheld:
					{
						if (Alrano.IO.Constants.HIDDEN_HHS_INPUTS.Contains(input.PhysicalId)) return false;
						// Handheld also hides PhysicalId 39, which is checked separately from its
						// hidden-input list.
						if (input.PhysicalId.Equals((byte)39))
						{
							return false;
						}
						break;
					}
				case ControlHeadIdentifier.LargeSingleButton:
					{
						if (Alrano.IO.Constants.HIDDEN_LARGE_SINGLE_BUTTON_INPUTS.Contains(input.PhysicalId)) return false;
						break;
					}
				case ControlHeadIdentifier.LargeSlideSwitch:
					{
						if (Alrano.IO.Constants.HIDDEN_LARGE_SLIDE_SWITCH_INPUTS.Contains(input.PhysicalId)) return false;
						break;
					}
				case ControlHeadIdentifier.LargeTripleButton:
					{
						if (Alrano.IO.Constants.HIDDEN_LARGE_TRIPLE_BUTTON_INPUTS.Contains(input.PhysicalId)) return false;
						break;
					}
				case ControlHeadIdentifier.SixAndSlide:
					{
						if (Alrano.IO.Constants.HIDDEN_SIX_AND_SLIDE_INPUTS.Contains(input.PhysicalId)) return false;
						break;
					}
				case ControlHeadIdentifier.SmallKnobSlideSwitch:
					{
						if (Alrano.IO.Constants.HIDDEN_KNOB_SLIDE_SWITCH_INPUTS.Contains(input.PhysicalId)) return false;
						break;
					}
				case ControlHeadIdentifier.SmallSlideSwitch:
					{
						if (Alrano.IO.Constants.HIDDEN_TWENTY_ONE_SLIDE_INPUTS.Contains(input.PhysicalId)) return false;
						break;
					}
				case ControlHeadIdentifier.FifteenButtonHandheld:
				{
					if(Alrano.IO.Constants.HIDDEN_FIFTEEN_BUTTON_HANDHELD_INPUTS.Contains(input.PhysicalId)) return false;
					break;
				}
			}

			return true;
		}

		/// <summary>
		/// Gets the string representation of the instruction type to edit.
		/// </summary>
		public string ItemToEdit { get; private set; }
		
		/// <summary>
		/// Gets the move rule down command.
		/// </summary>
		public ICommand MoveRuleDownCommand
		{
			get
			{
				if (_moveRuleDownCommand == null)
				{
					_moveRuleDownCommand = new RelayCommand(param => this.MoveRuleDownCommandExecuted(), param => this.MoveRuleDownCommandCanExecute());
				}

				return _moveRuleDownCommand;
			}
		}

		/// <summary>
		/// Gets the move rule up command.
		/// </summary>
		public ICommand MoveRuleUpCommand
		{
			get
			{
				if (_moveRuleUpCommand == null)
				{
					_moveRuleUpCommand = new RelayCommand(param => this.MoveRuleUpCommandExecuted(), param => this.MoveRuleUpCommandCanExecute());
				}

				return _moveRuleUpCommand;
			}
		}

		/// <summary>
		/// Gets the remove rule command.
		/// </summary>
		public ICommand RemoveRuleCommand
		{
			get
			{
				if (_removeRuleCommand == null)
				{
					_removeRuleCommand = new RelayCommand(param => this.RemoveRuleCommandExecuted(), param => this.RemoveRuleCommandCanExecute());
				}

				return _removeRuleCommand;
			}
		}

		/// <summary>
		/// Gets the rule item view models.
		/// </summary>
		public ObservableCollection<Model.RuleItemViewModel> RuleItemViewModels
		{
			get
			{
				if (_ruleItemViewModels == null)
				{
					_ruleItemViewModels = new ObservableCollection<Model.RuleItemViewModel>();
				}

				return _ruleItemViewModels;
			}
		}

		/// <summary>
		/// Gets the string representation of the selected elements.
		/// </summary>
		public string SelectedElements { get; private set; }

		/// <summary>
		/// Gets the selected elements visibility.
		/// </summary>
		public Visibility SelectedElementsVisibility { get; private set; }

		/// <summary>
		/// Gets or sets the selected rule item view model.
		/// </summary>
		public Model.RuleItemViewModel SelectedRuleItemViewModel
		{
			get { return _selectedRuleItemViewModel; }

			set
			{
				if (value == _selectedRuleItemViewModel) { return; }

				_selectedRuleItemViewModel = value;

				this.OnPropertyChanged("SelectedRuleItemViewModel");
			}
		}

		#endregion //Properties

		#region Constructor

		/// <summary>
		/// This constructor is used when editing an existing <see cref="CustomFlash"/> instruction.
		/// </summary>
		public RulesWindowViewModel(Model.CantrolConfiguration configuration, Collection<InstructionBase> rules, string itemToEdit)
		{
			_configuration = configuration;
			InitializeInputCollection();
			this.ItemToEdit = "Edit Rule: " + itemToEdit;
			this.SelectedElements = string.Empty;
			this.SelectedElementsVisibility = Visibility.Collapsed;
			InitializeRules(rules);
		}

		/// <summary>
		/// This constructor is used when creating a new set of rules
		/// and for editing an existing set of <see cref="CustomFlash"/> instructions.
		/// </summary>
		public RulesWindowViewModel(Model.CantrolConfiguration configuration, Collection<InstructionBase> rules, ObservableCollection<IOutputViewModel> selectedIOutputs)
		{
			_configuration = configuration;
			InitializeInputCollection();
			// Only the first output's DeviceId decides the heading. This assumes selectedIOutputs
			// has at least one element, because index 0 is read directly.
			this.ItemToEdit = "Edit Rule: " + GetItemToEditFromTargetDevice(configuration, selectedIOutputs[0].DeviceId);
			this.SelectedElements = GetSelectedItemsStringFromSelectedIOutputs(selectedIOutputs);
			this.SelectedElementsVisibility = Visibility.Visible;
			InitializeRules(rules);
		}

		#endregion //Constructor

		#region Methods

		/// <summary>
		/// Determines whether the add rule command can execute.
		/// </summary>
		/// <returns>true if the add rule command can execute; otherwise false.</returns>
		private bool AddRuleCommandCanExecute()
		{
			// At most 13 conditions are allowed. Together with the byte-range check in
			// GetInstructions, this keeps the jump offsets small.
			if (this.RuleItemViewModels.Count >= 13)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Executes the add rule command.
		/// </summary>
		private void AddRuleCommandExecuted()
		{
			this.RuleItemViewModels.Add(new Model.RuleItemViewModel(_inputCollection));
		}


		/// <summary>
		/// Determines if the clear rule command can execute.
		/// </summary>
		/// <returns>true if the clear rule command can execute; otherwise false.</returns>
		private bool ClearRuleCommandCanExecute()
		{
			if (this.RuleItemViewModels.Count <= 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Executes the clear rule command.
		/// </summary>
		private void ClearRuleCommandExecuted()
		{
			this.RuleItemViewModels.Clear();
			this.SelectedRuleItemViewModel = null;
		}

		private int GetGotoOffset(Collection<InstructionBase> instructions)
		{
			int result = 0;
			foreach(InstructionBase instruction in instructions)
			{
				result += instruction.Length;
			}

			return result;
		}
		/// <summary>
		/// Gets the instructions that are displayed in the RulesWindow.
		/// </summary>
		/// <param name="byteCountOfInstructionsToWrap">The number of consecutive bytes to wrap in the if conditions.</param>
		/// <returns>The instructions that are displayed in the RulesWindow.</returns>
		public Collection<InstructionBase> GetInstructions(byte byteCountOfInstructionsToWrap)
		{
			Collection<InstructionBase> result = new Collection<InstructionBase>();

			// An empty rule list gives no instructions at all, not even the closing jumps, so the
			// wrapped instructions run without conditions.
			if (this.RuleItemViewModels.Count == 0) { return result; }

			SanitizeRules();

			// Conditions are built from last to first, each one inserted at the front, so the
			// running total taken before each jump covers every condition already placed after it.
			for (int i = this.RuleItemViewModels.Count - 1; i >= 0; i--)
			{
				byte inputPhysId = this.RuleItemViewModels[i].Input.PhysicalId;
				byte stateNumber = (byte)this.RuleItemViewModels[i].State.Index;
				Operator opptr = this.RuleItemViewModels[i].Operator;

				LogicalOperator logOp;
				if (i == 0)
				{
					logOp = LogicalOperator.EmptyItemDefault;
				}
				else
				{
					logOp = this.RuleItemViewModels[i - 1].LogicalOperator;
				}

				if (opptr == Operator.EqualTo)
				{
					// The only operand here besides input and state is 0x0E, a number that has no
					// explanation in this code. It changes only the IfInstruction;
					// IfNotInstruction takes just the input and the state.
					result.Insert(0, new IfInstruction(inputPhysId, stateNumber, 0x0E));
				}
				else
				{
					result.Insert(0, new IfNotInstruction(inputPhysId, stateNumber));
				}

				// This is only true on the first pass, so the two closing jumps come after the
				// last condition and stay at the tail of the block.
				if (i == this.RuleItemViewModels.Count - 1)
				{
					result.Add(new GoToInstruction(0x04)); // always add a block end to the end of the rule
					result.Add(new GoToInstruction(byteCountOfInstructionsToWrap)); // if the rule isn't triggered pass encompasses the whole rule
				}

				// get offset of the whole block of instructions and make sure it's valid
				int offset = GetGotoOffset(result);
				// The wrapped byte count is included because an And jump carries offset plus wrap.
				// Anything over 255 would be cut off silently by the byte cast.
				if (offset > 0xff || offset + byteCountOfInstructionsToWrap > 0xff)
				{
					throw new ArgumentOutOfRangeException(Strings.GotoAddressOffsetParameter);
				}

				// The operator comes from the condition above this one, because it joins that
				// condition to this one. The first condition gets EmptyItemDefault and adds no
				// jump.
				switch (logOp)
				{
					case LogicalOperator.Or:
					{
						// An Or adds just one jump. InitializeRules reads a single jump after a
						// condition as Or.
						result.Insert(0, new GoToInstruction((byte)offset));
						break;
					}
					case LogicalOperator.And:
					{						
						result.Insert(0, new GoToInstruction((byte)(offset + byteCountOfInstructionsToWrap)));
						// The two jumps are inserted at the front, so in the final order the 0x04
						// jump comes before the jump that carries offset plus wrap.
						// InitializeRules reads two jumps in a row as And.
						result.Insert(0, new GoToInstruction((byte)0x04));
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Gets the item to edit description from the selected target device.
		/// </summary>
		private string GetItemToEditFromTargetDevice(Model.CantrolConfiguration configuration, byte targetDevice)
		{
			switch (targetDevice)
			{
				case 24:
				{
					return configuration.Controller.AccessoryOne.AccessoryId.GetDescription();
				}
				case 25:
				{
					return configuration.Controller.AccessoryTwo.AccessoryId.GetDescription();
				}
				case 14:
				{
					return "Outputs";
				}
				default:
				{
					// Device ids 24 and 25 are the two accessories and 14 is the outputs. Any
					// other id is checked against the lightbar range, and if it is not in that
					// range the heading is left empty.
					if (LightbarDeviceIdRange.Contains(targetDevice))
					{
						return "Lightbar";
					}
					else
					{
						return string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Gets the selected items string from the selected IOutputs.
		/// </summary>
		private string GetSelectedItemsStringFromSelectedIOutputs(ObservableCollection<IOutputViewModel> selectedIOutputs)
		{
			StringBuilder sb = new StringBuilder();

			foreach (IOutputViewModel ioutput in selectedIOutputs)
			{
				sb.Append(ioutput.RuleDescription);
				sb.Append("; ");
			}

			// Removes the trailing "; " separator. This needs at least one output; with none,
			// Length - 2 would be negative.
			sb.Remove(sb.Length - 2, 2);

			return sb.ToString();
		}

		/// <summary>
		/// Gets the list of inputs that are used.
		/// </summary>
		private void InitializeInputCollection()
		{
			// The filter reads _configuration, so the configuration must be assigned before this
			// is called. Both constructors do it in that order.
			IEnumerable<CoreInput> inputs = _configuration.Controller.Inputs.Where(input => InputFilter(input));
			_inputCollection = new Collection<CoreInput>(inputs.ToList());
		}

		/// <summary>
		/// Initializes the rule item collection using the relative path instructions.
		/// </summary>
		private void InitializeRules(Collection<InstructionBase> rules)
		{
			for (int i = 0; i < rules.Count; i++)
			{
				Type instructionType = rules[i].GetType();
				if (instructionType == typeof(IfInstruction) || instructionType == typeof(IfNotInstruction))
				{
					LogicalOperator logOp = LogicalOperator.EmptyItemDefault;

					// an If followed by one Goto is joined by Or
					if (i + 1 < rules.Count && (rules[i + 1].GetType() == typeof(GoToInstruction)))
					{
						logOp = LogicalOperator.Or;
					}

					// an If followed by two Gotos is joined by And
					if (i + 2 < rules.Count && (rules[i + 1].GetType() == typeof(GoToInstruction) && (rules[i + 2].GetType() == typeof(GoToInstruction))))
					{
						logOp = LogicalOperator.And;
					}

					if (instructionType == typeof(IfInstruction))
					{
						IfInstruction instruction = rules[i] as IfInstruction;
						this.RuleItemViewModels.Add(new Model.RuleItemViewModel(_inputCollection, instruction.InputNumber, instruction.StateNumber, logOp, Operator.EqualTo));
					}
					else if (instructionType == typeof(IfNotInstruction))
					{
						IfNotInstruction instruction = rules[i] as IfNotInstruction;
						this.RuleItemViewModels.Add(new Model.RuleItemViewModel(_inputCollection, instruction.InputNumber, instruction.StateNumber, logOp, Operator.NotEqualTo));
					}
				}
			}

			// The last condition joins nothing after it, so any operator read from its trailing
			// closing jumps is reset here.
			if (this.RuleItemViewModels.Count > 0)
			{
				this.RuleItemViewModels[this.RuleItemViewModels.Count - 1].StringLogicalOperator = LogicalOperator.EmptyItemDefault.ToString();
			}
		}

		/// <summary>
		/// Determines whether the move rule down command can execute.
		/// </summary>
		/// <returns>true if the move rule down command can execute; otherwise false.</returns>
		private bool MoveRuleDownCommandCanExecute()
		{
			// Moving down is disabled for the last item. Moving up is disabled for the first, so
			// Move never gets an index outside the list.
			if (this.SelectedRuleItemViewModel == null || this.RuleItemViewModels.IndexOf(this.SelectedRuleItemViewModel) == this.RuleItemViewModels.Count - 1)
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Executes the move rule down command.
		/// </summary>
		private void MoveRuleDownCommandExecuted()
		{
			int index = this.RuleItemViewModels.IndexOf(this.SelectedRuleItemViewModel);
			this.RuleItemViewModels.Move(index, index + 1);
		}

		/// <summary>
		/// Determines whether the move rule up command can execute.
		/// </summary>
		/// <returns>true if the move rule up command can execute; otherwise false.</returns>
		private bool MoveRuleUpCommandCanExecute()
		{
			if (this.SelectedRuleItemViewModel == null || this.RuleItemViewModels.IndexOf(this.SelectedRuleItemViewModel) == 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Executes the move rule up command.
		/// </summary>
		private void MoveRuleUpCommandExecuted()
		{
			int index = this.RuleItemViewModels.IndexOf(this.SelectedRuleItemViewModel);
			this.RuleItemViewModels.Move(index, index - 1);
		}

		/// <summary>
		/// Determines whether the remove rule command can execute.
		/// </summary>
		/// <returns>true if the remove rule command can execute; otherwise false.</returns>
		private bool RemoveRuleCommandCanExecute()
		{
			if (this.SelectedRuleItemViewModel != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Executes the remove rule command.
		/// </summary>
		private void RemoveRuleCommandExecuted()
		{
			// The selection is cleared after removal so that the move commands do not look up an
			// item that is no longer in the list.
			this.RuleItemViewModels.Remove(this.SelectedRuleItemViewModel);
			this.SelectedRuleItemViewModel = null;
		}

		/// <summary>
		/// Sanitizes the rules.
		/// </summary>
		private void SanitizeRules()
		{
			if (this.RuleItemViewModels.Count == 0) return;

			// The last item is skipped in this loop. Any earlier condition that has no operator
			// becomes And, so the jump built in GetInstructions always has a clear meaning.
			for (int i = 0; i < this.RuleItemViewModels.Count - 1; i++)
			{
				if (this.RuleItemViewModels[i].LogicalOperator == LogicalOperator.EmptyItemDefault)
				{
					this.RuleItemViewModels[i].StringLogicalOperator = LogicalOperator.And.GetDescription();
				}
			}

			// The last condition must carry EmptyItemDefault. Whatever operator it holds is
			// ignored by GetInstructions.
			this.RuleItemViewModels[this.RuleItemViewModels.Count - 1].StringLogicalOperator = LogicalOperator.EmptyItemDefault.GetDescription();
		}

		#endregion //Methods
	}
}
