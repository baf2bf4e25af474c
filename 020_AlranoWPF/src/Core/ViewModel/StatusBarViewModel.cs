using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows.Media;
using Alrano.Core.Model;

namespace Alrano.Core.ViewModel
{
    /// <summary>
    ///	<para>
    ///	Description: Status Bar viewModel
    ///	</para>
    /// </summary>
    public class StatusBarViewModel : ViewModelBase
    {
        private Brush _textForeground = Brushes.Black;

        private readonly StatusBarData _statusBarData;

        /// <summary>
        /// Gets or sets the additional info.
        /// </summary>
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
                // HasAdditionalInfo is derived from AdditionalInfo, so it is notified here as
                // well.
                OnPropertyChanged("HasAdditionalInfo");
            }
        }

        /// <summary>
        /// Gets the application name.
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                return string.Format("{0} {1}", StatusBarData.ApplicationName, StatusBarData.Version);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [has additional information].
        /// </summary>
        public bool HasAdditionalInfo
        {
            get
            {
                if (!string.IsNullOrEmpty(_statusBarData.AdditionalInfo))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets or sets the progress bar value.
        /// </summary>
        public double ProgressBarValue
        {
            get
            {
                return _statusBarData.ProgressBarValue;
            }

            set
            {
                if (value == _statusBarData.ProgressBarValue)
                {
                    return;
                }

                _statusBarData.ProgressBarValue = value;
                OnPropertyChanged("ProgressBarValue");
            }
        }

        /// <summary>
        /// Gets or sets the progress bar maximum.
        /// </summary>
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

        /// <summary>
        /// Gets or sets the status bar text.
        /// </summary>
        public string StatusBarText
        {
            get
            {
                return _statusBarData.StatusText;
            }

            // With no equality check, setting the same text still raises a change, which lets a
            // repeated message refresh the display.
            set
            {
                _statusBarData.StatusText = value;
                OnPropertyChanged("StatusBarText");
            }
        }

        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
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

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusBarViewModel"/> class.
        /// </summary>
        /// <param name="statusBarInfo">The status bar information.</param>
        public StatusBarViewModel(StatusBarData statusBarInfo)
        {
            _statusBarData = statusBarInfo;
            DisplayName = Alrano.WPF.Properties.Resources.StatusBarViewModel_DisplayName;
        }

        /// <summary>
        /// Updates the status bar.
        /// </summary>
        public void UpdateStatusBar(string message)
        {
            TextForeground = Brushes.Black;
            StatusBarText = message;
            // Clearing AdditionalInfo hides any detail left over from a previous error.
            AdditionalInfo = string.Empty;
        }

        /// <summary>
        /// Updates the status bar.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="additionalInfo">The additional information.</param>
        public void UpdateStatusBar(string message, string additionalInfo)
        {
            TextForeground = Brushes.Black;
            StatusBarText = message;

            StringBuilder builder = new StringBuilder();

            builder.AppendLine(message);
            builder.Append(additionalInfo);

            AdditionalInfo = builder.ToString();
        }

        /// <summary>
        /// Updates the status bar.
        /// </summary>
        /// <param name="ex">The ex.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Needs to catch general exception."),
        SuppressMessage("Microsoft.Design", "CA2200:RethrowToPreserveStackDetails", Justification = "Ignore for calesare and lambda expressions."),
        SuppressMessage("Microsoft.Design", "CA1062: Validate arguments of public methods.", Justification = "Null values cannot be used.")]
        public void UpdateStatusBar(Exception ex)
        {
            if (ex == null)
            {
                return;
            }

            StatusBarText = ex.Message;
            TextForeground = Brushes.Red;

            // AdditionalInfo shows the message and, when present, the inner exception's message on
            // the next line; only one level of inner exception is shown.
            if (ex.InnerException != null)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(ex.Message.ToString());
                builder.Append(ex.InnerException.Message.ToString());
                AdditionalInfo = builder.ToString();
            }
            else
            {
                AdditionalInfo = ex.Message;
            }
        }

        /// <summary>
        /// Updates the status bar.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="ex">An exception to report in the status bar.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Needs to catch general exception."),
        SuppressMessage("Microsoft.Design", "CA2200:RethrowToPreserveStackDetails", Justification = "Ignore for calesare and lambda expressions.")]
        public void UpdateStatusBar(string message, Exception ex)
        {
            // The message is shown even when ex is null; in that case the text colour is left as
            // it was.
            StatusBarText = message;
            AdditionalInfo = message;

            if (ex == null)
            {
                return;
            }

            TextForeground = Brushes.Red;
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(message);
            builder.Append(ex.Message.ToString());
            AdditionalInfo = builder.ToString();
        }
    }
}
