/*
 * Shows the outputs of the controller's single expansion module as a collection view of
 * OutputViewModels and keeps their On and Off check boxes in step with the active input's active
 * state. Data flows both ways. When the owner's AccessoriesViewModel reports a new
 * ActiveInputViewModel, the handler re-raises that change and ParseInstructions copies the state's
 * on and off instruction masks, bit by BitmapIndex, into each output. When the user toggles a box,
 * the matching command writes the change back to the state's instructions and keeps On and Off
 * exclusive. Dispose undoes the subscription made in the constructor.
 */
namespace Alrano.CenCom.Sapphire.ViewModel
{
    #region Namespaces

    using Model;
    using Alrano.Infrastructure;
    using Alrano.IO.Input;
    using Alrano.TransferManagers;
    using Properties;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System;
    using System.ComponentModel;
    using System.Windows.Data;
    using System.Windows.Input;
    using Alrano.IO.Output;
    using Alrano.Core.ViewModel;
    using Alrano.WPF;
    #endregion Namespaces

    public class ExpansionModuleViewModel : ViewModelBase
    {
        #region Fields

        private bool _disposed;
        private ICollectionView _outputsCollectionView;
        /// <summary>
        /// Set once in the constructor to a non-null ProgramViewModel whose AccessoriesViewModel is
        /// also non-null; the active input and the controller's accessory list are both read
        /// through it.
        /// </summary>
        private ProgramViewModel _owner;
        private ICommand _updateOffIsCheckedCommand;
        private ICommand _updateOnIsCheckedCommand;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Reads straight through to the owner each time, so there is no backing field;
        /// owner_PropertyChanged raises its change notification when the accessories view model
        /// reports a new active input.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            get
            {
                return _owner.ActiveInputViewModel;
            }
        }

