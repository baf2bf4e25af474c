using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

using Alrano.Utilities.Attributes;

namespace Alrano.Utilities.CustomCollections
{

    /// <summary>
    /// BindingList{T} which implements ITypedList to allow custom sorting
    /// of properties via attributes in the data-bound object class.
    /// </summary>
    /// <typeparam name="T">Object type held in list.</typeparam>
    public class SortableBindingCollection<T> : BindingList<T>, ITypedList
    {
        #region Constructors

        public SortableBindingCollection()
        {
            GetShape();
        }

        public SortableBindingCollection(IList<T> list)
            : base(list)
        {
            GetShape();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs once per collection, so properties added to T later are not picked up.
        /// </summary>
        private void GetShape()
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();

            //keep only viewable properties and order them.
            foreach (PropertyDescriptor pd in props)
            {
                // Looks the property up by its real name, so a DisplayName attribute that differs
                // from the real name does not affect the lookup.
                PropertyInfo pi = typeof(T).GetProperty(pd.Name);
                object[] atts = pi.GetCustomAttributes(typeof(BindingListViewableAttribute), false);
                if (atts.Length > 0)
                    descriptors.Add(pd);
            }
            descriptors.Sort(new Comparison<PropertyDescriptor>(
                delegate(PropertyDescriptor i, PropertyDescriptor j)
                {
                    // Sorts ascending by SortOrder; with 1 and 3 this gives -2, so the first comes
                    // first.
                    return
                        (i.Attributes[typeof(BindingListViewableAttribute)] as BindingListViewableAttribute).SortOrder
                        -
                        (j.Attributes[typeof(BindingListViewableAttribute)] as BindingListViewableAttribute).SortOrder;
                }));
            properties = new PropertyDescriptorCollection(descriptors.ToArray());
        }

        #endregion

        #region ITypedList Members

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            PropertyDescriptorCollection collection = null;
            // Null accessors mean the top-level list, which gets the filtered and ordered columns;
            // nested lists use the default properties of the accessed type.
            if (listAccessors == null)
                collection = properties;
            else
                //get the item properties of the actual type
                collection = ListBindingHelper.GetListItemProperties(listAccessors[0].PropertyType);
            return collection;
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            // Always the element type name, whatever accessors are passed.
            return typeof(T).Name;
        }

        #endregion

        #region private variables

        /// <summary>
        /// A field to hold the sorted properties.
        /// </summary>
        [NonSerialized]
        private PropertyDescriptorCollection properties;
        #endregion
    }
}
