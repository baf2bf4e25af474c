/*
 * Shows the owner's outputs whose bitmap index is above 7 as a filtered view, and keeps their
 * on/off check boxes in step with the on and off instruction masks that the active input's state
 * at index 1 holds for DeviceId.DeviceD. When the owner reports a new active input, the view model
 * re-raises that change, decides whether outputs 8 and 9 may be toggled, and reads the masks back
 * into the check boxes. Each command writes one output's check box change back into that state and
 * clears the opposite box. Disposing detaches the handler from the owner.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Infrastructure;
using Alrano.IO.Enums;
using Alrano.IO.Input;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    public class OutputsColumnViewModel : ViewModelBase
    {
        #region Fields

        private bool _disposed;
        private ProgramViewModel _owner;
        /// <summary>
        /// Created on first read of OutputsCollectionView. It is the default view of the owner's
        /// collection, so anything else bound to that same default view also sees this filter.
        /// </summary>
        private ICollectionView _outputsCollectionView;
        private ICommand _updateOffIsCheckedCommand;
        private ICommand _updateOnIsCheckedCommand;

        #endregion // Fields

        #region Properties

        public InputViewModel ActiveInputViewModel
        {
            get { return _owner.ActiveInputViewModel; }
        }
        public ICollectionView OutputsCollectionView
        {
            get
            {
                // If the owner's OutputViewModels is still null, the first read throws and the
                // field stays null, so a later read tries again.
                if (_outputsCollectionView == null)
                {
                    _outputsCollectionView = InitializeOutputsCollectionView();
                }

                return _outputsCollectionView;
            }
        }
        public ICommand UpdateOffIsCheckedCommand
        {
            get
            {
                if (_updateOffIsCheckedCommand == null)
                {
                    _updateOffIsCheckedCommand = new RelayCommand(param => this.UpdateOffIsCheckedCommandExecuted(param));
                }

                return _updateOffIsCheckedCommand;
            }
        }
        public ICommand UpdateOnIsCheckedCommand
        {
            get
            {
                if (_updateOnIsCheckedCommand == null)
                {
                    _updateOnIsCheckedCommand = new RelayCommand(param => this.UpdateOnIsCheckedCommandExecuted(param));
                }

                return _updateOnIsCheckedCommand;
            }
        }

        #endregion // Properties

        #region Constructor

        public OutputsColumnViewModel(ProgramViewModel owner)
        {
            // Every property and command forwards to the owner, so it is required from the start.
            if (owner == null)
                throw new ArgumentNullException(Strings.OwnerParameter);

            _owner = owner;
            _owner.PropertyChanged += owner_PropertyChanged;
        }

        #endregion // Constructor

        #region Methods

        /// <summary>
        /// Only OutputViewModel items with BitmapIndex 8 or above pass. For example, index 7 is
        /// hidden and index 8 is shown; items of any other type are hidden.
        /// </summary>
        private bool Filter(object item)
        {
            var output = item as OutputViewModel;
            if (output == null)
                return false;

            if (output.BitmapIndex > 7)
                return true;

            return false;
        }

        private ICollectionView InitializeOutputsCollectionView()
        {
            if (_owner.OutputViewModels == null)
                throw new ArgumentNullException(Strings.OutputViewModelsParameter);

            var collectionView = CollectionViewSource.GetDefaultView(_owner.OutputViewModels);
            collectionView.Filter = Filter;

            return collectionView;
        }

        public void ParseInstructions()
        {
            // The masks are indexed by BitmapIndex in UpdateOnOffProperties, so each must be long
            // enough to cover every shown output's index, or the BitArray indexer throws.
            BitArray onMask = ActiveInputViewModel.Input.States[1].GetOnInstructionMask(DeviceId.DeviceD);
            BitArray offMask = ActiveInputViewModel.Input.States[1].GetOffInstructionMask(DeviceId.DeviceD);

            UpdateOnOffProperties(onMask, offMask);
        }

        private void UpdateEnableOnOff()
        {
            // Reads the unfiltered source. If that is not an
            // ObservableCollection<OutputViewModel>, collection is null and Where throws.
            var collection = OutputsCollectionView.SourceCollection as ObservableCollection<OutputViewModel>;

            Macro macro = ActiveInputViewModel.Input.GetMacro();
            var outputs = System.Linq.Enumerable.Where(collection, ovm => (ovm.BitmapIndex.Equals((byte)8) || ovm.BitmapIndex.Equals((byte)9)));

            foreach (OutputViewModel output in outputs)
            {
                // Outputs 8 and 9 cannot be turned on or off while the input's macro is An1. Any
                // other macro enables them.
                output.EnableTurnOnOff = macro == Macro.An1 ? false : true;
            }

            OutputsCollectionView.Refresh();
        }

        private void UpdateOnOffProperties(BitArray onMask, BitArray offMask)
        {
            // Enumerating the view yields only filtered items, so only indices above 7 are copied
            // from the masks.
            foreach (OutputViewModel outputViewModel in OutputsCollectionView)
            {
                outputViewModel.OnIsChecked = onMask[outputViewModel.BitmapIndex];
                outputViewModel.OffIsChecked = offMask[outputViewModel.BitmapIndex];
            }
        }

        private void UpdateOffIsCheckedCommandExecuted(object param)
        {
            if (!(param is OutputViewModel))
                throw new ArgumentException(Strings.OutputViewModelsParameter);

            OutputViewModel outputViewModel = (OutputViewModel)param;

            // Checking Off clears On, sets this output's bit in the off instruction, and calls
            // UpdateOnInstruction with false as its third argument. That is the same call the On
            // command makes when On is unchecked. Unchecking Off only clears the off bit.
            if (outputViewModel.OffIsChecked)
            {
                outputViewModel.OnIsChecked = false;
                ActiveInputViewModel.Input.States[1].UpdateOffInstruction(DeviceId.DeviceD, true,
                    new Collection<byte> { outputViewModel.BitmapIndex });
                ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.DeviceD, true, false,
                    new Collection<byte> { outputViewModel.BitmapIndex });
            }
            else
            {
                ActiveInputViewModel.Input.States[1].UpdateOffInstruction(DeviceId.DeviceD, false,
                    new Collection<byte> { outputViewModel.BitmapIndex });
            }
        }

        private void UpdateOnIsCheckedCommandExecuted(object param)
        {
            if (!(param is OutputViewModel))
                throw new ArgumentException(Strings.OutputViewModelsParameter);

            OutputViewModel outputViewModel = (OutputViewModel)param;

            // Mirrors the Off command. Checking On clears Off, sets the on bit and clears the off
            // bit. Unchecking On repeats the call with false as the third argument and leaves the
            // off instruction alone.
            if (outputViewModel.OnIsChecked)
            {
                outputViewModel.OffIsChecked = false;
                ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.DeviceD, true, true, new Collection<byte>{outputViewModel.BitmapIndex});
                ActiveInputViewModel.Input.States[1].UpdateOffInstruction(DeviceId.DeviceD, false, new Collection<byte> { outputViewModel.BitmapIndex });
            }
            else
            {
                ActiveInputViewModel.Input.States[1].UpdateOnInstruction(DeviceId.DeviceD, true, false,
                    new Collection<byte> { outputViewModel.BitmapIndex });
            }
        }

        #endregion // Methods

        #region Event Handlers

        /// <summary>
        /// The order matters: listeners are told first, then outputs 8 and 9 are enabled or
        /// disabled, then the check boxes are reloaded. No null check guards ActiveInputViewModel,
        /// so a null active input throws here.
        /// </summary>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");
                UpdateEnableOnOff();
                ParseInstructions();
            }
        }

        #endregion // Event Handlers

        #region IDisposable Members

        /// <summary>
        /// The _disposed flag makes repeat calls skip the unsubscribe, but base.Dispose is still
        /// called every time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_owner != null)
                        _owner.PropertyChanged -= owner_PropertyChanged;
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion // IDisposable Members
    }
}
