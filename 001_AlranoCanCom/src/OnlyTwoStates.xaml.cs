/*
 * Plain message window with no logic beyond closing itself when its OK button is clicked.
 */
using System.Windows;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for OnlyTwoStates.xaml
    /// </summary>
    public partial class OnlyTwoStates : Window
    {
        public OnlyTwoStates()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
