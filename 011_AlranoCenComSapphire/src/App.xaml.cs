/*
 * Starts the app by taking the first activation argument as a file URI, keeping its local path
 * only if it contains the app's file extension, and passing that path or an empty string to the
 * shell window, which is shown before the EULA is optionally requested.
 */
using System;
using System.Linq;
using System.Windows;


using Alrano.CenCom.Sapphire.Properties;


namespace Alrano.CenCom.Sapphire
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        /// <summary>
        /// Each null or empty step in the activation chain returns an empty string, so a plain
        /// launch opens no file.
        /// </summary>
        static string GetDirectOpenFilePath()
        {
            if (AppDomain.CurrentDomain == null)
                return string.Empty;

            if (AppDomain.CurrentDomain.SetupInformation == null)
                return string.Empty;

            if (AppDomain.CurrentDomain.SetupInformation.ActivationArguments == null)
                return string.Empty;

            if (AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData == null)
                return string.Empty;

            if (AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData.Length <= 0)
                return string.Empty;

            string filepath = string.Empty;

            filepath = AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData[0];
            // A value that is not an absolute URI makes this constructor throw.
            Uri OpenUri = new Uri(filepath);
            filepath = OpenUri.LocalPath;

            // Contains matches the extension anywhere in the path, not only at its end.
            if (!filepath.Contains(Strings.FileExtension))
                return string.Empty;

            return filepath;       
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            ShellWindow window = new ShellWindow(GetDirectOpenFilePath());

            window.Show();

            // The EULA request goes to the window only after Show has run.
            if (Settings.Default.ShowEula)
            {
                window.ShowEula(Visibility.Visible);
            }          
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }
    }
}
