/*
 * The view's content lives entirely in its XAML markup; this constructor only calls
 * InitializeComponent to load it.
 */
namespace Alrano.ControlHeads.View
{
    /// <summary>
    /// Interaction logic for KnobSlideSwitchVirtualInputsView.xaml
    /// </summary>
    public partial class KnobSlideSwitchVirtualInputsView
    {
        #region Constructors

        public KnobSlideSwitchVirtualInputsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
