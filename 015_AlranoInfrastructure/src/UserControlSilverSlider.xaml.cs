/*
 * Code-behind that loads the XAML for the custom-styled slider.
 */
namespace Alrano.Infrastructure
{
    public partial class UserControlSilverSlider : System.Windows.Controls.Slider
    {
        public UserControlSilverSlider()
        {
            InitializeComponent();
        }
    }
}
