using System.Windows;
using Alrano.Updater.ClickOnce.ViewModel;

namespace Alrano.Updater.ClickOnce.View {
   /// <summary>
   ///    Asks whether to download the available update.
   /// </summary>
   public partial class UpdateAvailableView : Window {
      public UpdateAvailableView(UpdateAvailableViewModel viewModel) {
         InitializeComponent();
         DataContext = viewModel;
      }
   }
}
