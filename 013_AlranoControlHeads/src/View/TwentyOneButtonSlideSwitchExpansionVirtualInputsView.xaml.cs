/*
 * Constructor-only code-behind; InitializeComponent loads the view's XAML markup, so code added to
 * the constructor belongs after it.
 */
namespace Alrano.ControlHeads.View
{
    /// <summary>
    /// Interaction logic for TwentyOneButtonSlideSwitchExpansionVirtualInputsView.xaml
    /// </summary>
    public partial class TwentyOneButtonSlideSwitchExpansionVirtualInputsView
    {
        #region Constructors

        public TwentyOneButtonSlideSwitchExpansionVirtualInputsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
