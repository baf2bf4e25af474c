using System.Windows;

namespace Alrano.Cantrol.View
{
    /// <summary>
    /// Edits the rules of an instruction; the data context exposes RulesWindowViewModel.
    /// </summary>
    public partial class RulesWindow : Window
    {
        public RulesWindow()
        {
            InitializeComponent();
        }
    }
}
