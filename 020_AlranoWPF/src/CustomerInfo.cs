namespace Alrano.WPF
{
    /// <summary>
    /// Customer details stored with a configuration. BillingAddress is always present.
    /// </summary>
    public class CustomerInfo
    {
        private readonly Address _billingAddress = new Address();

        public Address BillingAddress
        {
            get { return _billingAddress; }
        }

        public string EmailAddress { get; set; }

        public string PhoneNumber { get; set; }

        public string PhoneNumberExtension { get; set; }
    }

    /// <summary>
    /// Name part of a customer's address.
    /// </summary>
    public class Address
    {
        public string CompanyName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
