using System;
using System.Windows.Input;
using System.Windows.Media;
using Alrano.Core.ViewModel;
using Alrano.WPF;

namespace Alrano.Updater.ClickOnce.ViewModel {
   public sealed class UpdaterViewModel : ViewModelBase {
      private ImageSource _applicationIcon;
      private string _applicationName;
      private ICommand _cancelButtonClickedCommand;
      private long _downloadedBytes;
      private double _downloadedMegabytes;
      private double _percentageDownloaded;
      private string _title;
      private double _totalMegabytes;
      private long _totalSizeBytes;
      private string _updateSource;

      public UpdaterViewModel(string applicationName, string updateSource, ImageSource applicationIcon) {
         this.ApplicationName = applicationName;
         this.UpdateSource = updateSource;
         this.ApplicationIcon = applicationIcon;
      }

      /// <summary>
      ///    Occurs when the cancel button, to stop the update, is clicked.
      /// </summary>
      public event EventHandler<EventArgs> CancelClicked;

      /// <summary>
      ///    Gets or sets the application icon to display to the user for updating.
      /// </summary>
      public ImageSource ApplicationIcon {
         get { return _applicationIcon; }
         set {
            _applicationIcon = value;
            OnPropertyChanged("ApplicationIcon");
         }
      }

      /// <summary>
      ///    The name of the application that will be updated.
      /// </summary>
      public string ApplicationName {
         get { return _applicationName; }
         set {
            _applicationName = value;
            this.Title = value;
            OnPropertyChanged("ApplicationName");
         }
      }

      /// <summary>
      ///    Gets the command that will be performed when the cancel button is clicked.
      /// </summary>
      public ICommand CancelButtonClickedCommand {
         get {
            if(_cancelButtonClickedCommand == null) {
               _cancelButtonClickedCommand = new RelayCommand(
                  param => {
                     // Empty EventArgs.  Window should close sometime after this call.
                     CancelClicked?.Invoke(this, EventArgs.Empty);
                  });
            }

            return _cancelButtonClickedCommand;
         }
      }

      /// <summary>
      ///    Gets or sets the current number of bytes that have been downloaded.
      /// </summary>
      /// <remarks>Setting this property will update the download percentage and megabyte properties.</remarks>
      public long DownloadedBytes {
         get { return _downloadedBytes; }
         set {
            _downloadedBytes = value;

            // An unknown total (0 or less) shows 0 percent; overshoot is capped at 100. e.g.
            // 25,000,000 of 50,000,000 bytes gives 50.
            if(TotalSizeBytes > 0) {
               if(value > TotalSizeBytes) {
                  PercentageDownloaded = 100;
               } else {
                  PercentageDownloaded = (double) value/TotalSizeBytes*100;
               }
            } else {
               PercentageDownloaded = 0;
            }

            // Decimal megabytes: 12,345,678 bytes gives 12.3 after rounding.
            DownloadedMegabytes = value/1000000.0;

            OnPropertyChanged("DownloadedBytes");
         }
      }

      /// <summary>
      ///    Gets the current file size that has been downloaded in megabytes.
      /// </summary>
      public double DownloadedMegabytes {
         get { return _downloadedMegabytes; }
         private set {
            _downloadedMegabytes = Math.Round(value, 1);
            OnPropertyChanged("DownloadedMegabytes");
         }
      }

      /// <summary>
      ///    Gets the percentage of the download that has been performed. 0-100.
      /// </summary>
      public double PercentageDownloaded {
         get { return _percentageDownloaded; }
         set {
            _percentageDownloaded = value;
            OnPropertyChanged("PercentageDownloaded");
         }
      }

      /// <summary>
      ///    Gets the text to show in the window title bar.
      /// </summary>
      public string Title {
         get { return _title; }
         private set {
            // Prefix added here; setting "Calc" gives "Updating Calc".
            _title = "Updating " + value;
            OnPropertyChanged("Title");
         }
      }

      /// <summary>
      ///    Gets the total file size to download in megabytes.
      /// </summary>
      public double TotalMegabytes {
         get { return _totalMegabytes; }
         private set {
            _totalMegabytes = Math.Round(value, 1);
            OnPropertyChanged("TotalMegabytes");
         }
      }

      /// <summary>
      ///    Gets or sets the total file size to download in bytes.
      /// </summary>
      /// <remarks>Setting this property will update the <see cref="TotalMegabytes"/> property value.</remarks>
      public long TotalSizeBytes {
         get { return _totalSizeBytes; }
         set {
            _totalSizeBytes = value;
            // Set the total before downloaded bytes, since the percentage is computed only in
            // DownloadedBytes.
            this.TotalMegabytes = value/1000000.0;
            OnPropertyChanged("TotalSizeBytes");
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

      protected override void Dispose(bool disposing) {
         base.Dispose(disposing);
         if(disposing) {
            CancelClicked = null;
         }
      }
   }
}
