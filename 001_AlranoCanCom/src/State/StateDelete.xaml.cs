using System.Windows;

namespace Alrano.CanCom.State
{
    /// <summary>
    /// Interaction logic for StateDelete.xaml
    /// </summary>
    public partial class StateDelete : Window
    {
        public StateDelete()
        {
            InitializeComponent();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // Yes confirms the delete; No (IsCancel) leaves DialogResult false.
            DialogResult = true;
        }
    }
}
