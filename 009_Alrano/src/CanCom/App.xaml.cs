using System;
using Alrano.Utilities;
using System.Windows;

using Alrano.CanCom.Splash;
using System.Linq;

namespace Alrano.CanCom
{
	/// <summary>
	/// Interaction logic for App.xaml.
	/// </summary>
	public partial class App : Application
	{
        /// <summary>
        /// Gets or sets the direct open path.
        /// </summary>
        /// <value>The direct open path.</value>
        public static string DirectOpenPath { get; set; }

        #region Methods
        private void App_Startup(object sender, StartupEventArgs e)
        {
            // ActivationArguments is set only when the app is launched through a deployment
            // activation, such as opening an associated file. Otherwise DirectOpenPath keeps its
            // current value.
            if (AppDomain.CurrentDomain != null && AppDomain.CurrentDomain.SetupInformation != null && AppDomain.CurrentDomain.SetupInformation.ActivationArguments != null && AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData != null && AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData.Length > 0)
            {
                // The path for the file will be the first string in the array
                string pathToOpen = string.Empty;
                pathToOpen = AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData[0];

                // Create a new Uri with the string
                Uri uri = new Uri(pathToOpen);

                // We only want the filename, so we will get the local path
                pathToOpen = uri.LocalPath;

                // This matches ".ccm" anywhere in the path, not only as the extension. Any other
                // path sets DirectOpenPath to null.
                DirectOpenPath = pathToOpen.Contains(".ccm") ? pathToOpen : null;
            }
        }
        #endregion
	}
}
