/*
 * Code-behind that loads the blue theme resource dictionary's XAML content.
 */
namespace Alrano.Infrastructure
{
    public partial class BlueThemeDictionary : System.Windows.ResourceDictionary
    {
        public BlueThemeDictionary()
        {
            InitializeComponent();
        }
    }
}
