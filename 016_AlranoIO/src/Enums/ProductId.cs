namespace Alrano.IO.Enums
{
    /// <summary>
    /// Specifies enumeration of values that identify the product
    /// of the device. This is used to select device profiles
    /// configured for the controlled device.
    /// </summary>
    public enum ProductId
    {
        /// <summary>
        /// Specifies that the product identifier has not been
        /// specified for the controlled device.
        /// </summary>
        None = 0,
        /// <summary>
        /// Specifies that the product identifier has been
        /// specified as CenCom.
        /// </summary>
        CenCom = 20,
        /// <summary>
        /// Specifies that the product identifier has been
        /// specified as CenComFord.
        /// </summary>
        CeComFord = 19,
        /// <summary>
        /// Specifies that the product identifier has been
        /// specified as Cantrol.
        /// </summary>
        Cantrol = 16,
    }
}
