namespace Alrano.ControlHeads.View
{
    /// <summary>
    /// Interaction logic for DefaultPlusExpansionInputsView.xaml
    /// </summary>
    public partial class DefaultPlusExpansionInputsView
    {
        public DefaultPlusExpansionInputsView()
        {
            // Loads the layout from XAML before any named element is used.
            InitializeComponent();
        }
    }
}
