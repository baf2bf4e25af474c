using System.Windows;

namespace Alrano.CanCom
{
    /// <summary>
    /// Asks before the settings are restored: Yes gives DialogResult true.
    /// </summary>
    public partial class ConfirmRestore : Window
    {
        public ConfirmRestore()
        {
            InitializeComponent();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
