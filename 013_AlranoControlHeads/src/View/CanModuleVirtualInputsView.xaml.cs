/*
 * Constructor-only code-behind; InitializeComponent builds the view from its XAML markup.
 */
namespace Alrano.ControlHeads.View
{
    public partial class CanModuleVirtualInputsView
    {
        public CanModuleVirtualInputsView()
        {
            InitializeComponent();
        }

    }
}
