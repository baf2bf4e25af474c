using System.Windows.Controls;

namespace Alrano.Cantrol.View
{
    /// <summary>
    /// The hardware choices of the choose-hardware page and the My Hardware window.
    /// </summary>
    public partial class HardwareOptionsView : UserControl
    {
        public HardwareOptionsView()
        {
            InitializeComponent();
        }
    }
}
