/*
 * Only constructs the view: InitializeComponent loads its XAML markup and wires up named elements
 * and event handlers.
 */
namespace Alrano.ControlHeads.View
{
    /// <summary>
    /// Interaction logic for KnobSlideSwitchDefaultPlusCanModuleInputsView.xaml
    /// </summary>

    public partial class KnobSlideSwitchDefaultPlusCanModuleInputsView
    {
        public KnobSlideSwitchDefaultPlusCanModuleInputsView()
        {
            InitializeComponent();
        }
    }
}
