/*
 * View whose layout is defined entirely in markup.
 */
namespace Alrano.ControlHeads.View
{
    /// <summary>
    /// Interaction logic for TwentyOneButtonSlideSwitchDefaultPlusExpansionInputsView.xaml
    /// </summary>
    public partial class TwentyOneButtonSlideSwitchDefaultPlusExpansionInputsView
    {
        #region Constructors

        public TwentyOneButtonSlideSwitchDefaultPlusExpansionInputsView()
        {
            // Named elements from the markup stay null until this call runs.
            InitializeComponent();
        }

        #endregion
    }
}
