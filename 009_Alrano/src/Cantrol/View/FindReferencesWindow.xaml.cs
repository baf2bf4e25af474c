using System.Windows;

namespace Alrano.Cantrol.View
{
    /// <summary>
    /// Lists the references to an input or output (data context: FindReferencesViewModel).
    /// </summary>
    public partial class FindReferencesWindow : Window
    {
        public FindReferencesWindow()
        {
            InitializeComponent();
        }
    }
}
