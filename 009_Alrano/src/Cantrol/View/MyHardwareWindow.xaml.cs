using System.Windows;

namespace Alrano.Cantrol.View
{
    /// <summary>
    /// Changes the hardware of the open configuration (data context: ChooseHardwareViewModel).
    /// </summary>
    public partial class MyHardwareWindow : Window
    {
        public MyHardwareWindow()
        {
            InitializeComponent();
        }
    }
}
