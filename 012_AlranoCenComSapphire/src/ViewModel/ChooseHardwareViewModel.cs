/*
 * Holds the choices made in the hardware selection popup. The control head identifier and the
 * expansion option are written straight into the shared configuration taken from the owner. The
 * lightbar and traffic advisor options are kept only in this view model. Each setter ignores an
 * unchanged value and raises PropertyChanged otherwise.
 */
#region Namespaces

using System;
using Alrano.CenCom.Sapphire.Enums;
using Alrano.CenCom.Sapphire.Model;
using Alrano.IO.Enums;
using Alrano.Core.ViewModel;

#endregion

namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// View model for the choose hardware data entry popup.
    /// </summary>
    public class ChooseHardwareViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Shared with the owner, so changes made here are seen by every other user of the same
        /// configuration object.
        /// </summary>
        private readonly CenComConfiguration _configuration;

        private LightbarOption _lightbarOption;

        /// <summary>
        /// Starts as TrafficAdvisorOption.Yes, while _lightbarOption starts at its enum default.
        /// </summary>
        private TrafficAdvisorOption _trafficAdvisorOption = TrafficAdvisorOption.Yes;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ChooseHardwareViewModel class.
        /// </summary>
        /// <param name="owner">The owning object.</param>
        /// <exception cref="System.ArgumentNullException">owner is null.</exception>
        public ChooseHardwareViewModel(ShellWindowViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Properties.Strings.OwnerParameter);
            }

            _configuration = owner.Configuration;
            // Constructing this view model overwrites the configuration's control head identifier
            // with CH4, whatever value it held before.
            _configuration.ControlHeadIdentifier = ControlHeadIdentifier.CH4;
        }

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// Gets or sets the control head identifier.
        /// </summary>
        public ControlHeadIdentifier ControlHeadIdentifier
        {
            get 
            {
                return _configuration.ControlHeadIdentifier; 
            }

            set
            {
                if (value == _configuration.ControlHeadIdentifier)
                {
                    return;
                }

                // The configuration is updated before notification, so a handler reading
                // ControlHeadIdentifier sees the new value.
                _configuration.ControlHeadIdentifier = value;
                OnPropertyChanged("ControlHeadIdentifier");
            }
        }

        /// <summary>
        /// Gets or sets the lightbar option.
        /// </summary>
        public LightbarOption LightbarOption
        {
            get
            {
                return _lightbarOption;
            }

            set
            {
                if (value == _lightbarOption)
                {
                    return;
                }

                _lightbarOption = value;
                OnPropertyChanged("LightbarOption");
            }
        }

        /// <summary>
        /// Gets or sets the traffic advisor option.
        /// </summary>
        public TrafficAdvisorOption TrafficAdvisorOption
        {
            get
            {
                return _trafficAdvisorOption;
            }

            set
            {
                if (value == _trafficAdvisorOption)
                {
                    return;
                }

                _trafficAdvisorOption = value;
                OnPropertyChanged("TrafficAdvisorOption");
            }
        }

        /// <summary>
        /// Gets or sets the expansion option.
        /// </summary>
        public bool ExpansionOption
        {
            get
            {
                // Exposed as ExpansionOption but stored in the configuration as
                // ExpansionOutputOption.
                return _configuration.ExpansionOutputOption;
            }

            set
            {
                if (value == _configuration.ExpansionOutputOption)
                {
                    return;
                }

                _configuration.ExpansionOutputOption = value;
                OnPropertyChanged("ExpansionOption");
            }
        }

        #endregion

        #endregion
    }
}
