using System.Windows.Controls;

namespace Alrano.CenCom.Sapphire.View
{
    /// <summary>
    /// Interaction logic for StatusBarView.xaml
    /// </summary>
    public partial class StatusBarView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public StatusBarView()
        {
            // Loads StatusBarView.xaml markup; must run before touching any XAML-defined element.
            InitializeComponent();
        }
    }
}
