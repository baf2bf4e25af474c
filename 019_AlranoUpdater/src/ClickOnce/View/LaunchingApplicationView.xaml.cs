using System.Windows;

namespace Alrano.Updater.ClickOnce.View {
   /// <summary>
   ///    Shown while the update check runs; closing it abandons the launch.
   /// </summary>
   public partial class LaunchingApplicationView : Window {
      public LaunchingApplicationView() {
         InitializeComponent();
      }
   }
}
