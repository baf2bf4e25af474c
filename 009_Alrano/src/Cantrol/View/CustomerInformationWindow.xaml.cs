using System.Windows;

namespace Alrano.Cantrol.View
{
    /// <summary>
    /// Edits the customer information kept in the configuration (data context: CustomerInformationViewModel).
    /// </summary>
    public partial class CustomerInformationWindow : Window
    {
        public CustomerInformationWindow()
        {
            InitializeComponent();
        }
    }
}
