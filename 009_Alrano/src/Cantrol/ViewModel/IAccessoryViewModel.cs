/*
 * Wraps one accessory for the accessories screen. It builds a view model for each output or
 * lighthead the accessory holds and manages their checked state. The constructor fills
 * IOutputViewModels according to the accessory's concrete type and hooks each item's selection
 * event to the owning AccessoriesViewModel; Dispose unhooks them. Selection requests arrive
 * through SetSelected and PreviewMouseLeftButtonUp, where a null sender stands for all items. The
 * edit commands and the active input are taken from the owner.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Core.ViewModel;
using Alrano.IO.Enums;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.LightbarDesigner.Interfaces;
using Alrano.WPF;

namespace Alrano.Cantrol.ViewModel
{
    public class IAccessoryViewModel : ViewModelBase, IControlManager
    {


        private bool _disposed;
        private AccessoriesViewModel _owner;
        /// <summary>
        /// Set once in the constructor. AccessoryId and DeviceId fall back to None while it is
        /// null.
        /// </summary>
        private IAccessory _accessory = null;
        #region Accessory

        /// <summary>
        /// Gets the Accessory property
        /// </summary>
        public IAccessory Accessory
        {
            get { return _accessory; }
        }
        #endregion Accessory

        #region AccessoryId

        /// <summary>
        /// Gets the AccessoryId property
        /// </summary>
        public AccessoryId AccessoryId
        {
            get
            {
                if (_accessory != null)
                {
                    return _accessory.AccessoryId;
                }
                return AccessoryId.None;
            }
        }
        #endregion AccessoryId

        #region DeviceId

        /// <summary>
        /// Gets the DeviceId property
        /// </summary>
        public DeviceId DeviceId
        {
            get
            {
                if (_accessory != null)
                {
                    return _accessory.DeviceId;
                }
                return DeviceId.None;
            }
        }
        #endregion DeviceId

        #region EditCruiseRuleCommand

        /// <summary>
        /// Gets the EditCruiseRuleCommand property
        /// </summary>
        public ICommand EditCruiseRuleCommand
        {
            get { return _owner.EditCruiseRuleCommand; }
        }
        #endregion EditCruiseRuleCommand

        #region EditPatternRuleCommand

        /// <summary>
        /// Gets the EditPatternRuleCommand property
        /// </summary>
        public ICommand EditPatternRuleCommand
        {
            get { return _owner.EditPatternRuleCommand;}
        }
        #endregion EditPatternRuleCommand

        #region EditPowerRuleCommand

        /// <summary>
        /// Gets the EditPowerRuleCommand property
        /// </summary>
        public ICommand EditPowerRuleCommand
        {
            get { return _owner.EditPowerRuleCommand;}
        }
        #endregion EditPowerRuleCommand
        #region IOutputViewModels

        /// <summary>
        /// Created lazily on first read, so the list exists after construction even for an
        /// accessory of neither type handled below.
        /// </summary>
        ObservableCollection<IOutputViewModel> _iOutputViewModels;
        /// <summary>
        /// Gets the IOutputViewModels property
        /// </summary>
        public ObservableCollection<IOutputViewModel> IOutputViewModels
        {
            get
            {
                if (_iOutputViewModels == null)
                {
                    _iOutputViewModels = new ObservableCollection<IOutputViewModel>();
                }
                return _iOutputViewModels;
            }
        }
        #endregion IOutputViewModels

        #region PortMappingTableKey

        /// <summary>
        /// Gets the PortMappingTableKey property
        /// </summary>
        public PortMappingTableKey PortMappingTableKey
        {
            get { return _accessory.PortMappingTableKey; }
        }
        #endregion PortMappingTableKey

        public IAccessoryViewModel(AccessoriesViewModel owner, IAccessory accessory)
        {
           _owner = owner;
           _accessory = accessory;
            
            
            // Runs last so that _owner is set before each item's event is wired to the owner's
            // handlers.
            InitializeIOutputViewModels();

        }

       

        private void InitializeIOutputViewModels()
        {
         
            // The two casts are tested independently. An accessory of neither type leaves the list
            // empty.
            var expansionModule = _accessory as ExpansionModule;
            var innerEdge = _accessory as InnerEdge;
            if (expansionModule != null)
            {
                foreach (var output in expansionModule.Outputs)
                {
                    // The device id is narrowed to a byte and handed to every item this accessory
                    // creates.
                    var outputViewModel = new OutputViewModel(output, (byte)Accessory.DeviceId);
                    // The owner handles selection across all accessories. Dispose removes exactly
                    // this subscription.
                    outputViewModel.OutputSelectedEvent += _owner.OutputViewModel_OutputSelectedEvent;
                    IOutputViewModels.Add(outputViewModel);
                }
            }

            if (innerEdge != null)
            {
                foreach (var lighthead in innerEdge.Lightheads)
                {
                    var lightheadViewModel = new LightheadViewModel(lighthead, (byte) Accessory.DeviceId);
                    lightheadViewModel.LightheadSelectedEvent += _owner.LightheadViewModel_LightheadSelectedEvent;
                    IOutputViewModels.Add(lightheadViewModel);

                }
            }

            // Raised once after the whole list is built, not once per item.
            OnPropertyChanged(Strings.Property_IOutputViewModels);
        }

        /// <summary>
        /// For each bitmap index, clears the flash pattern of the one output that uses it, then has
        /// ProgrammingHelper update the grouped lighthead off pattern under the owner's active
        /// input. An index matched by zero outputs, or by more than one, is skipped. Example: for
        /// indices {3, 7}, where only index 3 matches exactly one output, only that output is
        /// changed.
        /// </summary>
        internal void RemoveTrafficAdvisorPatterns(Collection<byte> collection)
        {
            foreach (var bitmapIndex in collection)
            {
                // Where is lazy, so Count and each ElementAt enumerate the list again.
                var query = IOutputViewModels.Where(lightheadViewModel => lightheadViewModel.BitmapIndex == bitmapIndex);
                if (query.Count() == 1)
                {
                    query.ElementAt(0).FlashPattern = null;
                    ProgrammingHelper.UpdateGroupedLightheadOffPattern(_owner.ActiveInputViewModel, query.ElementAt(0), IOutputViewModels);
                }
            }
           
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Checking the field rather than the property avoids creating the list just to
                    // unhook it.
                    if (_iOutputViewModels != null)
                    {
                        foreach (var output in IOutputViewModels)
                        {
                            // Each item is unhooked from the selection event that matches its
                            // runtime type.
                            if (output is OutputViewModel)
                            {
                                (output as OutputViewModel).OutputSelectedEvent -= _owner.OutputViewModel_OutputSelectedEvent;
                            }
                            if (output is LightheadViewModel)
                            {
                                (output as LightheadViewModel).LightheadSelectedEvent -= _owner.LightheadViewModel_LightheadSelectedEvent;
                            }
                        }
                    }
                }
                _disposed = true;
            }
            base.Dispose(disposing);

        }
        /// <summary>
        /// The display text is the description of AccessoryId, so with no accessory it is the
        /// description of AccessoryId.None.
        /// </summary>
        public override string ToString()
        {
            return AccessoryId.GetDescription();
        }

        /// <summary>
        /// Left empty; selection changes happen on button up and through SetSelected.
        /// </summary>
        public void PreviewMouseLeftButtonDown(object sender)
        {
        }

        /// <summary>
        /// A null sender unchecks every item, including the unselectable and disabled ones that
        /// SetSelected's deselect-all path skips.
        /// </summary>
        public void PreviewMouseLeftButtonUp(object sender)
        {
            if (sender == null)
            {
                foreach (var output in IOutputViewModels)
                {
                    output.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// A deselect request is ignored while either Ctrl key is down, so a selection is kept
        /// rather than cleared. Select requests always go ahead. Example: SetSelected(item, false)
        /// with LeftCtrl held returns without changing anything.
        /// </summary>
        public void SetSelected(object sender, bool value)
        {
            if (!value)
            {
                
                if(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    return;
                }
            }

            // LightheadViewModel items are also IOutputViewModel, so the first cast covers them.
            // The second cast only adds the IsEnabled check.
            var outputViewModel = sender as IOutputViewModel;
            var lightheadViewModel = sender as LightheadViewModel;
            if (outputViewModel != null)
            {
               
                //not able to select
                if (outputViewModel.BitmapIndex == 255)
                {
                    return;
                }
                // A disabled lighthead cannot be checked or unchecked on its own.
                if (lightheadViewModel != null && !lightheadViewModel.IsEnabled)
                {
                    return;
                }
                outputViewModel.IsChecked = value;
                
            }
            else if (sender == null)
            {
                // For select-all or deselect-all, the loop skips each unselectable or
                // disabled item. Those items keep their state.
                foreach (var output in IOutputViewModels)
                {
                    if (output.BitmapIndex == 255)
                    {
                        continue;
                    }
                    var lv = output as LightheadViewModel;
                    if (lv != null && !lv.IsEnabled)
                    {
                        continue;
                    }
                    output.IsChecked = value;
                }
            }
            
        }
    }
}
