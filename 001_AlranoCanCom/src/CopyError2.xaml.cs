/*
 * Code-behind for a simple dialog window that centers itself through CenterOnCorrectScreen after
 * its XAML content is built, and closes when OK is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.Infrastructure;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for CopyError2.xaml
    /// </summary>
    public partial class CopyError2
    {
        public CopyError2()
        {
            InitializeComponent();
            CenterOnCorrectScreen.CenterOnWindow(this);
        }

        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
