using System;
using System.ComponentModel;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Core.ViewModel;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// ViewModel that provides context for the InputProperties View.
    /// </summary>
    public class InputPropertiesViewModel : ViewModelBase
    {
        private bool _disposed;
        private ProgramViewModel _owner;

        /// <summary>
        /// Gets the InputViewModel associated with the active Input Tab.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            // Each access reads the owner's current value, so binding updates depend on the
            // re-raised change below.
            get { return _owner.ActiveInputViewModel; }
        }

        /// <summary>
        /// Gets the ViewModel for the Buttons Column. This gives access to methods and 
        /// properties in the Buttons Column associated with the properties selected.
        /// </summary>
        public ButtonsColumnViewModel ButtonsColumnViewModel
        {
            get { return _owner.ButtonsColumnViewModel; }
        }

        /// <summary>
        /// Gets the ViewModel for the Outputs Column. This gives access to methods and 
        /// properties in the Outputs Column associated with the properties selected.
        /// </summary>
        public OutputsColumnViewModel OutputsColumnViewModel
        {
            get { return _owner.OutputsColumnViewModel; }
        }

        /// <summary>
        /// Gets the ViewModel for the Properties Column. This gives access to methods and 
        /// properties in the Properties Column associated with the properties selected.
        /// </summary>
        public PropertiesColumnViewModel PropertiesColumnViewModel
        {
            get { return _owner.PropertiesColumnViewModel; }
        }

        /// <summary>
        /// Gets the ViewModel for the Tones Column. This gives access to methods and 
        /// properties in the Tones Column associated with the properties selected.
        /// </summary>
        public TonesColumnViewModel TonesColumnViewModel
        {
            get { return _owner.TonesColumnViewModel; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputPropertiesViewModel"/> class.
        /// </summary>
        /// <param name="owner"><see cref="ProgramViewModel"/>.</param>
        /// <exception cref=" System.ArgumentNullException Thrown.">
        /// if the passed parameter "owner" is null.
        /// </exception>
        public InputPropertiesViewModel(ProgramViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }

            _owner = owner;
            // This subscription keeps a reference from the owner to this instance until Dispose
            // detaches it.
            _owner.PropertyChanged += owner_PropertyChanged;
        }

        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ActiveInputViewModel is re-raised; the column view models are read through from
            // the owner on each access and raise no change here.
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");
            }
        }

        /// <summary>
        /// Store dispose.
        /// </summary>
        /// <param name="disposing">a bool the communicates to dispose.</param>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_owner != null)
                    {
                        // Detaching here lets the owner stop calling into a disposed instance.
                        _owner.PropertyChanged -= owner_PropertyChanged;
                    }
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
