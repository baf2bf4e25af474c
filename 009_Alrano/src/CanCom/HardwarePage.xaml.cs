using System.Windows.Controls;

namespace Alrano.CanCom
{
    /// <summary>
    /// Choose-hardware page of a new configuration: the controller and the control head.
    /// </summary>
    public partial class HardwarePage : UserControl
    {
        public HardwarePage()
        {
            InitializeComponent();
        }
    }
}
