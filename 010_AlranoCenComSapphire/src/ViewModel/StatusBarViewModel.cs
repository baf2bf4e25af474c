/*
 * Presents a StatusBarData object to the status bar view, forwarding each property to it and
 * raising PropertyChanged only when a value actually changes. The UpdateStatusBar overloads set
 * the text, detail text and colour together. Plain messages use black and exceptions use red, and
 * the detail text repeats the message with any extra line appended.
 */
namespace Alrano.CenCom.Sapphire.ViewModel
{
    #region Using Statements

    using System;
    using System.Text;
    using System.Windows.Threading;
    using Alrano.CenCom.Sapphire.Model;
    using Alrano.CenCom.Sapphire.Properties;
    using System.Windows.Media;

    #endregion Using Statements

    /// <summary>
    /// Handles the statues bar.
    /// </summary>
    public class StatusBarViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Holds the status text, detail text and progress values; only the text colour is kept in
        /// this class.
        /// </summary>
        private readonly StatusBarData _statusBarData;
        private Brush _textForeground = Brushes.Black;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the StatusBarViewModel class.
        /// </summary>
        /// <param name="statusBarInfo">Data for the status bar.</param>
        public StatusBarViewModel(StatusBarData statusBarInfo)
        {
            // The data object is stored as given, and every forwarded property reads and writes
            // it.
            _statusBarData = statusBarInfo;
            this.DisplayName = Strings.StatusBarViewModel_DisplayName;
        }

        #endregion Public Constructors

        #region Public Properties

        public string AdditionalInfo
        {
            get
            {
                return _statusBarData.AdditionalInfo;
            }

            set
            {
                if (value == _statusBarData.AdditionalInfo)
                {
                    return;
                }

                _statusBarData.AdditionalInfo = value;
                OnPropertyChanged("AdditionalInfo");
                // HasAdditionalInfo is derived from this text, so it is announced along with it.
                OnPropertyChanged("HasAdditionalInfo");
            }
        }

        public static string ApplicationName
        {
            get
            {
                return StatusBarData.ApplicationName;
            }
        }

        public bool HasAdditionalInfo
        {
            get
            {
                // False for both null and empty detail text.
                return !string.IsNullOrEmpty(_statusBarData.AdditionalInfo);
            }
        }

        public double ProgressBarValue
        {
            get
            {
                return _statusBarData.ProgressBarValue;
            }

            set
            {
                // Exact double comparison: only an identical value skips the notification.
                if (value == _statusBarData.ProgressBarValue)
                {
                    return;
                }

                _statusBarData.ProgressBarValue = value;
                OnPropertyChanged("ProgressBarValue");
            }
        }

        public double ProgressBarMaximum
        {
            get
            {
                return _statusBarData.ProgressBarMaximum;
            }

            set
            {
                if (value == _statusBarData.ProgressBarMaximum)
                {
                    return;
                }

                _statusBarData.ProgressBarMaximum = value;
                OnPropertyChanged("ProgressBarMaximum");
            }
        }

        public string StatusBarText
        {
            get
            {
                return _statusBarData.StatusText;
            }

            set
            {
                if (value == _statusBarData.StatusText)
                {
                    return;
                }

                _statusBarData.StatusText = value;
                OnPropertyChanged("StatusBarText");
            }
        }

        public Brush TextForeground
        {
            get
            {
                return _textForeground;
            }

            set
            {
                if (value == _textForeground)
                {
                    return;
                }

                _textForeground = value;
                OnPropertyChanged("TextForeground");
            }
        }

        #endregion Public Properties

        #region Public Methods

        public void UpdateStatusBar(string message)
        {
            // Resets the colour to black and clears the detail text, so HasAdditionalInfo becomes
            // false.
            TextForeground = Brushes.Black;
            StatusBarText = message;
            AdditionalInfo = string.Empty;
        }

        /// <summary>
        /// Updates the status bar with the info.
        /// </summary>
        /// <param name="message">Status message</param>
        /// <param name="additionalInfo">Some extra info</param>
        public void UpdateStatusBar(string message, string additionalInfo)
        {
            TextForeground = Brushes.Black;
            StatusBarText = message;

            // The detail text is the message, a line break, then the extra info; for message
            // "Saved" and info "3 items" it shows those on two lines.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(message);
            sb.Append(additionalInfo);
            AdditionalInfo = sb.ToString();
        }

        /// <summary>
        /// Updates the status bar
        /// </summary>
        /// <param name="ex">The exception that takes place.</param>
        public void UpdateStatusBar(Exception ex)
        {
            // A null exception leaves the status bar untouched.
            if (ex == null)
            {
                return;
            }

            StatusBarText = ex.Message;
            TextForeground = Brushes.Red;
            // With an inner exception, the detail text shows the outer and inner messages on two
            // lines; otherwise it repeats only the outer message.
            if (ex.InnerException != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(ex.Message.ToString());
                sb.Append(ex.InnerException.Message.ToString());
                AdditionalInfo = sb.ToString();
            }
            else
            {
                AdditionalInfo = ex.Message;
            }
        }

        /// <summary>
        /// Updates the status bar
        /// </summary>
        /// <param name="message">Status message</param>
        /// <param name="ex">The exception that takes place.</param>
        public void UpdateStatusBar(string message, Exception ex)
        {
            // Text and detail are set before the null check, so a null exception still shows the
            // message but keeps the current colour.
            StatusBarText = message;
            AdditionalInfo = message;

            if (ex == null)
            {
                return;
            }

            TextForeground = Brushes.Red;

            // The detail text becomes the message and the exception's message on separate lines.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(message);
            sb.Append(ex.Message.ToString());
            AdditionalInfo = sb.ToString();
        }

        #endregion Public Methods
    }
}
