using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Linq;
using Alrano.Utilities.Decompiler;

namespace Alrano.Utilities.CustomCollections
{
    /// <summary>
    /// A Sortable BindingList class meeting the criteria of IBindingListView
    /// </summary>
    /// <typeparam name="T">Type of the items in the list.</typeparam>
    public sealed class Sortable2BindingCollection<T> : SortableBindingCollection<T>, IBindingListView
    {
        #region Fields (6)

        /// <summary>
        /// A snapshot of the items taken on the first sort or filter. It is the source used to
        /// restore or refilter the list.
        /// </summary>
        List<T> m_OriginalCollection = new List<T>();
        bool m_Sorted;
        ListSortDirection m_SortDirection;
        ListSortDescriptionCollection m_SortDescriptions = new ListSortDescriptionCollection();
        PropertyDescriptor m_SortProperty;
        bool m_Filtered;
        string m_FilterString;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Constructs a new SortableBindingCollection.
        /// </summary>
        /// <param name="list">The List containing the objects represented by this SBC.</param>
        public Sortable2BindingCollection(IList<T> list)
            : base(list)
        { }

        #endregion Constructors

        #region Methods (24)

        #region IBindingListView Methods (7)

        /// <summary>
        /// New rows cannot be added through binding. Use AddAndUpdateOriginalList so the snapshot
        /// stays in step.
        /// </summary>
        bool IBindingList.AllowNew
        {
            get { return false; }
        }

        bool IBindingList.AllowRemove
        {
            get { return false; }
        }

        /// <summary>
        /// Applies an ItemArray filter on this object's list.
        /// </summary>
        /// <param name="type">The type being filtered</param>
        /// <param name="value">The string to search for</param>
        /// <param name="equalityType">The type of search to perform</param>
        /// <returns>This object's new filter string.</returns>
        public string AppendFilter(string type, string value, bool equalityType)
        {
            // Each call adds a leading " AND ", and UpdateFilter's patterns parse that form. For
            // example, ("Name", "X", true) appends " AND [Name]='X'".
            m_FilterString += string.Format(CultureInfo.CurrentCulture, " AND [{0}]{1}'{2}'", type, equalityType ? "=" : "<>", value);
            m_Filtered = true;
            return m_FilterString;
        }

        /// <summary>
        /// Sets the flag but does not call UpdateFilter, so the list view is unchanged until
        /// UpdateFilter runs.
        /// </summary>
        public void AppendFilter(string filter)
        {
            m_FilterString += filter;
            m_Filtered = true;
        }

        /// <summary>
        /// Removes the item from both the snapshot and the visible list, so a later restore does
        /// not bring it back.
        /// </summary>
        public void RemoveAndUpdateOriginalList(T item)
        {
            m_OriginalCollection.Remove(item);
            this.Remove(item);
        }

        public void AddAndUpdateOriginalList(T item)
        {
            if (m_OriginalCollection.Count == 0)
            {
                m_OriginalCollection.AddRange(this);
            }
            m_OriginalCollection.Add(item);
            this.Add(item);
        }
        
        /// <summary>
        /// Finds the index of the first item whose property matches the key.
        /// </summary>
        /// <param name="prop">The property to compare.</param>
        /// <param name="key">The value to search for.</param>
        /// <returns>The index of the matching item, or -1 if none matches.</returns>
        protected override int FindCore(System.ComponentModel.PropertyDescriptor prop, object key)
        {
            // Simple iteration over the list searching for a
            // a matching property:
            for (var i = 0; i < this.Count; i++)
            {
                var item = this[i];

                // A null property value matches only a null key.
                if (object.Equals(prop.GetValue(item), key))			// Found it!
                    return i;
            }

            return -1;
        }

        protected override bool SupportsSearchingCore
        {
            get { return true; }
        }

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        /// <summary>
        /// Gets whether or not the underlying list is sorted.
        /// </summary>
        protected override bool IsSortedCore
        {
            get { return m_Sorted; }
        }

        /// <summary>
        /// Gets the direction of the sorting, if sorted.
        /// </summary>
        protected override ListSortDirection SortDirectionCore
        {
            get { return m_SortDirection; }
        }

        #endregion IBindingListView Methods

        #region IBindingList Implementations of IBindingListView (3)

        /// <summary>
        /// Applies a sort to this list according to the given parameters.
        /// </summary>
        /// <param name="prop">The property to sort on.</param>
        /// <param name="direction">The direction to sort in.</param>
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            m_SortDirection = direction;
            m_SortProperty = prop;

            var comparer = new SortComparer<T>(prop, direction);
            this.ApplySortInternal(comparer);
        }

