using System.Windows.Controls;

namespace Alrano.CanModule.Views
{
    /// <summary>
    /// The CAN module page: vehicle, the signal of each CAN input, box status, transfer and extract.
    /// </summary>
    public partial class CanModuleView : UserControl
    {
        public CanModuleView()
        {
            InitializeComponent();
        }
    }
}
