using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web.Services.Protocols;
using System.Windows;
using System.Collections.ObjectModel;

using Alrano.CanCom.Properties;

namespace Alrano.Software.Activation
{
    /// <summary>
    /// Defines the <see cref="SoftwareActivationModel" />
    /// </summary>
    public sealed class SoftwareActivationModel
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftwareActivationModel"/> class.
        /// </summary>
        public SoftwareActivationModel()
        {
            // Update the CPU ID
            this.CpuId = SoftwareActivationModel.GetCpuId();

            // Splitting on '-' gives one entry per group. ActivateSoftware and DeactivateSoftware
            // read entries 0 to 3, so a stored key with fewer than four groups makes them throw
            // ArgumentOutOfRangeException.
            this.ActivationKey = new ObservableCollection<string>(Settings.Default.ActivationKey.Split('-'));
            this.Address = Settings.Default.LicenseAddress;
            this.City = Settings.Default.LicenseCity;
            this.CompanyName = Settings.Default.LicenseCompany;
            this.Email = Settings.Default.LicenseEmail;
            this.FirstName = Settings.Default.LicenseFirstName;
            this.LastName = Settings.Default.LicenseLastName;
            this.PhoneNumber = Settings.Default.LicensePhone;
            this.StateIndex = Settings.Default.LicenseStateIndex;
            this.Zip = Settings.Default.LicenseZip;
        }
        #endregion Constructors

        #region Properties (12)

        /// <summary>
        /// Gets or sets the four parts of the activation key.
        /// </summary>
        public ObservableCollection<string> ActivationKey { get; set; }

