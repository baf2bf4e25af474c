using System.Windows;
using Alrano.Updater.ClickOnce.ViewModel;

namespace Alrano.Updater.ClickOnce.View {
   /// <summary>
   ///    Shows the download progress of the update.
   /// </summary>
   public partial class UpdaterView : Window {
      public UpdaterView(UpdaterViewModel viewModel) {
         InitializeComponent();
         DataContext = viewModel;
      }
   }
}
