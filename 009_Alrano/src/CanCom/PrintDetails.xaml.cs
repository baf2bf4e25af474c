using System.Windows;

namespace Alrano.CanCom
{
    /// <summary>
    /// The customer information page that Window1 fills and prints.
    /// </summary>
    public partial class PrintDetails : Window
    {
        public PrintDetails()
        {
            InitializeComponent();
        }
    }
}