        private void ApplySortInternal(SortComparer<T> comparer)
        {
            // The snapshot is taken only when it is empty, so the first unsorted order is kept
            // across repeated sorts.
            if (m_OriginalCollection.Count == 0)
            {
                m_OriginalCollection.AddRange(this);
            }

            // If Items is a List<T> it is sorted in place. Otherwise the items are copied out,
            // sorted and added back.
            var list = this.Items as List<T>;

            if (list == null)
            {
                // List this method operates on.
                var workingList = new List<T>();

                // Add the members to sort to the list.
                foreach (var t in Items)
                    workingList.Add(t);

                // Sort using the comparer
                workingList.Sort(comparer);
                this.Items.Clear();

                workingList.ForEach(i => this.Items.Add(i));
            }
            else
            {
                list.Sort(comparer);
            }

            m_Sorted = true;
            // Sorting bypasses the usual change notifications, so a Reset is raised to make bound
            // controls reload.
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Removes a sort from the list.
        /// </summary>
        protected override void RemoveSortCore()
        {
            if (!m_Sorted)
                return;

            // Clear and base.Add raise normal change events while the unsorted order is rebuilt.
            this.Clear();

            foreach (var temp in m_OriginalCollection)
            {
                base.Add(temp);
            }
            // While no filter is active, clearing the snapshot means the next sort or filter will
            // capture the list as it is at that point.
            if (m_Filtered)
                this.UpdateFilter();
            else
                m_OriginalCollection.Clear();
            m_SortProperty = null;
            m_SortDescriptions = null;
            m_Sorted = false;
        }

        /// <summary>
        /// Returns the property on which the sort was applied.
        /// </summary>
        protected override PropertyDescriptor SortPropertyCore
        {
            get { return m_SortProperty; }
        }

        #endregion IBidingList Implementations of IBindingListView

        #region IBindingListView Implementations (4)

        /// <summary>
        /// This method provides the IBindingList equivalent of ApplySortCore to match
        /// the extended capabilities of IBindingListView.  It sets the SortDescriptions,
        /// which will eventually cause ApplySortCore to be called as well.
        /// </summary>
        /// <param name="sorts">The sorts to apply.</param>
        void IBindingListView.ApplySort(ListSortDescriptionCollection sorts)
        {
            // SortPropertyCore reports null for a multi-column sort.
            m_SortProperty = null;
            m_SortDescriptions = sorts;

            var comparer = new SortComparer<T>(sorts);
            this.ApplySortInternal(comparer);
        }

        /// <summary>
        /// Applies a filter to the list.
        /// </summary>
        string IBindingListView.Filter
        {
            get { return m_FilterString; }

            set
            {
                // Setting Filter applies it at once, unlike AppendFilter.
                m_FilterString = value;
                m_Filtered = true;
                this.UpdateFilter();
            }
        }

        /// <summary>
        /// Gets the sort descriptions applied to this list.
        /// </summary>
        ListSortDescriptionCollection IBindingListView.SortDescriptions
        {
            get { return m_SortDescriptions; }
        }

        bool IBindingListView.SupportsAdvancedSorting
        {
            get { return true; }
        }

        bool IBindingListView.SupportsFiltering
        {
            get { return true; }
        }

        /// <summary>
        /// Updates the filter.
        /// </summary>
        public void UpdateFilter()
        {
            // An empty filter restores the full snapshot but keeps the snapshot itself.
            if (String.IsNullOrEmpty(m_FilterString))
            {
                if (m_OriginalCollection.Count == 0)
                {
                    m_OriginalCollection.AddRange(this);
                }

                this.Clear();

                foreach (var temp in m_OriginalCollection)
                {
                    base.Add(temp);
                }
            }
            else
            {
                // Only the [col]='v' and [col]<>'v' forms are recognised. Other text in the filter
                // is ignored.
                var filterInclude = new Regex(@"\[(.*?)\]='(.*?)'", RegexOptions.Singleline);
                var filterExclude = new Regex(@"\[(.*?)\]<>'(.*?)'", RegexOptions.Singleline);

                var includes = filterInclude.Matches(m_FilterString);
                var excludes = filterExclude.Matches(m_FilterString);

                // If nothing in the filter matches either pattern, the list is left exactly as it
                // was.
                if (includes.Count > 0 || excludes.Count > 0)
                {
                    if (m_OriginalCollection.Count == 0)
                    {
                        m_OriginalCollection.AddRange(this);
                    }

                    this.Clear();

                    foreach (var temp in m_OriginalCollection)
                    {
                        // An item is added only if it meets every include. It is then removed
                        // again if any exclude matches it.
                        if (MatchCriteriaConjunction(includes, temp))
                        {
                            base.Add(temp);
                        }

                        if (MatchCriteriaDisjunction(excludes, temp))
                        {
                            base.Remove(temp);
                        }
                    }
                }
            }
        }

        private static bool MatchCriteriaConjunction(MatchCollection mc, T item)
        {
            var match = true;
            foreach (var test in mc.Cast<Match>())
            {
                var memberName = test.Groups[1].Value;
                var match2Value = test.Groups[2].Value;

                // test is single AND expression (ie [col]='test')
                var pi = TypeDescriptor.GetProperties(typeof (T))[memberName];
                // Columns with no matching property are skipped, so they never exclude an item.
                if (pi != null)
                    match = match && (pi.GetValue(item) != null && (pi.GetValue(item).ToString() == match2Value));
            }

            return match;
        }

        private static bool MatchCriteriaDisjunction(MatchCollection mc, T item)
        {
            foreach (var test in mc.Cast<Match>())
            {
                var memberName = test.Groups[1].Value;
                var match2Value = test.Groups[2].Value;

                // test is single exclusion expression (ie [col]<>'test')
                var pi = TypeDescriptor.GetProperties(typeof (T))[memberName];
                if (pi != null && pi.GetValue(item) != null && (pi.GetValue(item).ToString() == match2Value))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the filter from this list.
        /// </summary>
        void IBindingListView.RemoveFilter()
        {
            if (!m_Filtered)
                return;

            m_FilterString = null;
            m_Filtered = false;
            // Removing the filter also drops the sort state, and the list goes back to the
            // snapshot order.
            m_Sorted = false;
            m_SortDescriptions = null;
            m_SortProperty = null;
            if (m_OriginalCollection.Count > 0)
            {
                this.Clear();
                foreach (var temp in m_OriginalCollection)
                {
                    base.Add(temp);
                }
            }
            m_OriginalCollection.Clear();
        }

        #endregion IBindingListView Implementations

        #endregion Methods
    }
}
