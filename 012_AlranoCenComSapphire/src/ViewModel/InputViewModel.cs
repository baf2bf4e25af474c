/*
 * Wraps one CoreInput for the UI: it exposes the input's name, abbreviation and physical id,
 * builds a StateViewModel for each of its states on demand and tracks which state is active. The
 * constructor validates and subscribes to the owner, picks the starting active state and derives
 * EnableTurnOnOff from the input's macro; the IsChecked setter recomputes that flag. Changes to
 * the owner's ActiveInputViewModel re-announce Name and Abbreviation, and Dispose removes that
 * subscription. A collection-change handler can mirror added and removed state view models into
 * the input's own state list.
 */
namespace Alrano.CenCom.Sapphire.ViewModel
{
    #region Namespaces

    using Model;
    using Properties;
    using Alrano.IO.Enums;
    using Alrano.IO.Instructions;
    using Alrano.Infrastructure;
    using Alrano.IO.Input;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System;
    using System.Globalization;
    using System.Windows.Input;
    using Alrano.Core.ViewModel;
    using Alrano.WPF;

    #endregion Namespaces

    public class InputViewModel : ViewModelBase
    {
        #region Fields

        private bool _disposed;
        private Alrano.IO.Input.CoreInput _input;
        private ProgramViewModel _owner;
        /// <summary>
        /// ExpansionModuleViewModel reads and writes instruction masks through the State of the
        /// view model held here.
        /// </summary>
        private StateViewModel _activeStateViewModel;
        private ICommand _applyMacroCommand;
        private bool _enableTurnOnOff;
        private bool _isChecked;
        private bool _isSetOn;
        private bool _isSetOff;
        private ObservableCollection<StateViewModel> _stateViewModels;

        #endregion Fields

        #region Properties

        public string Abbreviation
        {
            get
            {
                return _input.Abbreviation;
            }
        }

        public StateViewModel ActiveStateViewModel
        {
            get
            {
                return _activeStateViewModel;
            }
            set
            {
                // Null and the current instance are both ignored, so once set the active state
                // cannot be cleared and a repeat assignment raises no event.
                if (value == null)
                {
                    return;
                }

                if (value == _activeStateViewModel)
                {
                    return;
                }
                _activeStateViewModel = value;
                OnPropertyChanged("ActiveStateViewModel");
            }
        }

        public ICommand ApplyMacroCommand
        {
            get
            {
                if (_applyMacroCommand == null)
                {
                    // The command parameter is passed unchanged to the owner's ApplyMacro.
                    _applyMacroCommand = new RelayCommand(param => _owner.ApplyMacro(param));
                }
                return _applyMacroCommand;
            }
        }

        public ControlHeadIdentifier ControlHeadIdentifier
        {
            get { return _owner.ControlHeadIdentifier; }
        }

        /// <summary>
        /// Gets or sets whether the input can be turned on or off.
        /// </summary>
        public bool EnableTurnOnOff
        {
            get { return _enableTurnOnOff; }
            set
            {
                if (value == _enableTurnOnOff)
                {
                    return;
                }
                _enableTurnOnOff = value;
                OnPropertyChanged("EnableTurnOnOff");
            }
        }

