using Alrano.Controllers;
using Alrano.ControlHeads;
using Alrano.CenCom.Sapphire.Properties;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// Acts as the ViewModel (i.e. the gathering of business logic) for the associated WelcomeView.
    /// </summary>
    public class WelcomeViewModel : ViewModelBase
    {
        #region Private members
        
        /// <summary>
        /// This starts as true, so the option is on until the user clears it.
        /// </summary>
        private bool _includeDefaultLightbar = true;

        #endregion

        #region Properties

        public bool IncludeDefaultLightbar
        {
            get { return _includeDefaultLightbar; }
            set
            {
                // Returning on an equal value avoids raising PropertyChanged when nothing changed.
                if (value == _includeDefaultLightbar)
                    return;

                _includeDefaultLightbar = value;
                OnPropertyChanged("IncludeDefaultLightbar");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs a new instance of the WelcomeViewModel class.
        /// </summary>
        public WelcomeViewModel()
        {
            base.DisplayName = Strings.WelcomeViewModel_DisplayName;
        }

        #endregion
    }
}
