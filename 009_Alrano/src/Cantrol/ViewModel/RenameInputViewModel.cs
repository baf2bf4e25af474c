/*
 * Backs the rename-input dialog with an editable abbreviation and name, a fixed warning visibility
 * and a cancel command. CancelOperation starts false and becomes true only when the cancel command
 * runs. That command also asks the owner to close the rename window.
 */
using System.Windows;
using System.Windows.Input;
using Alrano.Core.ViewModel;
using Alrano.WPF;

namespace Alrano.Cantrol.ViewModel
{

    public class RenameInputViewModel : ViewModelBase
    {

        private bool _disposed;
        ProgramViewModel _owner;
        private string _abbreviation;
        private ICommand _cancelCommand;
        private string _name;


        #region Abbreviation

        /// <summary>
        /// Gets and sets the Abbreviation property
        /// </summary>
        public string Abbreviation
        {
            get { return _abbreviation; }
            set
            {
                if (value == _abbreviation) return;
                _abbreviation = value;
                OnPropertyChanged("Abbreviation");
            }
        }
        #endregion Abbreviation

        #region CancelCommand

        /// <summary>
        /// Gets the CancelCommand command.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand(param => this.CancelCommandExecuted());
                }
                return _cancelCommand;
            }
        }
        #endregion CancelCommand

        #region CancelOperation

        /// <summary>
        /// Gets and sets the CancelOperation property
        /// </summary>
        public bool CancelOperation { get; private set; }
        #endregion CancelOperation

        #region ClearInputWarningVisibility

        /// <summary>
        /// Gets and sets the ClearInputWarningVisibility property
        /// </summary>
        public Visibility ClearInputWarningVisibility { get; private set; }
        #endregion ClearInputWarningVisibility


        #region Name

        /// <summary>
        /// Gets and sets the Name property
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name) return;
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        #endregion Name
        /// <summary>
        /// The initial values go through the setters, so change notifications fire during
        /// construction, before any listener can be attached.
        /// </summary>
        public RenameInputViewModel(ProgramViewModel owner, string abbreviation, string name, Visibility clearInputWarningVisibility)
        {
            CancelOperation = false;
            // Can only be set here, so it raises no notification.
            ClearInputWarningVisibility = clearInputWarningVisibility;
            _owner = owner;
            Abbreviation = abbreviation;
            Name = name;

        }
        /// <summary>
        /// Leaves the clear-input warning collapsed, so it is hidden.
        /// </summary>
        public RenameInputViewModel(ProgramViewModel owner, string abbreviation, string name)
            : this(owner, abbreviation, name, Visibility.Collapsed)
        { }

        private void CancelCommandExecuted()
        {
            // The flag is set before the owner call, so it is already true while the window is
            // being closed.
            CancelOperation = true;
            _owner.CancelRenameInputWindow();
        }
        /// <summary>
        /// Holds no subscriptions or resources, so it only marks itself disposed and hands over to
        /// the base.
        /// </summary>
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
