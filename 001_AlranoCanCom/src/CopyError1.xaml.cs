/*
 * Simple message window that centers itself through CenterOnCorrectScreen when constructed and
 * closes when its OK button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.Infrastructure;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for CopyError1.xaml
    /// </summary>
    public partial class CopyError1 : Window
    {
        public CopyError1()
        {
            InitializeComponent();

            CenterOnCorrectScreen.CenterOnWindow(this);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
