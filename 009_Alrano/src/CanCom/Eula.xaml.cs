using System.Windows;

namespace Alrano.CanCom
{
    /// <summary>
    /// The licence agreement: Accept gives true, Decline false. Shown for reading only after
    /// HideAgreementButtons.
    /// </summary>
    public partial class Eula : Window
    {
        public Eula()
        {
            InitializeComponent();
        }

        public void HideAgreementButtons()
        {
            stackPanelAgreementButtons.Visibility = Visibility.Collapsed;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnDecline_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
