/*
 * Code-behind that loads the XAML for the custom-styled combo box.
 */
namespace Alrano.Infrastructure
{
    public partial class CustomComboBox2 : System.Windows.Controls.ComboBox
    {
        public CustomComboBox2()
        {
            InitializeComponent();
        }
    }
}
