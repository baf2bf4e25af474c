/*
 * A window positioned through CenterOnCorrectScreen.CenterOnWindow once its XAML is loaded, which
 * closes when its OK button is clicked.
 */
using System.Windows;
using Alrano.Infrastructure;
namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for InvalidInstruction.xaml
    /// </summary>
    public partial class InvalidInstruction : Window
    {
        public InvalidInstruction()
        {
            InitializeComponent();
            CenterOnCorrectScreen.CenterOnWindow(this);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
