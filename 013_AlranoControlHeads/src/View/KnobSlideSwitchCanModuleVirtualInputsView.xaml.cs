/*
 * Code-behind without logic; the constructor's InitializeComponent call builds every element of
 * the view from its XAML markup.
 */
namespace Alrano.ControlHeads.View
{
    /// <summary>
    /// Interaction logic for KnobSlideSwitchCanModuleVirtualInputsView.xaml
    /// </summary>
    public partial class KnobSlideSwitchCanModuleVirtualInputsView
    {
        #region Constructors

        public KnobSlideSwitchCanModuleVirtualInputsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
