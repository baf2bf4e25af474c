/*
 * Code-behind whose only job is loading this view's XAML markup.
 */
namespace Alrano.ControlHeads.View
{
    public partial class CanModuleInputsView
    {
        public CanModuleInputsView()
        {
            InitializeComponent();
        }

    }
}
