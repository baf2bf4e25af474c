/*
 * Error window that centres itself through CenterOnCorrectScreen after its XAML is loaded and
 * closes when OK is clicked.
 */
using System.Windows;
using Alrano.Infrastructure;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for LightbarCountError.xaml
    /// </summary>
    public partial class LampCountError : Window
    {
        public LampCountError()
        {
            this.InitializeComponent();
            CenterOnCorrectScreen.CenterOnWindow(this);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
