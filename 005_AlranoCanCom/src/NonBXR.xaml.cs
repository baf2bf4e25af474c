/*
 * Notice window that centers itself via CenterOnCorrectScreen when created and closes on OK.
 */
using System.Windows;
using Alrano.Infrastructure;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for NonBXR.xaml
    /// </summary>
    public partial class NonBXR : Window
    {
        public NonBXR()
        {
            this.InitializeComponent();
            CenterOnCorrectScreen.CenterOnWindow(this);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
