namespace Alrano.CenCom.Sapphire.ViewModel
{
    using Alrano.CenCom.Sapphire.Properties;
    using Alrano.Infrastructure;
    using Alrano.Core.ViewModel;
    using Alrano.WPF;

    #region ViewModel: WelcomeViewModel

    /// <summary>
    /// View model for the welcome screen; its only behaviour is opening context help on a chosen
    /// tab.
    /// </summary>
    public class WelcomeViewModel : ViewModelBase
    {
        #region Public Commands

        /// <summary>
        /// Gets the launch context sensitive help command.
        /// </summary>
        private System.Windows.Input.ICommand _launchContextSensitiveHelpCommand;
        public System.Windows.Input.ICommand LaunchContextSensitiveHelpCommand
        {
            get
            {
                // Created once on first read and reused, so bindings always get the same command
                // instance.
                if (_launchContextSensitiveHelpCommand == null)
                {
                    _launchContextSensitiveHelpCommand = new RelayCommand(param => this.LaunchContextSensitiveHelpCommandExecuted(param));
                }
                return _launchContextSensitiveHelpCommand;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The display name comes from localized resources, so it follows the UI culture.
        /// </summary>
        public WelcomeViewModel()
        {
            base.DisplayName = Strings.WelcomeViewModel_DisplayName;
        }
        #endregion

        #region Private helpers

        /// <summary>
        /// Opens the context sensitive help window along with the selected tab.
        /// </summary>
        /// <param name="param">Contains the name of the tab that will be selected on open</param>
        private void LaunchContextSensitiveHelpCommandExecuted(object param)
        {
            // Default tab used when the parameter is null or not a string.
            string selectedTab = "Getting Started";

            if (param is string)
            {
                selectedTab = (string)param;
            }

            Help.LaunchContextSensitiveHelp(selectedTab);
        }

        #endregion
    }
    
    #endregion
}
