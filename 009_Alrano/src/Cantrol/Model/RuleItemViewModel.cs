/*
 * Backs one editable rule line of the form "IF input operator state logical-operator" for binding
 * in a WPF view. Operators are exposed as description strings for pick lists, and setting a string
 * property converts it to the matching enum. Changing Input reloads the state list and resets
 * State to that input's first state. Callers supply the input list, and both constructors index
 * into it, so an empty list or an input without states throws.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.Cantrol.ViewModel;
using Alrano.Core.ViewModel;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.WPF;

namespace Alrano.Cantrol.Model
{
    public class RuleItemViewModel : ViewModelBase
    {
        #region Fields

        private CoreInput _input;
        private bool _isSelected;
        private LogicalOperator _logicalOperator;
        private Operator _operator;
        private string _stringLogicalOperator;
        private string _stringOperator;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Starts with the first entry of every list: the first operator, the first logical
        /// operator, the first input and that input's first state.
        /// </summary>
        public RuleItemViewModel(Collection<CoreInput> availableInputs)
        {
            AvailableOperators = new Collection<string>
                {
                    EnumHelper.GetDescription(Operator.Equals),
                    EnumHelper.GetDescription(Operator.NotEquals)
                };
            StringOperator = AvailableOperators[0];

            AvailableLogicalOperators = new Collection<string>
                {
                    EnumHelper.GetDescription(LogicalOperator.Or),
                    EnumHelper.GetDescription(LogicalOperator.And),
                    EnumHelper.GetDescription(LogicalOperator.Then)
                };
            StringLogicalOperator = AvailableLogicalOperators[0];

            AvailableInputs = availableInputs;
            Input = AvailableInputs[0];
            AvailableStates = Input.States;
            State = AvailableStates[0];
        }

        /// <summary>
        /// Rebuilds a saved rule: the input is found by its PhysicalId, and the state is found by
        /// its position in that input's States.
        /// </summary>
        public RuleItemViewModel(Collection<CoreInput> availableInputs, byte inputPhysicalId, byte stateIndex, LogicalOperator lop, Operator op)
        {
            AvailableOperators = new Collection<string>
                {
                    EnumHelper.GetDescription(Operator.Equals),
                    EnumHelper.GetDescription(Operator.NotEquals)
                };
            StringOperator = EnumHelper.GetDescription(op);

            AvailableLogicalOperators = new Collection<string>
                {
                    EnumHelper.GetDescription(LogicalOperator.Or),
                    EnumHelper.GetDescription(LogicalOperator.And),
                    EnumHelper.GetDescription(LogicalOperator.Then)
                };
            StringLogicalOperator = EnumHelper.GetDescription(lop);

            AvailableInputs = availableInputs;

            var val = from input in AvailableInputs
                      where input.PhysicalId == inputPhysicalId
                      select AvailableInputs.IndexOf(input);

            // Exactly one input must carry the PhysicalId. For example, if no input has PhysicalId
            // 3, Count is 0, and if two inputs both have PhysicalId 3, Count is 2; either way
            // ArgumentException is thrown.
            if (val.Count() != 1)
            {
                throw new ArgumentException();
            }

            Input = AvailableInputs[val.ElementAt(0)];
            AvailableStates = Input.States;
            // Must follow the Input assignment, because the Input setter resets State to index 0;
            // a stateIndex past the end of States throws.
            State = AvailableStates[stateIndex];
        }

        #endregion Constructors

        #region Public Properties

        public Collection<CoreInput> AvailableInputs { get; set; }

        public Collection<string> AvailableLogicalOperators { get; set; }

        public Collection<string> AvailableOperators { get; set; }

        public Collection<CoreState> AvailableStates { get; set; }

        public CoreInput Input
        {
            get { return _input; }
            // Assigning the same input again returns early, so the chosen State is kept, while a
            // different input always drops the previous State.
            set
            {
                if (_input == value)
                    return;

                _input = value;
                OnPropertyChanged("Input");

                AvailableStates = _input.States;
                OnPropertyChanged("AvailableStates");

                State = AvailableStates[0];
                OnPropertyChanged("State");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected)
                    return;

                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public LogicalOperator LogicalOperator
        {
            get { return _logicalOperator; }
            // Set only through StringLogicalOperator, which keeps the enum and its description
            // text in step.
            private set
            {
                if (value == _logicalOperator)
                    return;

                _logicalOperator = value;
             }
        }

        public Operator Operator
        {
            get { return _operator; }
            private set
            {
                if (value == _operator)
                    return;

                _operator = value;
            }
        }

        public CoreState State { get; set; }

        public string StringLogicalOperator
        {
            get { return _stringLogicalOperator; }
            set
            {
                if (value == _stringLogicalOperator)
                    return;

                _stringLogicalOperator = value;
                // Turns the description text back into the enum value, so the text is expected to
                // be one of the entries in AvailableLogicalOperators.
                LogicalOperator = (LogicalOperator)EnumHelper.GetEnumValue(typeof(LogicalOperator), value);
                OnPropertyChanged("StringLogicalOperator");
            }
        }

        public string StringOperator
        {
            get { return _stringOperator; }
            set
            {
                if (value == _stringOperator)
                    return;

                _stringOperator = value;
                // Same pairing as StringLogicalOperator: the selected text decides the Operator
                // value.
                Operator = (Operator)EnumHelper.GetEnumValue(typeof(Operator), value);
                OnPropertyChanged("StringOperator");
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Produces "IF" followed by the input name, operator text, state name and logical operator
        /// text, separated by spaces; Input and State must be set.
        /// </summary>
        public override string ToString()
        {
            return string.Format("IF {0} {1} {2} {3}", Input.Name, StringOperator, State.Name, StringLogicalOperator);
        }

        #endregion Public Methods
    }
}
