/*
 * Models one node in a tree of filter constraints: an input, an equality operator, a state and a
 * logical operator that links it to what follows. Each node keeps an ordered Children collection
 * and a Parent reference. The Move methods reorder or re-nest a node by editing its parent's
 * Children and then fixing Parent themselves. Clone copies a whole subtree. Property setters raise
 * PropertyChanged so bound views refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Alrano.CanCom.Input;
using Alrano.CanCom.State;
using Alrano.Utilities;

namespace Alrano.CanCom.Constraint
{
    /// <summary>
    ///   Contains information about the constraints, as well as the ability for constraints to have a parent and sub constraints.
    /// </summary>
    public class CoreConstraint : INotifyPropertyChanged, IConstraint, ICloneable
    {
        #region Fields

        /// <summary>
        /// Static, so every constraint instance reads the same list of inputs through SourceInputs.
        /// </summary>
        private static ObservableCollection<CoreInput> _sourceInputs = new ObservableCollection<CoreInput>();

        private CoreState _selectedcState;
        private CoreInput _selectedInput;

        private LogicalOperator _logicalOperator;
        private EqualityOperator _equalityOperator;

        #endregion

        #region Constructors

        /// <summary>
        /// Children starts empty and Parent starts null, so a new constraint behaves as a root
        /// until some caller sets Parent.
        /// </summary>
        public CoreConstraint()
        {
            Children = new ObservableCollection<IConstraint>();
        }

        #endregion

        #region Properties

        public static ObservableCollection<CoreInput> SourceInputs
        {
            get { return _sourceInputs; }
        }

        public CoreState SelectedState
        {
            get { return _selectedcState; }
            set
            {
                this._selectedcState = value;

                OnPropertyChanged("SelectedState");
            }
        }

        public CoreInput SelectedInput
        {
            get { return _selectedInput; }
            set
            {
                this._selectedInput = value;

                OnPropertyChanged("SelectedInput");
            }
        }

        public LogicalOperator LogicalOperator
        {
            get { return _logicalOperator; }
            set
            {
                this._logicalOperator = value;

                OnPropertyChanged("LogicalOperator");
            }
        }

        public EqualityOperator EqualityOperator
        {
            get { return _equalityOperator; }
            set
            {
                this._equalityOperator = value;

                OnPropertyChanged("EqualityOperator");
            }
        }
        #endregion

        #region IConstraint Members

        public ObservableCollection<IConstraint> Children { get; set; }
        public IConstraint Parent { get; set; }

        /// <summary>
        /// Only appends to Children and leaves constraint.Parent untouched, so callers such as
        /// Clone and MoveIn set Parent themselves.
        /// </summary>
        public void Add(IConstraint constraint)
        {
            this.Children.Add(constraint);
        }

        /// <summary>
        /// Does nothing for a root (null Parent), and clears nothing on this node: its Parent still
        /// points at the old parent after removal.
        /// </summary>
        public void Remove()
        {
            if(Parent != null)
            {
                this.Parent.Children.Remove(this);
            }
        }
        #endregion

        /// <summary>
        /// Swaps with the previous sibling; for children [A, B, C], C moves from index 2 to 1, and
        /// A at index 0 stays put.
        /// </summary>
        public void MoveUp()
        {
            if (this.Parent != null)
            {
                int index = this.Parent.Children.IndexOf(this);

                if (index > 0)
                {
                    this.Parent.Children.Move(index, index - 1);
                }
            }
        }

        /// <summary>
        /// Swaps with the next sibling; with three children, the one at index 2 fails the index + 1
        /// &lt; Count check and stays last.
        /// </summary>
        public void MoveDown()
        {
            if (this.Parent != null)
            {
                int index = this.Parent.Children.IndexOf(this);

                if (index + 1 < this.Parent.Children.Count)
                {
                    this.Parent.Children.Move(index, index + 1);
                }
            }
        }

        /// <summary>
        /// Nests this node as the last child of its previous sibling; for children [A, B], B.MoveIn
        /// leaves [A] with A.Children ending in B. The first child has no previous sibling and does
        /// not move.
        /// </summary>
        public void MoveIn()
        {
            if (this.Parent != null)
            {
                int index = this.Parent.Children.IndexOf(this);

                if (index > 0)
                {
                    IConstraint previousConstraint = this.Parent.Children[index - 1];
                    this.Parent.Children.Remove(this);
                    previousConstraint.Add(this);
                    this.Parent = previousConstraint;
                }
            }
        }

        /// <summary>
        /// Moves the constraint up to its grandparent, where it becomes the last child. A
        /// constraint whose parent has no parent stays where it is.
        /// </summary>
        public void MoveOut()
        {
            if (this.Parent != null && this.Parent.Parent != null)
            {
                // Parent must still point at the old node here and on the next line, because the
                // removal uses it; only after that is Parent moved up one level.
                this.Parent.Parent.Add(this); //Add to containing node
                this.Parent.Children.Remove(this);  //Remove from Node  
                this.Parent = this.Parent.Parent;   //update parent with correct node
            }
        }

        #region Object Overrides

        /// <summary>
        ///   Description of constraint that is shown in filter tab.
        /// </summary>
        public override string ToString()
        {
            // Builds "input equality state logical" with a space after each part except the last;
            // a null input or state is skipped, but both operator descriptions always appear.
            StringBuilder constraintBuilder = new StringBuilder();

            if (this.SelectedInput != null)
            {
                constraintBuilder.Append(this.SelectedInput.ToString() + " ");
            }

            constraintBuilder.Append(EnumDescriptionConverter.GetEnumDescription(this.EqualityOperator) + " ");

            if (this.SelectedState != null)
            {
                constraintBuilder.Append(this.SelectedState.ToString() + " ");
            }            

            constraintBuilder.Append(EnumDescriptionConverter.GetEnumDescription(this.LogicalOperator));

            return constraintBuilder.ToString();
        }

        #endregion

        public object Clone()
        {
            // Input and state are assigned as they are, not cloned; only the child constraints are
            // cloned.
            CoreConstraint newConstraint = new CoreConstraint()
            {
                SelectedInput = this.SelectedInput,
                SelectedState = this.SelectedState,
                LogicalOperator = this.LogicalOperator,
                EqualityOperator = this.EqualityOperator
            };

            // Each child is cloned recursively through its own Clone, then re-parented to the new
            // node, so the copied subtree never points back into the original tree.
            foreach (IConstraint constraint in this.Children)
            {
                IConstraint childCons = constraint.Clone() as IConstraint;
                childCons.Parent = newConstraint;
                newConstraint.Add(childCons);
            }

            return newConstraint;
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///   Notify.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
