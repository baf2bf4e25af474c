/*
 * Markup-backed view without code-behind logic.
 */
namespace Alrano.ControlHeads.View
{
    /// <summary>
    /// Interaction logic for KnobSlideSwitchDefaultPlusExpansionInputsView.xaml
    /// </summary>
    public partial class KnobSlideSwitchDefaultPlusExpansionInputsView
    {
        #region Constructors

        public KnobSlideSwitchDefaultPlusExpansionInputsView()
        {
            // Without this call the view stays empty, since all its content comes from markup.
            InitializeComponent();
        }

        #endregion
    }
}
