using System.Windows.Controls;

namespace Alrano.CenCom.Sapphire.View
{
    /// <summary>
    /// Interaction logic for ChooseHardwareView.xaml
    /// </summary>
    public partial class ChooseHardwareView : UserControl
    {
        /// <summary>
        /// The markup declares no content, so this control renders empty.
        /// </summary>
        public ChooseHardwareView()
        {
            InitializeComponent();
        }
    }
}
