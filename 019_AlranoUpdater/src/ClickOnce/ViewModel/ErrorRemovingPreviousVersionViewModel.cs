/*
 * Supplies a command, created on first read and reused afterwards, that closes the window passed
 * as its parameter.
 */
using System.Windows;
using System.Windows.Input;
using Alrano.Core.ViewModel;
using Alrano.WPF;

namespace Alrano.Updater.ClickOnce.ViewModel {
   public class ErrorRemovingPreviousVersionViewModel : ViewModelBase {
      private ICommand _okButtonClickedCommand;

      public ICommand OkButtonClickedCommand {
         get {
            if (_okButtonClickedCommand == null) {
               _okButtonClickedCommand = new RelayCommand(
                  param => {
                     // A null parameter or one that is not a Window makes the command do nothing.
                     var window = param as Window;
                     window?.Close();
                  });
            }

            return _okButtonClickedCommand;
         }
      }
   }
}
