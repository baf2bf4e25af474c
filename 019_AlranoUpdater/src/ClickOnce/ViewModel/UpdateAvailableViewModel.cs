using System;
using System.Windows.Input;
using Alrano.Core.ViewModel;
using Alrano.WPF;

namespace Alrano.Updater.ClickOnce.ViewModel {
   public sealed class UpdateAvailableViewModel : ViewModelBase {
      private string _applicationName;
      private string _downloadMessage;
      private ICommand _okButtonClickedCommand;
      private ICommand _skipButtonClickedCommand;
      private string _updateSource;

      public UpdateAvailableViewModel(string applicationName, string updateSource) {
         this.ApplicationName = applicationName;
         this.UpdateSource = updateSource;
      }

      /// <summary>
      ///    Occurs when the OK button, to perform the update, is clicked.
      /// </summary>
      public event EventHandler<EventArgs> OkButtonClicked;

      /// <summary>
      ///    Occurs when the Skip button, which will skip the update, is clicked.
      /// </summary>
      public event EventHandler<EventArgs> SkipButtonClicked;

      /// <summary>
      ///    The name of the application that will be updated.
      /// </summary>
      public string ApplicationName {
         get { return _applicationName; }
         set {
            _applicationName = value;
            // The download message is rebuilt from the name, so it always names the current
            // application.
            this.DownloadMessage = value;
            OnPropertyChanged("ApplicationName");
         }
      }

      /// <summary>
      ///    Gets the download message string formatted with <see cref="ApplicationName"/>.
      /// </summary>
      public string DownloadMessage {
         get { return _downloadMessage; }
         // The value passed is the application name, not the finished message.
         private set {
            _downloadMessage =
               $"A new version of {value} is available. Do you want to {Environment.NewLine}" +
               "download it now?";
            OnPropertyChanged("DownloadMessage");
         }
      }

      public ICommand OkButtonClickedCommand {
         get {
            if(_okButtonClickedCommand == null) {
               _okButtonClickedCommand = new RelayCommand(
                  param => {
                     // Empty EventArgs.  Window should close sometime after this call.
                     OkButtonClicked?.Invoke(this, EventArgs.Empty);
                  });
            }

            return _okButtonClickedCommand;
         }
      }

      public ICommand SkipButtonClickedCommand {
         get {
            if(_skipButtonClickedCommand == null) {
               _skipButtonClickedCommand = new RelayCommand(
                  param => {
                     // Empty EventArgs.  Window should close sometime after this call.
                     SkipButtonClicked?.Invoke(this, EventArgs.Empty);
                  });
            }

            return _skipButtonClickedCommand;
         }
      }

      /// <summary>
      ///    The presumed location of where the update is being downloaded from, so it can be shown
      ///    to the user. [Network share, Garage PC, F Drive, etc.]
      /// </summary>
      public string UpdateSource {
         get { return _updateSource; }
         set {
            _updateSource = value;
            OnPropertyChanged("UpdateSource");
         }
      }

      /// <summary>
      /// Clearing the events drops subscribers so the dialog does not keep them alive.
      /// </summary>
      protected override void Dispose(bool disposing) {
         base.Dispose(disposing);
         if(disposing) {
            OkButtonClicked = null;
            SkipButtonClicked = null;
         }
      }
   }
}