        /// <summary>
        /// Built on first read and cached, so the outputs reflect the accessories present at that
        /// moment. A null result (no accessories) is not cached, so it is rebuilt on each later
        /// read.
        /// </summary>
        public ICollectionView OutputsCollectionView
        {
            get
            {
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
                    _updateOffIsCheckedCommand = new RelayCommand(param => UpdateOffIsCheckedCommandExecuted(param));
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
                    _updateOnIsCheckedCommand = new RelayCommand(param => UpdateOnIsCheckedCommandExecuted(param));
                }
                return _updateOnIsCheckedCommand;
            }
        }

        #endregion Properties

        #region Constructors

        public ExpansionModuleViewModel(ProgramViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }
            if (owner.AccessoriesViewModel == null)
            {
                throw new ArgumentNullException(Strings.AccessoriesViewModelParameter);
            }
            _owner = owner;

            _owner.AccessoriesViewModel.PropertyChanged += new PropertyChangedEventHandler(owner_PropertyChanged);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns null for no accessories and a default view over one OutputViewModel per output
        /// for exactly one accessory; it throws ArgumentException for two or more. The single
        /// accessory is cast to ExpansionModule, so it is expected to be one.
        /// </summary>
        private ICollectionView InitializeOutputsCollectionView()
        {
            ICollectionView collectionView = null;
            if (_owner.Configuration.Controller.Accessories.Count == 0)
            {
                return collectionView;
            }
            else if (_owner.Configuration.Controller.Accessories.Count == 1)
            {
                Collection<OutputViewModel> outputViewModels = new Collection<OutputViewModel>();
                foreach (CoreOutput coreOutput in (_owner.Configuration.Controller.Accessories[0] as ExpansionModule).Outputs)
                {
                    outputViewModels.Add(new OutputViewModel(coreOutput));
                }
                collectionView = CollectionViewSource.GetDefaultView(outputViewModels);
            }
            else
            {
                throw new ArgumentException(Strings.InvalidAccessoriesCount);
            }
            return collectionView;
        }
        

        private void ParseInstructions()
        {
            // DeviceId stays None unless there is exactly one accessory; the enum is then narrowed
            // to a byte to pick that device's masks from the active state.
            Alrano.IO.Enums.DeviceId deviceId = Alrano.IO.Enums.DeviceId.None;
            if (_owner.Configuration.Controller.Accessories.Count == 1)
            {
                deviceId = _owner.Configuration.Controller.Accessories[0].DeviceId;
            }           

            // Requires an active input with an active state; both masks come from the same state
            // so the two check boxes of each output are refreshed together.
            BitArray onMask = ActiveInputViewModel.ActiveStateViewModel.State.GetOnInstructionMask((byte)deviceId);
            BitArray offMask = ActiveInputViewModel.ActiveStateViewModel.State.GetOffInstructionMask((byte)deviceId);
            UpdateOnOffProperties(onMask, offMask);
        }

        private void UpdateOnOffProperties(BitArray onMask, BitArray offMask)
        {
            // OutputsCollectionView is null when there are no accessories, in which case there is
            // nothing to update.
            if (OutputsCollectionView == null)
            {
                return;
            }
            // Each output reads its own bit by BitmapIndex, and a mask shorter than BitmapIndex +
            // 1 makes the BitArray indexer throw. Example: BitmapIndex 3 with on bit 3 set and off
            // bit 3 clear checks On and unchecks Off.
            foreach (OutputViewModel o in OutputsCollectionView)
            {
                o.OnIsChecked = onMask[o.BitmapIndex];
                o.OffIsChecked = offMask[o.BitmapIndex];
            }
        }
        

        /// <summary>
        /// Runs after the binding has already changed OffIsChecked, so the new value is read from
        /// the output view model. Checking Off clears On both in the view and in the state, keeping
        /// the two exclusive.
        /// </summary>
        private void UpdateOffIsCheckedCommandExecuted(object param)
        {
            if (!(param is OutputViewModel))
            {
                throw new ArgumentException(Strings.OutputViewModelsParameter);
            }
            OutputViewModel ovm = (OutputViewModel)param;
            if (ovm.OffIsChecked)
            {
                ovm.OnIsChecked = false;
                // Sets the off bit, then writes the on instruction with false as its last flag,
                // the same call the On command makes when its box is unchecked.
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOffInstruction(ovm.DeviceId, true, new Collection<byte> { ovm.BitmapIndex });
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(ovm.DeviceId, true, false, new Collection<byte> { ovm.BitmapIndex });
            }
            else
            {
                // Unchecking Off only clears the off bit; the on instruction is left as it was.
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOffInstruction(ovm.DeviceId, false, new Collection<byte> { ovm.BitmapIndex });
            }
        }

        /// <summary>
        /// Mirror of the Off handler: checking On clears Off in the view, writes the on instruction
        /// with true as its last flag and clears the off bit. Unchecking On only writes the on
        /// instruction with false as its last flag.
        /// </summary>
        private void UpdateOnIsCheckedCommandExecuted(object param)
        {
            if (!(param is OutputViewModel))
            {
                throw new ArgumentException(Strings.OutputViewModelsParameter);
            }
            OutputViewModel ovm = (OutputViewModel)param;
            if (ovm.OnIsChecked)
            {
                ovm.OffIsChecked = false;
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(ovm.DeviceId, true, true, new Collection<byte> { ovm.BitmapIndex });
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOffInstruction(ovm.DeviceId, false, new Collection<byte> { ovm.BitmapIndex });
            }
            else
            {
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(ovm.DeviceId, true, false, new Collection<byte> { ovm.BitmapIndex });
            }
        }

        #endregion Methods

        #region Event Response  

        /// <summary>
        /// Listens for changes to the ActiveInputViewModel of the accessories view model
        /// and refreshes the output on/off settings for the newly active input.
        /// </summary>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveInputViewModel")
            {
                // The notification is raised before the masks are copied, so bindings see the new
                // active input first; ParseInstructions then pushes that input's on/off state into
                // each output.
                OnPropertyChanged("ActiveInputViewModel");
                ParseInstructions();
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
                    if (_owner != null && _owner.AccessoriesViewModel != null)
                    {
                        // Removing a new delegate for the same method and target detaches the
                        // handler added in the constructor, so the accessories view model no
                        // longer holds this instance or calls into it after disposal.
                        _owner.AccessoriesViewModel.PropertyChanged -= new PropertyChangedEventHandler(owner_PropertyChanged);
                    }
                }

                _disposed = true;
            }
            base.Dispose(disposing);
        }

        #endregion IDisposable Members
    }
}
