using System.Windows.Controls;


namespace Alrano.CenCom.Sapphire.View
{
    /// <summary>
    /// View that presents on startup pointing which controller to use.
    /// </summary>
    public partial class WelcomeView : UserControl
    {
        public WelcomeView()
        {
            // Loads the XAML markup; no other setup is done here.
            InitializeComponent();
        }
    }
}
