using System.Collections.ObjectModel;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.Core.ViewModel;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    ///  <summary>
    ///	<para>
    ///	Description: State viewModel
    ///	</para>
    /// </summary>
    public class StateViewModel : ViewModelBase
    {
        private CoreState _state;

        /// <summary>
        /// Gets or sets the index of the state.
        /// </summary>
        public int Index
        {
            get
            {
                return _state.Index;
            }

            set
            {
                if (value == _state.Index)
                {
                    return;
                }

                _state.Index = value;
                OnPropertyChanged("Index");
            }
        }

        /// <summary>
        /// Gets or sets the instruction display helpers.
        /// </summary>
        public Collection<InstructionDisplayHelper> InstructionDisplayHelpers { get; set; }
        /// <summary>
        /// Gets the collection of instructions.
        /// </summary>
        public Collection<InstructionBase> Instructions
        {
            // This returns the state's own collection, so callers change the underlying state
            // directly.
            get
            {
                return _state.Instructions;
            }
        }

        /// <summary>
        /// Gets or sets the name of the state.
        /// </summary>
        public string Name
        {
            get
            {
                return _state.Name;
            }

            set
            {
                if (value == _state.Name)
                {
                    return;
                }

                _state.Name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets the input state.
        /// </summary>
        public CoreState State
        {
            get
            {
                return _state;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StateViewModel"/> class.
        /// </summary>
        /// <param name="state"><see cref="CoreState"/>.</param>
        public StateViewModel(CoreState state)
        {
            _state = state;
        }

        /// <summary>
        /// Call to update the name and index ofthe configured state.
        /// </summary>
        /// <param name="index">the int configured index.</param>
        public void UpdateNameAndIndex(int index)
        {
            Index = index;

            // Set the Name
            Name = index == 0 ? Strings.Off : Strings.Press + index;
        }

        /// <summary>
        /// Override for the ToString method.
        /// </summary>
        /// <returns>a string representation of the name property (provided there is actual data).</returns>
        public override string ToString()
        {
            if (_state != null)
            {
                if (!string.IsNullOrEmpty(_state.Name))
                {
                   return _state.Name;
                }

                return this.GetType().ToString();
            }

            return this.GetType().ToString();
        }
    }
}
