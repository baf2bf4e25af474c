namespace Alrano.Core.Model
{
    /// <summary>
    /// Name, maker, copyright and version of the running program.
    /// </summary>
    public static class ApplicationData
    {
        /// <summary>
        /// Each property reads StatusBarData afresh, so nothing is cached, and a missing assembly
        /// attribute throws here too.
        /// </summary>
        public static string ApplicationName
        {
            get { return StatusBarData.ApplicationName; }
        }

        public static string CompanyName
        {
            get { return StatusBarData.CompanyName; }
        }

        public static string Copyright
        {
            get { return StatusBarData.Copyright; }
        }

        public static string Version
        {
            get { return StatusBarData.Version; }
        }
    }
}
