using System.Windows;
using Alrano.LightbarDesigner.ViewModels;

namespace Alrano.LightbarDesigner.Views
{
    /// <summary>
    /// Interaction logic for DesignLightbarWindow.xaml
    /// </summary>
    public partial class DesignLightbarWindow : Window
    {
        public DesignLightbarWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ((DesignLightbarViewModel)DataContext).ChooseLightbar();
            Close();
        }
    }
}
