/*
 * Nothing beyond construction here: InitializeComponent creates the view's elements from XAML and
 * assigns any named ones to fields.
 */
namespace Alrano.ControlHeads.View
{
    /// <summary>
    /// Interaction logic for TwentyOneButtonSlideSwitchDefaultPlusCanModuleInputsView.xaml
    /// </summary>
    public partial class TwentyOneButtonSlideSwitchDefaultPlusCanModuleInputsView
    {
        public TwentyOneButtonSlideSwitchDefaultPlusCanModuleInputsView()
        {
            InitializeComponent();
        }
    }
}
