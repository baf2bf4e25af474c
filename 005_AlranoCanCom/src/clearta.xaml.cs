/*
 * Yes/No confirmation window centered with CenterOnCorrectScreen; setting DialogResult closes it
 * when shown with ShowDialog and makes ShowDialog return true or false.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.Infrastructure;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for ClearTA.xaml
    /// </summary>
    public partial class ClearTA : Window
    {
        public ClearTA()
        {
            InitializeComponent();
            CenterOnCorrectScreen.CenterOnWindow(this);
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
