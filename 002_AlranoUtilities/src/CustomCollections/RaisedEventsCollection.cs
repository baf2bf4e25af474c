/*
 * A typed list built on CollectionBase that raises public events before and after clearing,
 * inserting and removing. CollectionBase calls the On* hooks around changes made through its List
 * view, and around its own Clear and RemoveAt. Each hook raises the matching private event when it
 * has subscribers, passing the item as sender and its index in the arguments. Members of IList<T>
 * here go either through List, which runs the hooks, or straight to InnerList, which does not.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Alrano.Utilities.EventArguments;

namespace Alrano.Utilities.CustomCollections
{
    public class RaisedEventsCollection<T> : CollectionBase, IList<T>
    {

        #region Private Events

        /// <summary>
        /// Backing delegates for the public events below. The hooks check each one for null before
        /// invoking it, so a collection with no subscribers raises nothing.
        /// </summary>
        private event EventHandler<CustomCollectionEventArgs> OnClearingEvent;
        private event EventHandler<CustomCollectionEventArgs> OnClearedEvent;
        private event EventHandler<CustomCollectionEventArgs> OnInsertingEvent;
        private event EventHandler<CustomCollectionEventArgs> OnInsertedEvent;
        private event EventHandler<CustomCollectionEventArgs> OnRemovingEvent;
        private event EventHandler<CustomCollectionEventArgs> OnRemovedEvent;
  
        #endregion


        #region Public Custom Events

        public event EventHandler<CustomCollectionEventArgs> ClearingEvent
        {
            add { OnClearingEvent += value; }
            remove { OnClearingEvent -= value; }
        }

        public event EventHandler<CustomCollectionEventArgs> ClearedEvent
        {
            add { OnClearedEvent += value; }
            remove { OnClearedEvent -= value; }
        }

        public event EventHandler<CustomCollectionEventArgs> InsertingEvent
        {
            add { OnInsertingEvent += value; }
            remove { OnInsertingEvent -= value; }
        }

        public event EventHandler<CustomCollectionEventArgs> InsertedEvent
        {
            add { OnInsertedEvent += value; }
            remove { OnInsertedEvent -= value; }
        }

        public event EventHandler<CustomCollectionEventArgs> RemovingEvent
        {
            add { OnRemovingEvent += value; }
            remove { OnRemovingEvent -= value; }
        }

        public event EventHandler<CustomCollectionEventArgs> RemovedEvent
        {
            add { OnRemovedEvent += value; }
            remove { OnRemovedEvent -= value; }
        }
        #endregion

        #region CollectionBase Implementation

        /// <summary>
        /// Clearing and Cleared pass null for both sender and arguments, so handlers cannot rely on
        /// either.
        /// </summary>
        protected override void OnClear()
        {
            if (OnClearingEvent != null)
            {
                OnClearingEvent(null, null);
            }
        }

        protected override void OnClearComplete()
        {
            if (OnClearedEvent != null)
            {
                OnClearedEvent(null, null);
            }
        }

        /// <summary>
        /// Runs before the item is stored. The sender is the item being inserted, and the arguments
        /// are built from its target index.
        /// </summary>
        protected override void OnInsert(int index, object value)
        {
            if (OnInsertingEvent != null)
            {
                OnInsertingEvent(value, new CustomCollectionEventArgs(index));
            }
        }

        /// <summary>
        /// Runs once the item is in place at the given index.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            if (OnInsertedEvent != null)
            {
                OnInsertedEvent(value, new CustomCollectionEventArgs(index));
            }
        }

        /// <summary>
        /// Runs before removal, with the item and the index it still occupies.
        /// </summary>
        protected override void OnRemove(int index, object value)
        {
            if (OnRemovingEvent != null)
            {
                OnRemovingEvent(value, new CustomCollectionEventArgs(index));
            }
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            if (OnRemovedEvent != null)
            {
                OnRemovedEvent(value, new CustomCollectionEventArgs(index));
            }
        }
        #endregion

        #region IList<T> implementation

        public int IndexOf(T item)
        {

            return List.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            // Going through List makes CollectionBase call OnInsert and OnInsertComplete, so
            // Inserting and Inserted fire around this call.
            List.Insert(index, item);
        }

        public T this[int index]
        {

            get { return (T)List[index]; }

            // Setting through List runs CollectionBase's set hooks, which are not overridden here,
            // so replacing an item raises none of this class's events.
            set { List[index] = value; }

        }

        public void Add(T item)
        {
            // Writes to InnerList directly, so no insert hooks or events run for items added this
            // way.
            InnerList.Add(item);
        }

        public bool Contains(T item)
        {
            if (InnerList.Contains(item))
            {
                return true;
            }

            return false;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            List.CopyTo(array, arrayIndex);
        }

        public bool IsReadOnly
        {
            //returning false here instead of InnerList's IsReadOnly
            get { return false; }
        }

        /// <summary>
        /// Like Add, this works on InnerList, so the removing and removed events do not fire. It
        /// returns false when the item is absent.
        /// </summary>
        public bool Remove(T item)
        {
            if (InnerList.Contains(item))
            {
                InnerList.Remove(item);
                return true;
            }

            return false;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Wraps the inner list's untyped enumerator so foreach yields T, with each item cast
            // to T as Current is read.
            return new CollectionEnumerator<T>(InnerList.GetEnumerator());
        }
        
        #region CollectionEnumerator<U> Implementation

        /// <summary>
        /// Adapts the non-generic enumerator to IEnumerator&lt;U&gt;. Dispose releases nothing and
        /// only suppresses finalization.
        /// </summary>
        private class CollectionEnumerator<U> : IEnumerator<U>
        {
            #region Members

            private IEnumerator _Enumerator;

            #endregion

            #region Constructors

            public CollectionEnumerator(IEnumerator enumerator)
            {
                _Enumerator = enumerator;
            }
            
            #endregion

            #region IEnumerator<T>, IDisposable, IEnumerator Implementation

            public U Current
            {
                get
                {
                    return (U)_Enumerator.Current;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return _Enumerator.Current;
                }
            }

            public bool MoveNext()
            {
                return _Enumerator.MoveNext();
            }

            public void Reset()
            {
                _Enumerator.Reset();
            }

            public void Dispose()
            {
                GC.SuppressFinalize(this);
            }

            #endregion
        }

        #endregion
        
    #endregion

    }
}
