/*
 * Code-behind holding just a constructor, which calls InitializeComponent to load the layout
 * defined in the view's XAML.
 */
namespace Alrano.ControlHeads.View
{
    /// <summary>
    /// Interaction logic for KnobSlideSwitchExpansionVirtualInputsView.xaml
    /// </summary>
    public partial class KnobSlideSwitchExpansionVirtualInputsView
    {
        #region Constructors

        public KnobSlideSwitchExpansionVirtualInputsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
