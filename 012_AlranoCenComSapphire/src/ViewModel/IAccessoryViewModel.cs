/*
 * Wraps one accessory for the UI and builds one item view model per output of an ExpansionModule
 * or per lighthead of an InnerEdge, each wired to the owning AccessoriesViewModel's selection
 * handler. The IControlManager members drive selection by setting IsChecked on those items. They
 * skip items with BitmapIndex 255 and disabled lightheads, and ignore deselection while Ctrl is
 * held. RemoveTrafficAdvisorPatterns clears flash patterns at given bitmap indexes and hands
 * copies to ProgrammingHelper together with the owner's active input. Dispose detaches the
 * handlers wired up at construction.
 */
namespace Alrano.CenCom.Sapphire.ViewModel
{
    #region Namespaces

    using Model;
    using Alrano.CenCom.Sapphire.Properties;
    using Alrano.Infrastructure;
    using Alrano.IO.FlashPattern;
    using Alrano.IO.Enums;
    using Alrano.IO.Input;
    using Alrano.IO.Interfaces;
    using Alrano.IO.Output;
    using Alrano.LightbarDesigner.Interfaces;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using Alrano.Core.ViewModel;
    using Alrano.WPF;
    #endregion Namespaces

    /// <summary>
    /// A wrapper class for a <see cref="IAccessory"/> providing a UI Layer context.    
    /// </summary>
    public class IAccessoryViewModel : ViewModelBase, IControlManager
    {
        #region Fields

        private bool _disposed;
        private Alrano.IO.Interfaces.IAccessory _accessory;
        /// <summary>
        /// Target of every item's selection handler and source of the active input in
        /// RemoveTrafficAdvisorPatterns; it is dereferenced when items are created, when patterns
        /// are removed and on disposal.
        /// </summary>
        private AccessoriesViewModel _owner;
        private ObservableCollection<IOutputViewModel> _iOutputViewModels;

        #endregion Fields

        #region Properties

        #region Public Properties

        public Alrano.IO.Interfaces.IAccessory Accessory
        {
            get { return _accessory; }
        }

        public AccessoryId AccessoryId
        {
            get
            {
                // Both id properties fall back to None when no accessory is wrapped, so ToString
                // and the DeviceId byte cast still have a value then.
                if (_accessory != null)
                {
                    return _accessory.AccessoryId;
                }
                else
                {
                    return IO.Enums.AccessoryId.None;
                }
            }
        }

        public DeviceId DeviceId
        {
            get
            {
                if (_accessory != null)
                {
                    return _accessory.DeviceId;
                }
                else
                {
                    return IO.Enums.DeviceId.None;
                }
            }
        }

        /// <summary>
        /// Created on first read; the constructor fills it, so callers normally see it already
        /// populated.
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

        /// <summary>
        /// Gets the <see cref="PortMappingTableKey"/> of the wrapped accessory.
        /// </summary>
        public PortMappingTableKey PortMappingTableKey
        {
            // Requires a wrapped accessory; unlike the id properties there is no None fallback
            // here.
            get { return _accessory.PortMappingTableKey; }
        }

        #endregion Public Properties

        #endregion Properties

        #region Constructors

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IAccessoryViewModel"/> class.
        /// </summary>
        /// <param name="owner">The owning <see cref="AccessoriesViewModel"/>.</param>
        /// <param name="accessory">An instance of a <see cref="IAccessory"/> object.</param>
        public IAccessoryViewModel(AccessoriesViewModel owner, Alrano.IO.Interfaces.IAccessory accessory)
        {
            _owner = owner;
            _accessory = accessory;
            InitializeIOutputViewModels();
        }

        #endregion Public Constructors

        #endregion Constructors

        #region Methods

        #region Public Methods

