using System.Windows;

namespace Alrano.Cantrol.View
{
    /// <summary>
    /// Print preview of the programmed inputs (data context: InstructionsViewModel).
    /// </summary>
    public partial class InstructionsWindow : Window
    {
        public InstructionsWindow()
        {
            InitializeComponent();
        }
    }
}
