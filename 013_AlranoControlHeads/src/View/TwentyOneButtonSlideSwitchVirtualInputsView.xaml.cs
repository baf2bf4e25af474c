/*
 * Markup-only view: the constructor calls InitializeComponent, which builds this instance's
 * content from the view's XAML.
 */
namespace Alrano.ControlHeads.View
{
    /// <summary>
    /// Interaction logic for TwentyOneButtonSlideSwitchVirtualInputsView.xaml
    /// </summary>
    public partial class TwentyOneButtonSlideSwitchVirtualInputsView
    {
        #region Constructors

        public TwentyOneButtonSlideSwitchVirtualInputsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
