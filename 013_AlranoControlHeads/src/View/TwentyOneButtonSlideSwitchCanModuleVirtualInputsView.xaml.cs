/*
 * Code-behind for a markup-defined view; construction just runs InitializeComponent, which parses
 * the markup into this instance.
 */
namespace Alrano.ControlHeads.View
{
    /// <summary>
    /// Interaction logic for TwentyOneButtonSlideSwitchCanModuleVirtualInputsView.xaml
    /// </summary>
    public partial class TwentyOneButtonSlideSwitchCanModuleVirtualInputsView
    {
        public TwentyOneButtonSlideSwitchCanModuleVirtualInputsView()
        {
            InitializeComponent();
        }
    }
}
