/*
 * Keeps an ordered list of the owner's inputs for drag-and-drop priority editing. The list is
 * built lazily from the owner's input collection view, sorted by Priority. After a drop,
 * DropCompleted renumbers the items from 1 in their new order and writes each number back to the
 * owner's matching input.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Controllers;
using Alrano.Core.ViewModel;

namespace Alrano.Cantrol.ViewModel
{
    public class PrioritiesViewModel : ViewModelBase, IDropSupporter
    {
        #region Members
        /// <summary>
        /// The input with this physical id is listed only while the lightbar's AutoHighLow setting
        /// is on.
        /// </summary>
        private const byte AutoHighLowPhysicalId = 55;

        private bool _disposed;
        private readonly ProgramViewModel _owner;

        #region Item To Move --> used to inform other views/view models which item is being moved.
        private PriorityItem _itemToMove;
        public PriorityItem ItemToMove
        {
            get { return _itemToMove; }
            set
            {
                if (value == _itemToMove)
                    return;

                _itemToMove = value;
                OnPropertyChanged("ItemToMove");
            }
        }
        #endregion

        #region Priority Items Collection
        private ObservableCollection<PriorityItem> _priorityItems;
        public ObservableCollection<PriorityItem> PriorityItems
        {
            get
            {
                // The first read builds the list, so DropCompleted also works before any binding
                // has read it.
                if (_priorityItems == null)
                    InitializePriorityItems();
                return _priorityItems;
            }
        }
        #endregion
        #endregion

        #region Ctor
        public PrioritiesViewModel(ProgramViewModel owner)
        {
            if (owner == null)
                throw new ArgumentNullException(Strings.OwnerParameter);

            _owner = owner;
        }
        #endregion

        #region Methods
        public void InitializePriorityItems()
        {
            // The existing collection is cleared rather than replaced, so bindings keep the same
            // instance.
            if (_priorityItems == null)
                _priorityItems = new ObservableCollection<PriorityItem>();
            else
                _priorityItems.Clear();

            #region Populate
            // ToList takes a snapshot of the view. OrderBy is stable, so inputs with equal
            // priority keep their view order.
            foreach (var inputVm in _owner.InputViewModelsCollectionView
                                          .Cast<InputViewModel>()
                                          .OrderBy(input => input.Priority)
                                          .ToList())
            {
                if (inputVm.PhysicalId == AutoHighLowPhysicalId)
                {
                    if (_owner.Configuration.Controller.Lightbar.AutoHighLow)
                        _priorityItems.Add(new PriorityItem(inputVm.Name, inputVm.PhysicalId, inputVm.Priority));
                }
                else
                {
                    _priorityItems.Add(new PriorityItem(inputVm.Name, inputVm.PhysicalId, inputVm.Priority));
                }
            }
            #endregion
            OnPropertyChanged("PriorityItems");
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Only marks the object disposed; there is nothing else to release.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
            base.Dispose(disposing);
        }
        #endregion

        public void DropCompleted()
        {
            // Priorities follow the list's current order: with three items they become 1, 2 and 3.
            // InputViewModels is indexed by PhysicalId, so every listed id must be present there.
            byte priority = 1;
            foreach (var priorityItem in PriorityItems)
            {
                priorityItem.Priority = priority;
                _owner.InputViewModels[priorityItem.PhysicalId].Priority = priority;
                priority++;
            }
        }
    }
}
