// Stand-in for the licence web service (WeLicense) the CanCom program registers its key with.
// The service is outside this tree: every request is refused, so no licence is ever stored.
using System;
using System.ComponentModel;

namespace Alrano.CanCom.LicenseService
{
    public partial class WeLicense
    {
        private const string Refused = "The licence service is not available here: the request was refused.";

        public string RegisterLicense(string licenseKey, string companyName, string product, string firstName, string lastName,
            string phoneNumber, string version, string address1, string address2, string city, string state, string zip, string email)
        {
            return Refused;
        }

        public string UnregisterLicense(string licenseKey)
        {
            return Refused;
        }

        public string UpdateVersion(string licenseKey, string version)
        {
            return Refused;
        }
    }

    public partial class UpdateVersionCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal UpdateVersionCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public partial class GetVersionCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetVersionCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public partial class RegisterLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal RegisterLicenseCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public partial class GetLicenseKeyCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetLicenseKeyCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public partial class UnregisterLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal UnregisterLicenseCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public partial class DeactivateLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal DeactivateLicenseCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }

    public partial class ActivateLicenseCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal ActivateLicenseCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }
}
