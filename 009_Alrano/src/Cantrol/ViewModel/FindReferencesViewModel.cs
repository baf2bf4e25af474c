/*
 * Holds the results of a find-references lookup for display: the reference list passed in and a
 * title built from the element name. The list is stored as given, and no member here changes its
 * contents.
 */
using System.Collections.ObjectModel;
using Alrano.Cantrol.Properties;
using Alrano.Core.ViewModel;
using Alrano.IO.Input;

namespace Alrano.Cantrol.ViewModel
{

    public class FindReferencesViewModel : ViewModelBase
    {

        private bool _disposed;
        private string _title;


        #region References

        /// <summary>
        /// Gets and sets the References property
        /// </summary>
        public Collection<CoreFindReference> References { get; private set; }
        #endregion References


        #region Title

        /// <summary>
        /// Gets and sets the Title property
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                if (value == _title) return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }
        #endregion Title
        public FindReferencesViewModel(string elementName, Collection<CoreFindReference> references)
        {
            // The setter is private, so this constructor is the only place the list is assigned.
            References = references;
            // For an element named X1 the title becomes "Find Refs: X1". A null name gives "Find
            // Refs: ", because concatenation treats null as empty.
            Title = "Find Refs: " + elementName;

        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
            base.Dispose(disposing);

        }
    }


}
