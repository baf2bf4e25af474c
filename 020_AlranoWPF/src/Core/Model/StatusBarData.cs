using System;
using System.Reflection;
using System.Deployment.Application;
namespace Alrano.Core.Model
{
    /// <summary>
    /// Holds status-bar text and progress; the application details are static and read from the
    /// entry assembly (the program) on every access.
    /// </summary>
    public class StatusBarData
    {
        public string AdditionalInfo { get; set; }
        public static string ApplicationName
        {
            // The cast and .Title follow GetCustomAttribute directly, so an entry assembly without
            // this attribute throws here instead of yielding null.
            get { return ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyTitleAttribute))).Title; }
        }
        public static string CompanyName
        {
            get { return ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyCompanyAttribute))).Company; }
        }
        public static string Copyright
        {
            get { return ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyCopyrightAttribute))).Copyright; }
        }
        public double ProgressBarValue { get; set; }
        public double ProgressBarMaximum { get; set; }
        public string StatusText { get; set; }
        public static string Version
        {
            get
            {
                // Under ClickOnce the deployment version is reported, which can differ from the
                // assembly version.
                if (ApplicationDeployment.IsNetworkDeployed)
                    return ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
                return Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }
        /// <summary>
        /// Delegates so that both constructors start with empty strings rather than null.
        /// </summary>
        public StatusBarData() : this(string.Empty, string.Empty) { }
        public StatusBarData(string statusText, string additionalInfo)
        {
            AdditionalInfo = additionalInfo;
            StatusText = statusText;
            // With a maximum of 100, the value reads as a percentage: 40 fills two-fifths of the
            // bar.
            ProgressBarMaximum = 100;
            ProgressBarValue = 0;
        }
    }
}
