namespace Alrano.Updater.ClickOnce.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;

    /// <summary>
    ///     Base class for all ViewModel classes displayed by TabItems.  This acts as the conductor for screens in
    ///     one region of the main window. (e.g. the ordering process).
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        ///     Destructor
        /// </summary>
        ~ViewModelBase()
        {
            // The finalizer passes false, which skips the disposing branch but still clears the
            // event and sets the flag.
            Dispose(false);
        }

        /// <summary>
        ///     Public event to enable the observer pattern.  This allows objects to send information
        ///     to subscribed observers when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Members

        /// <summary>
        ///     Display name of this screen.
        /// </summary>
        public virtual string DisplayName { get; protected set; }

        #endregion

        /// <summary>
        ///     Dispose the resources of this class.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed only after Dispose(true) has run, so cleanup never runs
            // twice.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Looks up the property on the current object.
        /// </summary>
        /// <param name="propertyName">
        ///     Name of the property to check.
        /// </param>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Look up the property name among the public instance properties of this object.
            PropertyDescriptor prop = TypeDescriptor.GetProperties(this)[propertyName];
        }

        private bool _disposed;

        /// <summary>
        ///     Dispose the resources of this class.
        /// </summary>
        /// <param name="disposing">
        ///     indicates we are being called to Dispose of this class.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes every Dispose call after the first a no-op, whether it came from
            // Dispose() or from the finalizer.
            if (!_disposed)
            {
                if (disposing)
                {
                    string msg =
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "{0} ({1}) ({2}) Disposed",
                            GetType().Name,
                            DisplayName,
                            GetHashCode());
                }

                // Clearing the event drops references to all subscribers, so later
                // OnPropertyChanged calls raise nothing.
                PropertyChanged = null;
                _disposed = true;
            }
        }

        /// <summary>
        ///     Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means an unsubscribe on another thread between
            // the null check and the call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
