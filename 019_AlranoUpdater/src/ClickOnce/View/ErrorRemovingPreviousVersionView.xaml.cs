using System.Windows;
using Alrano.Updater.ClickOnce.ViewModel;

namespace Alrano.Updater.ClickOnce.View {
   /// <summary>
   ///    Tells the user the previous version could not be removed.
   /// </summary>
   public partial class ErrorRemovingPreviousVersionView : Window {
      public ErrorRemovingPreviousVersionView(ErrorRemovingPreviousVersionViewModel viewModel) {
         InitializeComponent();
         DataContext = viewModel;
      }
   }
}
