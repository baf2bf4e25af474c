/*
 * Message window whose code-behind only closes it when OK is clicked; closing sets no
 * DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.Infrastructure;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for FileSignatureDoesNotMatch.xaml
    /// </summary>
    public partial class FileSignatureDoesNotMatch : Window
    {
        public FileSignatureDoesNotMatch()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
