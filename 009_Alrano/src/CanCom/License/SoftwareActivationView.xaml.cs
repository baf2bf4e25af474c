using System.Windows;

namespace Alrano.CanCom.License
{
    /// <summary>
    /// Registration window: the customer details and the four key parts, with the activate and
    /// deactivate commands of its SoftwareActivationViewModel.
    /// </summary>
    public partial class SoftwareActivationView : Window
    {
        public SoftwareActivationView()
        {
            InitializeComponent();
        }
    }
}
