namespace Alrano.IO.Enums
{
    /// <summary>
    /// Enumeration of the available voltage power modes
    /// </summary>
    public enum PowerMode
    {
        /// <summary>
        /// Sentinel value
        /// </summary>
        None,
        /// <summary>
        /// Full 12V Power
        /// </summary>
        High,
        /// <summary>
        /// Limited 6V Power
        /// </summary>
        Low,
        Hi = High,
        Lo = Low,
        CoreLowPower = Low,
        LowPower = Low,
        Off = None,
        Disabled = None,
        NoChange = None,
        Normal = None
    } // end Powermode
} // end Alrano.IO.Enums namespace
