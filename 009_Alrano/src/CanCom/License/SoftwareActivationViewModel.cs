using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Deployment.Application;
using System.Windows.Forms;
using System.Windows.Input;
using Alrano.Software.Activation;

namespace Alrano.CanCom.License
{
    /// <summary>
    /// Passes activation and customer details straight through to the shared
    /// SoftwareActivationModel, which stores no copy of its own. Every setter writes to the model
    /// first and then notifies.
    /// </summary>
    class SoftwareActivationViewModel : INotifyPropertyChanged
    {
        #region Private Members

        /// <summary>
        /// Stores the software Activation model
        /// </summary>
        private SoftwareActivationModel activationModel;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor that takes in a SoftwareActivationModel object that stores 
        /// all activation data.
        /// </summary>
        /// <param name="activationModel">Model that stores all activation data.</param>
        public SoftwareActivationViewModel(SoftwareActivationModel activationModel)
        {
            // Every property reads this model directly, so a null here fails on the first binding
            // read rather than in the constructor.
            this.activationModel = activationModel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Stores the Active Command Value
        /// </summary>
        private ActivateSoftwareCommand activateSoftwareCommand;

        /// <summary>
        /// Property that determines if the activation Button
        /// for the license/activation window should be enabled or not
        /// </summary>
        public ICommand ActivateSoftwareCommand
        {
            get
            {
                // The command is built on first read and then kept, so every binding gets the same
                // instance tied to the model passed in at construction.
                if (activateSoftwareCommand == null)
                    activateSoftwareCommand = new ActivateSoftwareCommand(activationModel);
                return activateSoftwareCommand;
            }
        }

        /// <summary>
        /// Stores the DeActivate Command Value
        /// </summary>
        private DeactivateSoftwareCommand deactivateSoftwareCommand;

        /// <summary>
        /// Property that determines if the Deactivation Button
        /// for the license/activation window should be enabled or not
        /// </summary>
        public ICommand DeactivateSoftwareCommand
        {
            get
            {
                // The deactivate command is created lazily in the same way, and shares the same
                // model as the activate command.
                if (deactivateSoftwareCommand == null)
                    deactivateSoftwareCommand = new DeactivateSoftwareCommand(activationModel);
                return deactivateSoftwareCommand;
            }
        }

        /// <summary>
        /// Property that determines if the software has been activated yet
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                // This property is read only and raises no change event, so a binding to it will
                // not refresh by itself after activation or deactivation.
                return activationModel.IsRegistered;
            }
        }

        /// <summary>
        /// Activation key provided by the customer
        /// </summary>
        public ObservableCollection<string> ActivationKey
        {
            get
            {
                return activationModel.ActivationKey;
            }
            set
            {
                // This replaces the whole collection. Changes to items inside the current
                // collection are reported by the collection itself, not through this event.
                activationModel.ActivationKey = value;
                OnPropertyChanged("ActivationKey");
            }
        }

        /// <summary>
        /// User's first name
        /// </summary>
        public string FirstName
        {
            get
            {
                return activationModel.FirstName;
            }
            set
            {
                activationModel.FirstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        /// <summary>
        /// User's last name
        /// </summary>
        public string LastName
        {
            get
            {
                return activationModel.LastName;
            }
            set
            {
                activationModel.LastName = value;
                OnPropertyChanged("LastName");
            }
        }

        /// <summary>
        /// User's email
        /// </summary>
        public string Email
        {
            get
            {
                return activationModel.Email;
            }
            set
            {
                activationModel.Email = value;
                OnPropertyChanged("Email");
            }
        }

        /// <summary>
        /// Customer's phone number
        /// </summary>
        public string PhoneNumber
        {
            get
            {
                return activationModel.PhoneNumber;
            }
            set
            {
                activationModel.PhoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }
        
        /// <summary>
        /// Customer's company name
        /// </summary>
        public string CompanyName
        {
            get
            {
                return activationModel.CompanyName;
            }
            set
            {
                activationModel.CompanyName = value;
                OnPropertyChanged("CompanyName");
            }
        }

        /// <summary>
        /// Customer's address
        /// </summary>
        public string Address
        {
            get
            {
                return activationModel.Address;
            }
            set
            {
                activationModel.Address = value;
                OnPropertyChanged("Address");
            }
        }

        /// <summary>
        /// Customer's city
        /// </summary>
        public string City
        {
            get
            {
                return activationModel.City;
            }
            set
            {
                activationModel.City = value;
                OnPropertyChanged("City");
            }
        }

        /// <summary>
        /// State index that defines with state was selected
        /// </summary>
        public int StateIndex
        {
            // This is a position in a list the view supplies, not a state code, so the meaning of
            // a value depends on the order of that list.
            get
            {
                return activationModel.StateIndex;
            }
            set
            {
                activationModel.StateIndex = value;
                OnPropertyChanged("StateIndex");
            }
        }

        /// <summary>
        /// Customer's zip code
        /// </summary>
        public string Zip
        {
            get
            {
                return activationModel.Zip;
            }
            set
            {
                activationModel.Zip = value;
                OnPropertyChanged("Zip");
            }
        }

        #endregion

        #region PropertyChanged Event

        /// <summary>
        /// PropertyChanged event for the class. This event
        /// is called whenever class attributes are updated
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Function that is called when any internal class
        /// attributes are updated (for example when FirstName is 
        /// changed)
        /// </summary>
        /// <param name="propName"></param>
        private void OnPropertyChanged(string propName)
        {
            // The handler is read twice, as in Navigator, so removing a listener at the same
            // moment could leave a null call.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #endregion
    }
}