        /// <summary>
        /// Gets a value indicating whether the software has been registered.
        /// </summary>
        public bool IsRegistered
        {
            // Recomputed on every read. It can throw LicenseException from
            // MatchLicenseToThisMachine instead of returning false.
            get { return this.CheckRegistration(); }
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        public string CompanyName { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public int StateIndex { get; set; }

        public string Zip { get; set; }

        /// <summary>
        /// Gets or sets the processor ID of this machine.
        /// </summary>
        private string CpuId { get; set; }

        #endregion Properties

        #region Methods (9)

        /// <summary>
        /// For a given string of characters, generate an Md5 hashed byte array.
        /// </summary>
        /// <param name="wordOrPhrase">The string to hash.</param>
        /// <returns>A byte array.</returns>
        private byte[] ConvertStringToMd5Hash(string wordOrPhrase)
        {
            // The service provider to handle hashing values for us
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            // Convert the string passed to it into bytes
            byte[] bytes = Encoding.Default.GetBytes(wordOrPhrase);

            // Compute hash
            return md5.ComputeHash(bytes);
        }

        /// <summary>
        /// For a given array of bytes, convert those bytes into a new
        /// string that is used to verify if the license is valid.
        /// </summary>
        /// <param name="data">The array of bytes to convert into a string.</param>
        /// <returns>A string that matches the key passed in.</returns>
        private static string ConvertHashToHexString(byte[] data)
        {
            // The string that will be returned
            StringBuilder stringBuilder = new StringBuilder();

            // Build the string to compare with the license
            foreach (string dataChar in data.Select(dataChar => dataChar.ToString("x2", CultureInfo.InvariantCulture)))
                stringBuilder.Append(dataChar);

            // Convert the StringBuilder to it's final string value
            string hashValue = stringBuilder.ToString();

            // Each byte becomes two lowercase hex digits, so the 16-byte MD5 hash gives 32
            // characters; bytes 0x0A, 0xFF give "0aff". The stored License must be in this same
            // form to compare equal.
            return hashValue;
        }

        /// <summary>
        /// Check to see if the software has been registered
        /// and whether the user can use the software's features.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the software has been registered;
        ///   otherwise, <c>false</c>.
        /// </returns>
        private bool CheckRegistration()
        {
            // When IsAlranoUser is true, the key and hash checks are skipped entirely.
            if (Utilities.GlobalFunctions.IsAlranoUser)
                return true;

            // If the key is not blank and is not the default key, check the license
            if (!string.IsNullOrEmpty(Settings.Default.ActivationKey) && Settings.Default.ActivationKey != "0000-0000-0000-0000")
            {
                // Throws LicenseException when the stored License is not the hash of the stored
                // key plus this machine's CPU ID. A license copied from another computer therefore
                // ends in an exception, not false.
                this.MatchLicenseToThisMachine();
                // The hash input is the key text followed directly by the CPU ID, encoded with
                // Encoding.Default, which follows the machine's code page. StoreLicense must build
                // the hash the same way for the two to match.
                return Settings.Default.License == ConvertHashToHexString(ConvertStringToMd5Hash(Settings.Default.ActivationKey + this.CpuId));
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Compare the stored license with the hash value created from this
        /// activation key to see if this CPU ID matches the CPU ID created 
        /// when the software was registered.
        /// </summary>
        private void MatchLicenseToThisMachine()
        {
            // Process the hash on our side, and if it returns not valid, then we have a problem!
            if (Settings.Default.License != ConvertHashToHexString(ConvertStringToMd5Hash(Settings.Default.ActivationKey + this.CpuId)))
            {
                throw new LicenseException(this.GetType(), this, "The license found is not valid for this computer");
            }
        }

        /// <summary>
        /// Return a string that contains this specific CPU ID
        /// </summary>
        /// <returns>String</returns>
        private static string GetCpuId()
        {
            // Only the first processor reported by WMI is used. With no instances, ElementAt(0)
            // throws.
            string processorid = string.Empty;

            // Used to access the CPU information
            ManagementClass managClass = new ManagementClass("win32_processor");
            // The processors of this machine
            ManagementObjectCollection managCollection = managClass.GetInstances();

            // Take the ProcessorId property of each processor
            IEnumerable<string> cpuIds = from cpuId in managCollection.Cast<ManagementObject>()
                                         select cpuId.Properties["processorID"].Value.ToString();

            // The CPU ID returned should only be sufficient to determine a match to your CPU.
            return cpuIds.ElementAt(0);
        }

        /// <summary>
        /// Activate the software using the license service.
        /// </summary>
        /// <returns>A string that represents whether the software is registered</returns>
        public string ActivateSoftware()
        {
            // Create the new license object
            Alrano.CanCom.LicenseService.WeLicense weLicense = new Alrano.CanCom.LicenseService.WeLicense();

            // Create the license key
            string licenseKey = ActivationKey[0] + '-' + ActivationKey[1] + '-' + ActivationKey[2] + '-' + ActivationKey[3];

            // Build a string containing the software version number
            string version = System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed ? System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString() : System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // The string that contains the response from the license service
            string licenseResponse = string.Empty;

            // StateIndex must lie within GlobalFunctions.States. The license is stored only when
            // the reply contains both marker phrases; any other reply, or a SOAP or network error,
            // leaves the settings unchanged.
            try
            {
                // Register the license
                licenseResponse = weLicense.RegisterLicense(licenseKey, this.CompanyName, Assembly.GetExecutingAssembly().GetName().Name, this.FirstName, this.LastName, this.PhoneNumber, version, this.Address, string.Empty, this.City, Utilities.GlobalFunctions.States.ElementAt(this.StateIndex), this.Zip, this.Email);

                // If the license service returns an approval...
                if (licenseResponse.Contains("License activated for") && licenseResponse.Contains("activations remain"))
                {
                    // Store the license
                    this.StoreLicense(licenseKey);
                }
                else
                {
                    // The license service didn't return an approval
                    System.Windows.MessageBox.Show(licenseResponse, Resources.licenseException, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (SoapException soapException)
            {
                System.Windows.MessageBox.Show(soapException.Message);
            }
            catch (WebException webException)
            {
                System.Windows.MessageBox.Show(webException.Message);
            }

            // Return the license service message
            return licenseResponse;
        }

        /// <summary>
        /// Deactivate the software using the license service.
        /// </summary>
        /// <returns>A string that represents whether the software is unregistered</returns>
        public string DeactivateSoftware()
        {
            // Create the new license object
            Alrano.CanCom.LicenseService.WeLicense weLicense = new Alrano.CanCom.LicenseService.WeLicense();

            // Create the license key
            string licenseKey = ActivationKey[0] + '-' + ActivationKey[1] + '-' + ActivationKey[2] + '-' + ActivationKey[3];

            // The string that contains the response from the license service
            string licenseResponse = string.Empty;

            // A SOAP or network error leaves the response empty, so the check below fails and the
            // stored key is kept. On a matching reply, the key is reset to the one
            // CheckRegistration treats as unregistered.
            try
            {
                // Attempt to unregister the license
                licenseResponse = weLicense.UnregisterLicense(licenseKey);
            }
            catch (SoapException soapException)
            {
                System.Windows.MessageBox.Show(soapException.Message);
            }
            catch (WebException webException)
            {
                System.Windows.MessageBox.Show(webException.Message);
            }

            // If the license service returns and approval...
            if (licenseResponse.Contains("License activation for") && licenseResponse.Contains("activations remain"))
                // Empty the stored license
                this.StoreLicense("0000-0000-0000-0000");
            else
                // The license service didn't return an approval
                System.Windows.MessageBox.Show(licenseResponse, Resources.licenseException, MessageBoxButton.OK, MessageBoxImage.Asterisk);

            // Return the license service message
            return licenseResponse;
        }

        /// <summary>
        /// Store the license information in the settings file.
        /// Save the new license key and information to the Settings class.
        /// These Settings values will remain in the Settings file and reload when the software is opened.
        /// Create the MD5 hash using the key entered and the CPU Id, and store it in the settings file.
        /// </summary>
        /// <param name="key">The license key.</param>
        private void StoreLicense(string key)
        {
            // Save the new license key to the Settings class.
            // These Settings values will remain in the Settings file and reload when the software is opened.
            Settings.Default.ActivationKey = key;
            // The constructor reloads these values on the next start.
            Settings.Default.LicenseAddress = this.Address;
            Settings.Default.LicenseCity = this.City;
            Settings.Default.LicenseCompany = this.CompanyName;
            Settings.Default.LicenseEmail = this.Email;
            Settings.Default.LicenseFirstName = this.FirstName;
            Settings.Default.LicenseLastName = this.LastName;
            Settings.Default.LicensePhone = this.PhoneNumber;
            Settings.Default.LicenseStateIndex = this.StateIndex;
            Settings.Default.LicenseZip = this.Zip;

            // Create the MD5 hash using the key entered and the CPU Id.
            // Store this MD5 hash in the settings file.
            // This will be used to compare activation keys next time the software is opened.
            Settings.Default.License = ConvertHashToHexString(this.ConvertStringToMd5Hash(key + this.CpuId));

            // Without Save, the new key and hash last only for this run.
            Settings.Default.Save();
        }

        #endregion Methods
    }
}
