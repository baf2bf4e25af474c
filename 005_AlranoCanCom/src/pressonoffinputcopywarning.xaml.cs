/*
 * A modal confirmation window centered by CenterOnCorrectScreen. OK returns true from ShowDialog
 * and Cancel returns false; either one closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.Infrastructure;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for PressOnOffInputCopyWarning.xaml
    /// </summary>
    public partial class PressOnOffInputCopyWarning : Window
    {

        public PressOnOffInputCopyWarning()
        {
            InitializeComponent();
            CenterOnCorrectScreen.CenterOnWindow(this);

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Setting DialogResult closes the window, so no explicit Close call is needed.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
