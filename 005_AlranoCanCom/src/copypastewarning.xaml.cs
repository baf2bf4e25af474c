/*
 * A modal confirmation window. OK sets DialogResult to true and Cancel sets it to false, which
 * closes a window opened with ShowDialog and returns that value to the caller.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.Infrastructure;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for CopyPasteWarning.xaml
    /// </summary>
    public partial class CopyPasteWarning : Window
    {

        public CopyPasteWarning()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the window's size is known before it is
            // positioned.
            CenterOnCorrectScreen.CenterOnWindow(this);

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult throws if the window was not opened with ShowDialog.
            this.DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
