/*
 * Exposes the customer contact fields of the owner's configuration as bindable properties for an
 * editing form. Every editable property reads and writes straight through to the configuration's
 * CustomerInfo, or to its BillingAddress for the company and person names. There is no local copy,
 * so edits reach the configuration as soon as a setter runs. Each setter skips a value equal to
 * the current one and otherwise raises PropertyChanged under the property's own name.
 */
using Alrano.Cantrol.Model;
using Alrano.Core.ViewModel;
using Alrano.Cantrol.Properties;
using Alrano.Controllers;

namespace Alrano.Cantrol.ViewModel
{
    public class CustomerInformationViewModel : ViewModelBase
    {

        /// <summary>
        /// Captured once in the constructor. Every editable property goes through this reference.
        /// </summary>
        private readonly CantrolConfiguration _configuration;
        private bool _disposed;
        /// <summary>
        /// Kept so that CreateBySoftwareVersion can read through the owner on each access.
        /// </summary>
        ProgramViewModel _owner;
        #region CompanyName

        /// <summary>
        /// Gets and sets the CompanyName property
        /// </summary>
        public string CompanyName
        {
            // Company, first name and last name live on BillingAddress. Email and the phone fields
            // sit directly on CustomerInfo.
            get { return _configuration.Controller.CustomerInfo.BillingAddress.CompanyName; }
            set
            {
                // String == compares values, so assigning the same text raises no notification.
                if (value == _configuration.Controller.CustomerInfo.BillingAddress.CompanyName) return;
                _configuration.Controller.CustomerInfo.BillingAddress.CompanyName = value;
                OnPropertyChanged("CompanyName");
            }
        }
        #endregion CompanyName


        #region CreateBySoftwareVersion

        /// <summary>
        /// Gets the CreateBySoftwareVersion property
        /// </summary>
        public string CreateBySoftwareVersion
        {
            // Read-only. It is read from the owner's current configuration rather than the cached
            // one.
            get { return _owner.Configuration.Controller.SoftwareVersion;}
        }
        #endregion CreateBySoftwareVersion

        #region EmailAddress

        /// <summary>
        /// Gets and sets the EmailAddress property
        /// </summary>
        public string EmailAddress
        {
            get { return _configuration.Controller.CustomerInfo.EmailAddress; }
            set
            {
                // The email and phone setters follow the same compare, assign and notify steps,
                // but write to CustomerInfo itself.
                if (value == _configuration.Controller.CustomerInfo.EmailAddress) return;
                _configuration.Controller.CustomerInfo.EmailAddress = value;
                OnPropertyChanged("EmailAddress");
            }
        }
        #endregion EmailAddress

        #region FirstName

        /// <summary>
        /// Gets and sets the FirstName property
        /// </summary>
        public string FirstName
        {
            get { return _configuration.Controller.CustomerInfo.BillingAddress.FirstName; }
            set
            {
                if (value == _configuration.Controller.CustomerInfo.BillingAddress.FirstName) return;
                _configuration.Controller.CustomerInfo.BillingAddress.FirstName = value;
                OnPropertyChanged("FirstName");
            }
        }
        #endregion FirstName

        #region LastName

        /// <summary>
        /// Gets and sets the LastName property
        /// </summary>
        public string LastName
        {
            get { return _configuration.Controller.CustomerInfo.BillingAddress.LastName; }
            set
            {
                if (value == _configuration.Controller.CustomerInfo.BillingAddress.LastName) return;
                _configuration.Controller.CustomerInfo.BillingAddress.LastName = value;
                OnPropertyChanged("LastName");
            }
        }
        #endregion LastName

        #region PhoneNumber

        /// <summary>
        /// Gets and sets the PhoneNumber property
        /// </summary>
        public string PhoneNumber
        {
            get { return _configuration.Controller.CustomerInfo.PhoneNumber; }
            set
            {
                if (value == _configuration.Controller.CustomerInfo.PhoneNumber) return;
                _configuration.Controller.CustomerInfo.PhoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }
        #endregion PhoneNumber

        #region PhoneNumberExtension

        /// <summary>
        /// Gets and sets the PhoneNumberExtension property
        /// </summary>
        public string PhoneNumberExtension
        {
            get { return _configuration.Controller.CustomerInfo.PhoneNumberExtension; }
            set
            {
                if (value == _configuration.Controller.CustomerInfo.PhoneNumberExtension) return;
                _configuration.Controller.CustomerInfo.PhoneNumberExtension = value;
                OnPropertyChanged("PhoneNumberExtension");
            }
        }
        #endregion PhoneNumberExtension


        /// <summary>
        /// There is no argument check here. A null owner fails on the next line with a
        /// NullReferenceException rather than an ArgumentNullException.
        /// </summary>
        public CustomerInformationViewModel(ProgramViewModel owner)
        {
            _owner = owner;
            // Later reads and writes see changes made to this configuration object, but not a
            // different configuration object assigned to the owner afterwards.
            _configuration = _owner.Configuration;
        }

        /// <summary>
        /// Holds no subscriptions or resources of its own, so it only marks itself disposed and
        /// hands over to the base.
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
