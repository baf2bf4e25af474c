using System.Windows.Controls;


namespace Alrano.CenCom.Sapphire.View
{
    /// <summary>
    /// View that displays additional TA Direction options, 2 wire & apply off pattern.
    /// </summary>
    public partial class TaDirectionView : UserControl
    {
        public TaDirectionView()
        {
            // Loads the XAML and assigns the checkbox fields; call it first.
            InitializeComponent();
        }
    }
}
