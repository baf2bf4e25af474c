namespace Alrano.ControlHeads.View
{
    /// <summary>
    /// Interaction logic for Hhs2View.xaml
    /// </summary>
    public partial class Hhs2View
    {
        public Hhs2View()
        {
            // Creates the elements declared in XAML; nothing named exists before this.
            InitializeComponent();
        }
    }
}
