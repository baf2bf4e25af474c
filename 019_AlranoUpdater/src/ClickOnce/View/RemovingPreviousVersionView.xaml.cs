using System.Windows;

namespace Alrano.Updater.ClickOnce.View {
   /// <summary>
   ///    Shown while the previous version is uninstalled.
   /// </summary>
   public partial class RemovingPreviousVersionView : Window {
      public RemovingPreviousVersionView() {
         InitializeComponent();
      }
   }
}