        public Alrano.IO.Input.CoreInput Input
        {
            get
            {
                return _input;
            }
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (value == _isChecked)
                {
                    return;
                }
                // Flash and Steady macros always disable turning on or off; for any other macro
                // the flag is the inverse of the new check state. Example: a macro that is neither
                // Flash nor Steady with IsChecked set to true gives EnableTurnOnOff false, and
                // setting it back to false re-enables it. EnableTurnOnOff's notification is raised
                // before IsChecked's.
                var macro = _input.GetMacro();
                EnableTurnOnOff = macro != Macro.Flash && macro != Macro.Steady ? !value : false;
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public bool IsSetOn
        {
            get
            {
                return _isSetOn;
            }
            set
            {
                if (value == _isSetOn)
                {
                    return;
                }
                _isSetOn = value;
                OnPropertyChanged("IsSetOn");
            }
        }

        public bool IsSetOff
        {
            get
            {
                return _isSetOff;
            }
            set
            {
                if (value == _isSetOff)
                {
                    return;
                }
                _isSetOff = value;
                OnPropertyChanged("IsSetOff");
            }
        }

        public string Name
        {
            get
            {
                return _input.Name;
            }
        }

        public byte PhysicalId
        {
            get
            {
                return _input.PhysicalId;
            }
        }

        public ObservableCollection<StateViewModel> StateViewModels
        {
            get
            {
                // Built from the input's states on first read, and assigning null makes the next
                // read rebuild it. The setter stores the collection as given and does not touch
                // the input's states.
                if (_stateViewModels == null)
                {
                    InitializeStateViewModels();
                }
                return _stateViewModels;
            }
            set
            {
                _stateViewModels = value;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InputViewModel"/> class.
        /// </summary>
        /// <param name="input">A <see cref="CoreInput"/> object associated with the method.</param>
        public InputViewModel(ProgramViewModel owner, CoreInput input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(Strings.InputParameter);
            }
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }
            // Configuration is only checked here, not stored; the owner is validated before it is
            // subscribed to.
            if (owner.Configuration == null)
            {
                throw new ArgumentNullException(Strings.OwnerConfigurationParameter);
            }

            _owner = owner;
            _owner.PropertyChanged += new PropertyChangedEventHandler(owner_PropertyChanged);
            // _input must be assigned before StateViewModels is read below, because building that
            // list enumerates _input.States.
            _input = input;

            // An input with PhysicalId 51 starts on the first state and any other input on the
            // second, so other inputs need at least two states or the index throws
            // ArgumentOutOfRangeException.
            if (input.PhysicalId.Equals(51))
            {
                ActiveStateViewModel = StateViewModels[0];
            }
            else
            {
                ActiveStateViewModel = StateViewModels[1];
            }

            // The starting value matches what the IsChecked setter computes for an unchecked
            // input: enabled unless the macro is Flash or Steady.
            var macro = _input.GetMacro();
            EnableTurnOnOff = macro != Macro.Flash && macro != Macro.Steady;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Each call replaces the collection with new wrappers around the same CoreState objects;
        /// ActiveStateViewModel is not updated and keeps pointing at its earlier wrapper.
        /// </summary>
        public void InitializeStateViewModels()
        {
            _stateViewModels = new ObservableCollection<StateViewModel>();
            foreach (CoreState state in _input.States)
            {
                _stateViewModels.Add(new StateViewModel(state));
            }
        }
        #endregion Methods

        #region Event Response

        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Name and Abbreviation read through to the input, so they are re-announced whenever
            // the owner's active input changes, letting bindings refresh.
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged("Abbreviation");
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Keeps the input's states in step with added or removed state view models and renumbers the remaining states after a removal.
        /// </summary>
        private void StateViewModels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only the first item of NewItems or OldItems is applied, so the mirroring holds for
            // single-item adds and removes; Replace, Move and Reset leave the input unchanged.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    _input.States.Add((e.NewItems[0] as StateViewModel).State);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    if (e.OldItems == null)
                    {
                        break;
                    }
                    _input.States.Remove((e.OldItems[0] as StateViewModel).State);
                    // After a removal each remaining state is renamed from its new position.
                    // Example: removing the middle of states 0, 1, 2 gives the former state 2
                    // index 1.
                    foreach (StateViewModel stateVm in StateViewModels)
                    {
                        stateVm.UpdateNameAndIndex(StateViewModels.IndexOf(stateVm));
                    }
                    break;
            }
        }

        #endregion Event Response

        #region IDisposable Members 

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Free any other managed objects here.
                    if (_owner != null)
                    {
                        // Detaches from the owner so the owner no longer holds this instance
                        // through the handler or calls into it after disposal.
                        _owner.PropertyChanged -= new PropertyChangedEventHandler(owner_PropertyChanged);
                    }
                }

                _disposed = true;
            }
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                // PhysicalId is shown as two upper-case hex digits: PhysicalId 10 with Name Aux
                // gives [0x0A] Aux. Without a name the type's full name is returned.
                return string.Format(CultureInfo.InvariantCulture, "[0x{0}] {1}", PhysicalId.ToString("X2", CultureInfo.InvariantCulture), Name);
            }
            else
            {
                return GetType().ToString();
            }
        }

        #endregion IDisposable Members
    }
}
