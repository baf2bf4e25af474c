/*
 * Describes one action to apply to an input, optionally naming a target state by index, together
 * with its own constraint and a parent label. Every setter raises PropertyChanged so bound views
 * refresh. SetStateIndex reads Input.States, so Input must be assigned before the index, and Clone
 * relies on this order.
 */
using System;
using System.ComponentModel;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.Input;
using Alrano.CanCom.State;
using Alrano.Inputs.Enums;

namespace Alrano.CanCom.Input
{
    public class InputInteraction : ICloneable, IConstrained, INotifyPropertyChanged
    {
        private CoreInput _input;
        private InputAction _inputAction;
        private int _setStateIndex;

        public CoreInput Input
        {
            get
            {
                return _input;
            }
            set
            {
                _input = value;
                OnPropertyChanged("Input");
            }
        }

        public InputAction InputAction
        {
            get
            {
                return _inputAction;
            }
            set
            {
                _inputAction = value;
                OnPropertyChanged("InputAction");
            }
        }

        public int SetStateIndex
        {
            get
            {
                return _setStateIndex;
            }
            // Needs Input set first, since it reads Input.States. Clamped to 0 through the last
            // state index.
            set
            {
                int safeVal = (value < 0 ?
                    0 : (value > Input.States.Count - 1 ?
                    Math.Max(Input.States.Count - 1, 0) : value));
                _setStateIndex = safeVal;
                OnPropertyChanged("SetStateIndex");
            }
        }

        public InputInteraction()
        {
            // New interactions start as DoNothing with a fresh CoreConstraint, so Constraint is
            // non-null until a caller replaces it.
            InputAction = InputAction.DoNothing;
            Constraint = new CoreConstraint();
        }

        public override string ToString()
        {
            // Only SetState names a target state; every other action prints the enum name followed
            // by the input.
            if (InputAction == InputAction.SetState)
            {
                return "Set " + Input + " to " + Input.States[this.SetStateIndex].Name;
            }
            else
            {
                return Enum.GetName(typeof(InputAction), this._inputAction) + " " + Input;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// PropertyChanged is null while nothing is subscribed, hence the check before raising it.
        /// </summary>
        private void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public object Clone()
        {
            // Object initializers assign in the order written, so Input is set before
            // SetStateIndex clamps against its States. The constraint goes through its own Clone,
            // while Input is assigned as is.
            return new InputInteraction()
            {
                Input = this.Input,
                InputAction = this.InputAction,
                SetStateIndex = this.SetStateIndex,
                Constraint = this.Constraint.Clone() as IConstraint
            };
        }

        private IConstraint _constraint;
        public IConstraint Constraint
        {
            get
            {
                return _constraint;
            }
            set
            {
                _constraint = value;
                OnPropertyChanged("Constraint");
            }
        }

        private string _parentLabel;
        public string ParentLabel
        {
            get
            {
                return _parentLabel;
            }
            set
            {
                _parentLabel = value;
                OnPropertyChanged("ParentLabel");
            }
        }
    }
}