        /// <summary>
        /// Shows the description of AccessoryId, which is the None description when no accessory is
        /// wrapped.
        /// </summary>
        public override string ToString()
        {
            return AccessoryId.GetDescription();
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// For each bitmap index in the collection, removes the flash pattern from every item at
        /// that index that has one, and lets ProgrammingHelper update the grouped off pattern with
        /// a copy of the removed pattern. A repeated index finds nothing the second time, because
        /// those patterns are already null.
        /// </summary>
        internal void RemoveTrafficAdvisorPatterns(Collection<byte> collection)
        {            
            foreach (var bitmapIndex in collection)
            {
                // The matches are copied into a list first, so the loop does not run the live
                // query while patterns are being cleared and the same collection is passed to the
                // helper.
                var list = new System.Collections.Generic.List<IOutputViewModel>(IOutputViewModels.Where(lightheadViewModel => lightheadViewModel.BitmapIndex == bitmapIndex && lightheadViewModel.FlashPattern != null));
                foreach (var lightheadViewModel in list)
                {
                    // The clone is taken before the pattern is cleared, so the helper still
                    // receives the pattern that was just removed.
                    CoreFlashPattern flashPattern = lightheadViewModel.FlashPattern.Clone() as CoreFlashPattern;
                    lightheadViewModel.FlashPattern = null;
                    ProgrammingHelper.UpdateGroupedLightheadOffPattern(_owner.ActiveInputViewModel, (byte)DeviceId, lightheadViewModel, IOutputViewModels, flashPattern);
                }
            }                       
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// An ExpansionModule yields one OutputViewModel per output and an InnerEdge one
        /// LightheadViewModel per lighthead. Each is tagged with the accessory's DeviceId as a byte
        /// and subscribed to the owner's matching selection handler. Any other accessory type, or a
        /// null accessory, leaves the collection empty.
        /// </summary>
        private void InitializeIOutputViewModels()
        {
            ExpansionModule expansionModule = _accessory as ExpansionModule;
            InnerEdge innerEdge = _accessory as InnerEdge;
            OutputViewModel ivm;
            if (expansionModule != null)
            {
                foreach (CoreOutput output in expansionModule.Outputs)
                {
                    ivm = new OutputViewModel(output,(byte)_accessory.DeviceId);                    
                    ivm.OutputSelectedEvent +=new EventHandler<OutputSelectedEventArgs>(_owner.OutputViewModel_OutputSelectedEvent);
                    IOutputViewModels.Add(ivm);
                }
            }

            LightheadViewModel lvm;
            if (innerEdge != null)
            {
                foreach (CoreLighthead output in innerEdge.Lightheads)
                {
                    lvm = new LightheadViewModel(output,(byte)_accessory.DeviceId);                    
                    lvm.LightheadSelectedEvent +=new EventHandler<LightheadSelectedEventArgs>(_owner.LightheadViewModel_LightheadSelectedEvent);
                    IOutputViewModels.Add(lvm);
                }
            }
            OnPropertyChanged("IOutputViewModels");
        }
       

        #endregion Private Methods

        #endregion Methods

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Checks the field rather than the property, so disposal does not create an
                    // empty collection just to walk it; each item is detached from the owner
                    // handler that matches its type.
                    if (_iOutputViewModels != null)
                    {
                        foreach (IOutputViewModel item in IOutputViewModels)
                        {
                            if (item is OutputViewModel)
                            {
                                (item as OutputViewModel).OutputSelectedEvent -= new EventHandler<OutputSelectedEventArgs>(_owner.OutputViewModel_OutputSelectedEvent);
                            }
                            if (item is LightheadViewModel)
                            {
                                (item as LightheadViewModel).LightheadSelectedEvent -= new EventHandler<LightheadSelectedEventArgs>(_owner.LightheadViewModel_LightheadSelectedEvent);
                            }
                        }
                    }
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion IDisposable Members

        #region IControlManager Members

        public void PreviewMouseLeftButtonDown(object sender)
        {

        }

        /// <summary>
        /// A null sender unchecks every item, including those with index 255 and disabled
        /// lightheads that SetSelected leaves alone; a non-null sender changes nothing.
        /// </summary>
        public void PreviewMouseLeftButtonUp(object sender)
        {
            if (sender == null)
            {
                foreach (IOutputViewModel item in IOutputViewModels)
                {
                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Deselection is ignored while either Ctrl key is down, so Ctrl-clicks only add to the
        /// selection. Example: with Ctrl held, SetSelected(item, false) returns at once, while
        /// SetSelected(item, true) still checks the item.
        /// </summary>
        public void SetSelected(object sender, bool value)
        {
            if (!value && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                return;
            }
            if (sender is IOutputViewModel)
            {
                IOutputViewModel lvm = sender as IOutputViewModel;
                // Items whose BitmapIndex is 255 and disabled lightheads keep their check state; a
                // sender that is neither an item nor null is ignored.
                if (lvm.BitmapIndex == 255)
                {
                    return;
                }
                else if (lvm is LightheadViewModel)
                {
                    if (!(lvm as LightheadViewModel).IsEnabled)
                    {
                        return;
                    }
                }
                lvm.IsChecked = value;
            }
            else if (sender == null)
            {
                // For a null sender index-255 and disabled items are skipped, so they keep their
                // previous state.
                foreach (IOutputViewModel item in IOutputViewModels)
                {
                    if (item.BitmapIndex == 255)
                    {
                        continue;
                    }
                    else if (item is LightheadViewModel)
                    {
                        if (!(item as LightheadViewModel).IsEnabled)
                        {
                            continue;
                        }
                    }
                    item.IsChecked = value;
                }
            }
        }



        #endregion
    }
}
