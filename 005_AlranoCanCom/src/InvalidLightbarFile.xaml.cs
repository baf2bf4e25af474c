/*
 * Dialog that reports an invalid lightbar file; it centers itself through the shared helper when
 * built and closes when OK is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.Infrastructure;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for InvalidLightbarFile.xaml
    /// </summary>
    public partial class InvalidLightbarFile : Window
    {
        public InvalidLightbarFile()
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
