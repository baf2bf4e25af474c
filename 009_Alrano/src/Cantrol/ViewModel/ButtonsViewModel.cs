/*
 * Builds one ButtonViewModel for each input of the owning ProgramViewModel and exposes them
 * through a sorted, filtered collection view for binding. The constructor subscribes to the
 * owner's PropertyChanged and fills the list at once. The view itself is created only on the first
 * read of ButtonsCollectionView. When the owner's active input changes, every button gets the new
 * active input and reparses its instructions, then the view is refreshed so the filter runs again
 * against that input. Dispose unsubscribes from the owner and drops the list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Controllers;
using Alrano.Core.ViewModel;
using Alrano.IO.Enums;

namespace Alrano.Cantrol.ViewModel
{
 
    public class ButtonsViewModel : ViewModelBase
    {

        /// <summary>
        /// Taken from the owner at construction. The filter reads its lightbar and control-head
        /// settings on every refresh.
        /// </summary>
        private readonly CantrolConfiguration _configuration;
        private bool _disposed;
        /// <summary>
        /// Supplies the input list, the active input and the change notifications that this class
        /// relays.
        /// </summary>
        ProgramViewModel _owner;
        private ICollectionView _buttonsCollectionView;
        private ObservableCollection<ButtonViewModel> _buttonViewModels;

        private ButtonViewModel _selectedButtonViewModel;

        /// <summary>
        /// Passes straight through to the owner with no local copy, so it reflects the owner's
        /// current value. owner_PropertyChanged raises the change notification for this name.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            get { return _owner.ActiveInputViewModel; }
        }

        #region ButtonsCollectionView
        public ICollectionView ButtonsCollectionView
        {
            get
            {
                // Because the view is created only once, the sort and filter are attached only
                // once. A later change of active input only needs Refresh.
                if (_buttonsCollectionView == null)
                {
                    _buttonsCollectionView = InitializeButtonsCollectionView();
                }
                return _buttonsCollectionView;
            }
        }
        #endregion ButtonsCollectionView

        #region ButtonViewModels

        /// <summary>
        /// Gets the ButtonViewModels property
        /// </summary>
        public ObservableCollection<ButtonViewModel> ButtonViewModels
        {
            get { return _buttonViewModels; }
        }
        #endregion ButtonViewModels

        #region SelectedButtonViewModel

        /// <summary>
        /// Gets and sets the SelectedButtonViewModel property
        /// </summary>
        public ButtonViewModel SelectedButtonViewModel
        {
            get { return _selectedButtonViewModel; }
            set
            {
                // This is a reference comparison, so assigning the same object raises no
                // notification.
                if (value == _selectedButtonViewModel) return;
                _selectedButtonViewModel = value;
                OnPropertyChanged("SelectedButtonViewModel");
            }
        }
        #endregion SelectedButtonViewModel
        public ButtonsViewModel(ProgramViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }
            _owner = owner;
            // Until Dispose removes this handler, the owner keeps this object reachable.
            _owner.PropertyChanged += owner_PropertyChanged;
            _configuration = owner.Configuration;

            // Runs after _owner and _configuration are set, because each button's constructor
            // receives the active input and the configuration.
            InitializeButtonViewModels();
        }

        private ICollectionView InitializeButtonsCollectionView()
        {
            // The constructor always fills the list, so it is null only after Dispose. Reading the
            // view on a disposed instance throws here.
            if (_buttonViewModels == null)
            {
                throw new ArgumentNullException(Strings.ButtonViewModelsParameter);
            }

            // GetDefaultView returns the shared default view of this collection. The sort and
            // filter added here therefore apply to any other binding that uses the collection's
            // default view.
            var collectionView = CollectionViewSource.GetDefaultView(_buttonViewModels);
            // The sort uses a nested property path, so buttons appear in ascending PhysicalId
            // order of their input.
            collectionView.SortDescriptions.Add(new SortDescription("InputViewModel.PhysicalId", ListSortDirection.Ascending));
            collectionView.Filter = Filter;

            return collectionView;
        }


        /// <summary>
        /// Each button receives the active input as it is at creation time.
        /// UpdateButtonViewModelProperties replaces it later.
        /// </summary>
        private void InitializeButtonViewModels()
        {
            _buttonViewModels = new ObservableCollection<ButtonViewModel>();

            foreach (var inputViewModel in _owner.InputViewModels)
            {

                _buttonViewModels.Add(new ButtonViewModel(ActiveInputViewModel, inputViewModel, _configuration));

            }

        }

        /// <summary>
        /// Rules are applied in order. Items that are not buttons are hidden, as are InputB1 and
        /// both mic d-pad inputs. The microphone is shown only when the lightbar's AutoHighLow is
        /// on and the microphone is not the active input. Each control-head type then hides its own
        /// set of inputs. Whatever remains is shown unless it is the active input. Example: with
        /// AutoHighLow off, the microphone is hidden whatever the active input is.
        /// </summary>
        private bool Filter(object item)
        {


            var buttonViewModel = item as ButtonViewModel;
            if (buttonViewModel == null)
            {

                return false;
            }

            if (buttonViewModel.InputViewModel.PhysicalId.Equals((byte)ControlHeadInput.InputB1))
            {
                return false;
            }

            if (buttonViewModel.InputViewModel.PhysicalId.Equals((byte)ControlHeadInput.Microphone))
            {
                if (_configuration.Controller.Lightbar.AutoHighLow)
                {
                    if (buttonViewModel.InputViewModel.PhysicalId.Equals(ActiveInputViewModel.PhysicalId))
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }



            if (buttonViewModel.InputViewModel.PhysicalId.Equals((byte)ControlHeadInput.MicDPadUp) ||
                buttonViewModel.InputViewModel.PhysicalId.Equals((byte)ControlHeadInput.MicDPadDown))
            {
                return false;
            }

            // An identifier that has no case here hides nothing beyond the shared rules above.
            switch (_configuration.ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.HHS:
                    if (Alrano.IO.Constants.HIDDEN_HHS_INPUTS.Contains(buttonViewModel.InputViewModel.PhysicalId))
                    {
                        return false;
                    }
                       // HHS hides InputX12 in addition to its constant list.
                       if (buttonViewModel.InputViewModel.PhysicalId.Equals((byte)ControlHeadInput.InputX12))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.ThreeButtonAndSlideSwitch:
                    if (Alrano.IO.Constants.HIDDEN_LARGE_SINGLE_BUTTON_INPUTS.Contains(buttonViewModel.InputViewModel.PhysicalId))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.LargeSlideSwitch:
                    if (Alrano.IO.Constants.HIDDEN_LARGE_SLIDE_SWITCH_INPUTS.Contains(buttonViewModel.InputViewModel.PhysicalId))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.ThreeButton:
                    if (Alrano.IO.Constants.HIDDEN_LARGE_TRIPLE_BUTTON_INPUTS.Contains(buttonViewModel.InputViewModel.PhysicalId))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.SixAndSlide:
                    if (Alrano.IO.Constants.HIDDEN_SIX_AND_SLIDE_INPUTS.Contains(buttonViewModel.InputViewModel.PhysicalId))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.SmallKnob:
                    if (Alrano.IO.Constants.HIDDEN_KNOB_SLIDE_SWITCH_INPUTS.Contains(buttonViewModel.InputViewModel.PhysicalId))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.TwentyOneSlideSwitch:
                    if (Alrano.IO.Constants.HIDDEN_TWENTY_ONE_SLIDE_INPUTS.Contains(buttonViewModel.InputViewModel.PhysicalId))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.FifteenButtonHandHeld:
                    if (Alrano.IO.Constants.HIDDEN_FIFTEEN_BUTTON_HANDHELD_INPUTS.Contains(buttonViewModel.InputViewModel.PhysicalId))
                    {
                        return false;
                    }
                    break;
            }



            // Both paths that return true exclude the active input, so the active input never
            // appears among its own button choices.
            if (!buttonViewModel.InputViewModel.PhysicalId.Equals(ActiveInputViewModel.PhysicalId))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pushes the current active input into every button and has each one reparse its
        /// instructions against it.
        /// </summary>
        private void UpdateButtonViewModelProperties()
        {
            foreach (var buttonViewModel in ButtonViewModels)
            {
                buttonViewModel.ActiveInputViewModel = ActiveInputViewModel;
                buttonViewModel.ParseInstructions();
            }
        }


        void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the active input matters here; every other owner property is
            // ignored.
            if (e.PropertyName == "ActiveInputViewModel")
            {
                // Relayed under the same name because ActiveInputViewModel is a pass-through with
                // no setter in this class.
                OnPropertyChanged("ActiveInputViewModel");
                UpdateButtonViewModelProperties();
                // Refresh runs Filter again. The newly active input drops out of the view, and the
                // previous one comes back if the other rules allow it.
                ButtonsCollectionView.Refresh();    
            }
        }
        /// <summary>
        /// The _disposed flag makes repeated calls unsubscribe only once, while base.Dispose still
        /// runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Without this, the owner would keep raising events into a disposed object.
                    _owner.PropertyChanged -= owner_PropertyChanged;
                    _buttonViewModels = null;
                }
                _disposed = true;
            }
            base.Dispose(disposing);

        }
    }
}
