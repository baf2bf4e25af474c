using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.Infrastructure;
using Alrano.Core.ViewModel;
using Alrano.WPF;
using Alrano.CenCom.Sapphire.Enums;


namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// Column view model that contains a collection of OutputViewModels that all apply to the lightbar programming.
    /// </summary>
    public class OutputsColumnViewModel : ViewModelBase
    {
        /// <summary>
        /// Stores if the object has already been disposed.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Stores the parent of the OutputsViewColumnModel object.
        /// </summary>
        private ProgramViewModel _owner;

        /// <summary>
        /// Stores a collection view for outputs that apply to the lightbar programming.
        /// </summary>
        private ICollectionView _outputsCollectionView;

        /// <summary>
        /// Stores the When Off command of the OutputViewModels contained in the OutputsCollectionView.
        /// </summary>
        private ICommand _updateOffIsCheckedCommand;

        /// <summary>
        /// Stores the When On command of the OutputViewModels contained in the OutputsCollectionView.
        /// </summary>
        private ICommand _updateOnIsCheckedCommand;

        #region Properties

        /// <summary>
        /// Gets the active input view model.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            // The owner is set in the constructor and must already have an active input when any
            // member below is read.
            get { return _owner.ActiveInputViewModel; }
        }

        /// <summary>
        /// Gets a collection view for outputs that apply to the lightbar programming.
        /// </summary>
        public ICollectionView OutputsCollectionView
        {
            get
            {
                // The view is created on first read; the owner's OutputViewModels must already
                // exist by then.
                if (_outputsCollectionView == null)
                {
                    _outputsCollectionView = InitializeOutputsCollectionView();
                }

                return _outputsCollectionView;
            }
        }

        /// <summary>
        /// Gets a command to set the When Off checkbox in the Instructions DataGrid.
        /// </summary>
        public ICommand UpdateOffIsCheckedCommand
        {
            get
            {
                if (_updateOffIsCheckedCommand == null)
                {
                    _updateOffIsCheckedCommand = new RelayCommand(param =>
                    {
                        UpdateOffIsCheckedCommandExecuted(param);
                    });
                }

                return _updateOffIsCheckedCommand;
            }
        }

        /// <summary>
        /// Gets a command to set the When On checkbox in the Instructions DataGrid.
        /// </summary>
        public ICommand UpdateOnIsCheckedCommand
        {
            get
            {
                if (_updateOnIsCheckedCommand == null)
                {
                    _updateOnIsCheckedCommand = new RelayCommand(param =>
                    {
                        UpdateOnIsCheckedCommandExecuted(param);
                    });
                }

                return _updateOnIsCheckedCommand;
            }
        }

        /// <summary>
        /// Gets the is enabled property view the owner's active input view model. 
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // The three master macros do not program outputs, so the column is disabled when
                // one of them is the active input. The comparison is made by name against the
                // macro's string form.
                bool returnValue = true;

                if (ActiveInputViewModel.Name == ((Macro)CenCom48Macro.MasterActivate).ToString())
                {
                    returnValue = false;
                }

                if (ActiveInputViewModel.Name == ((Macro)CenCom48Macro.MasterDeactivate).ToString())
                {
                    returnValue = false;
                }

                if (ActiveInputViewModel.Name == ((Macro)CenCom48Macro.MasterToggle).ToString())
                {
                    returnValue = false;
                }

                return returnValue;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of OutputsColumnViewModel.
        /// </summary>
        public OutputsColumnViewModel(ProgramViewModel owner)
        {
            if (owner == null) { throw new ArgumentNullException(Strings.OwnerParameter); }

            _owner = owner;
            _owner.PropertyChanged += owner_PropertyChanged;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Filter predicate used by the outputs collection view.
        /// </summary>
        /// <param name="item">Object being filtered out.</param>
        /// <returns>True if the object passes the filter; otherwise false.</returns>
        private bool Filter(Object item)
        {
            var outputViewModel = item as OutputViewModel;

            if (outputViewModel == null) { return false; }
            // Bitmap indexes 0 to 7 are excluded from this column; only outputs above 7 are shown.
            if (outputViewModel.BitmapIndex > 7) { return true; }

            return false;
        }

        /// <summary>
        /// Initializes OutputsCollectionView property.
        /// </summary>
        /// <returns>an instance of CollectionView.</returns>
        private ICollectionView InitializeOutputsCollectionView()
        {
            if (_owner.OutputViewModels == null) { throw new ArgumentNullException(Strings.OutputViewModelsParameter); }

            // This is the shared default view for the owner's collection. Setting its Filter
            // affects every other binding that uses the default view of the same collection.
            var collectionView = CollectionViewSource.GetDefaultView(_owner.OutputViewModels);
            collectionView.Filter = Filter;

            return collectionView;
        }

        /// <summary>
        /// Call to when an active layout is changed. Parses the active input on mask and sets
        /// the on is checked properties to true for those bits.
        /// </summary>
        public void ParseInstructions()
        {
            // The on and off masks are indexed by output bitmap index. They must be large enough
            // for every index that passes the filter.
            var onMask = ActiveInputViewModel.ActiveStateViewModel.State.GetOnInstructionMask((byte)StateIndex.LighthouseControl);
            var offMask = ActiveInputViewModel.ActiveStateViewModel.State.GetOffInstructionMask((byte)StateIndex.LighthouseControl);
            UpdateOnOffProperties(onMask, offMask);
        }

        /// <summary>
        /// Updates the OutputViewModels' EnableTurnOn properties.
        /// </summary>
        public void UpdateEnableOnOff()
        {
            // The source is expected to be an ObservableCollection<OutputViewModel>; any other
            // type makes this null and the loops throw.
            var outputViewModels = OutputsCollectionView.SourceCollection as System.Collections.ObjectModel.ObservableCollection<OutputViewModel>;
            var input = ActiveInputViewModel.Input.GetMacro();

            // With MasterToggle as the active input, no output may be turned on; every other input
            // first enables turn-on on all outputs.
            if (ActiveInputViewModel.PhysicalId.Equals((byte)CenCom48Macro.MasterToggle))
            {
                foreach (var ovm in outputViewModels)
                {
                    ovm.EnableTurnOn = false;
                }
            }
            else
            {
                foreach (var ovm in outputViewModels)
                {
                    ovm.EnableTurnOn = true;
                }
            }

            // The brake outputs are filtered by index across the whole source, not just the
            // filtered view.
            var brakeOutputs = outputViewModels.Where(ovm =>
            {
                return (ovm.BitmapIndex.Equals((byte)OutputBitmapIndex.Primary_Brake) || ovm.BitmapIndex.Equals((byte)OutputBitmapIndex.Secondary_Brake));
            });

            foreach (var brake in brakeOutputs)
            {
                // Turn-on for a brake output is blocked under MasterToggle, or when a two-wire
                // TrafficAdvisor is active. Turn-off is blocked only in the two-wire
                // TrafficAdvisor case.
                brake.EnableTurnOn = !(input == (Macro)CenCom48Macro.TrafficAdvisor && _owner.TaDirectionViewModel.TwoWireEnabled || ActiveInputViewModel.PhysicalId.Equals((byte)CenCom48Macro.MasterToggle));
                brake.EnableTurnOff = !(input == (Macro)CenCom48Macro.TrafficAdvisor && _owner.TaDirectionViewModel.TwoWireEnabled);
            }

            // The view is refreshed so that the rows pick up the changed enable flags.
            OutputsCollectionView.Refresh();
        }

        /// <summary>
        /// Updates the OnIsChecked and OffIsChecked Properties for the column's OutputViewModels.
        /// </summary>
        /// <param name="onMask">BitArray of an instructions on mask.</param>
        /// <param name="offMask">BitArray of an instructions off mask.</param>
        private void UpdateOnOffProperties(BitArray onMask, BitArray offMask)
        {
            // This iterates the filtered view, so outputs with index 7 or below keep their
            // previous check state.
            foreach (OutputViewModel ovm in OutputsCollectionView)
            {
                ovm.OnIsChecked = onMask[ovm.BitmapIndex];
                ovm.OffIsChecked = offMask[ovm.BitmapIndex];
            }
        }

        /// <summary>
        /// Executes when the UpdateOffIsChecked command is called from xaml.
        /// </summary>
        /// <param name="param">A generic object sent from xaml.</param>
        private void UpdateOffIsCheckedCommandExecuted(object param)
        {
            if (!(param is OutputViewModel)) { throw new ArgumentException(Strings.OutputViewModelsParameter); }

            var ovm = param as OutputViewModel;
            var macro = ActiveInputViewModel.Input.GetMacro();

            // On and off are exclusive for an output. Ticking Off clears On in the view model and
            // then clears the on bit in the state.
            if (ovm.OffIsChecked)
            {
                ovm.OnIsChecked = false;
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOffInstruction((byte)StateIndex.LighthouseControl, true, new Collection<byte> { ovm.BitmapIndex });
                // For both traffic-advisor macros, the same change is mirrored into state view
                // models 2 and 3. Those states must exist for these inputs.
                if (macro == (Macro)CenCom48Macro.TrafficAdvisor || macro == (Macro)CenCom48Macro.FourWireTrafficAdvisor)
                {
                    ActiveInputViewModel.StateViewModels[2].State.UpdateOffInstruction((byte)StateIndex.LighthouseControl, true, new Collection<byte> { ovm.BitmapIndex });
                    ActiveInputViewModel.StateViewModels[3].State.UpdateOffInstruction((byte)StateIndex.LighthouseControl, true, new Collection<byte> { ovm.BitmapIndex });
                }
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction((byte)StateIndex.LighthouseControl, true, false, new Collection<byte> { ovm.BitmapIndex });
                if (macro == (Macro)CenCom48Macro.TrafficAdvisor || macro == (Macro)CenCom48Macro.FourWireTrafficAdvisor)
                {
                    ActiveInputViewModel.StateViewModels[2].State.UpdateOnInstruction((byte)StateIndex.LighthouseControl, true, false, new Collection<byte> { ovm.BitmapIndex });
                    ActiveInputViewModel.StateViewModels[3].State.UpdateOnInstruction((byte)StateIndex.LighthouseControl, true, false, new Collection<byte> { ovm.BitmapIndex });
                }
            }
            else
            {
                // Unticking Off clears only the off bit. The on bit is left as it was.
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOffInstruction((byte)StateIndex.LighthouseControl, false, new Collection<byte> { ovm.BitmapIndex });
                if (macro == (Macro)CenCom48Macro.TrafficAdvisor || macro == (Macro)CenCom48Macro.FourWireTrafficAdvisor)
                {
                    ActiveInputViewModel.StateViewModels[2].State.UpdateOffInstruction((byte)StateIndex.LighthouseControl, false, new Collection<byte> { ovm.BitmapIndex });
                    ActiveInputViewModel.StateViewModels[3].State.UpdateOffInstruction((byte)StateIndex.LighthouseControl, false, new Collection<byte> { ovm.BitmapIndex });
                }
            }
        }

        /// <summary>
        /// Executes when the UpdateOnIsChecked command is called from xaml.
        /// </summary>
        /// <param name="param">A generic object sent from xaml.</param>
        private void UpdateOnIsCheckedCommandExecuted(object param)
        {
            if (!(param is OutputViewModel)) { throw new ArgumentException(Strings.OutputViewModelsParameter); }

            var ovm = param as OutputViewModel;
            var macro = ActiveInputViewModel.Input.GetMacro();

            // The on handler mirrors the off handler: ticking On sets the on bit and clears the
            // off bit in the active state and, for traffic-advisor inputs, in states 2 and 3.
            if (ovm.OnIsChecked)
            {
                ovm.OffIsChecked = false;
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction((byte)StateIndex.LighthouseControl, true, true, new Collection<byte> { ovm.BitmapIndex });
                if (macro == (Macro)CenCom48Macro.TrafficAdvisor || macro == (Macro)CenCom48Macro.FourWireTrafficAdvisor)
                {
                    ActiveInputViewModel.StateViewModels[2].State.UpdateOnInstruction((byte)StateIndex.LighthouseControl, true, true, new Collection<byte> { ovm.BitmapIndex });
                    ActiveInputViewModel.StateViewModels[3].State.UpdateOnInstruction((byte)StateIndex.LighthouseControl, true, true, new Collection<byte> { ovm.BitmapIndex });
                }
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOffInstruction((byte)StateIndex.LighthouseControl, false, new Collection<byte> { ovm.BitmapIndex });
                if (macro == (Macro)CenCom48Macro.TrafficAdvisor || macro == (Macro)CenCom48Macro.FourWireTrafficAdvisor)
                {
                    ActiveInputViewModel.StateViewModels[2].State.UpdateOffInstruction((byte)StateIndex.LighthouseControl, false, new Collection<byte> { ovm.BitmapIndex });
                    ActiveInputViewModel.StateViewModels[3].State.UpdateOffInstruction((byte)StateIndex.LighthouseControl, false, new Collection<byte> { ovm.BitmapIndex });
                }
            }
            else
            {
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction((byte)StateIndex.LighthouseControl, true, false, new Collection<byte> { ovm.BitmapIndex });
                if (macro == (Macro)CenCom48Macro.TrafficAdvisor || macro == (Macro)CenCom48Macro.FourWireTrafficAdvisor)
                {
                    ActiveInputViewModel.StateViewModels[2].State.UpdateOnInstruction((byte)StateIndex.LighthouseControl, true, false, new Collection<byte> { ovm.BitmapIndex });
                    ActiveInputViewModel.StateViewModels[3].State.UpdateOnInstruction((byte)StateIndex.LighthouseControl, true, false, new Collection<byte> { ovm.BitmapIndex });
                }
            }
        }

        /// <summary>
        /// Executes when a property is changed.
        /// </summary>
        /// <param name="sender">The owner of the event.</param>
        /// <param name="e">Object containing the PropertyName.</param>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name is matched as a literal string. It must stay in step with the owner's
            // property name.
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged(nameof(ActiveInputViewModel));
                OnPropertyChanged(nameof(IsEnabled));
                // Enable flags are reset before the masks are parsed, and both steps depend on the
                // new active input.
                UpdateEnableOnOff();
                ParseInstructions();
            }
        }

        /// <summary>
        /// Releases all resources being used by the object.
        /// </summary>
        /// <param name="disposing">If true, called by Dispose(), else called by destructor.</param>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_owner != null)
                    {
                        // The owner outlives this column, so the handler is detached here;
                        // otherwise the owner would keep this object alive and keep calling it.
                        _owner.PropertyChanged -= owner_PropertyChanged;
                    }
                }

                _disposed = true;
            }
            base.Dispose(disposing);
        }

        #endregion Methods
    }
}
