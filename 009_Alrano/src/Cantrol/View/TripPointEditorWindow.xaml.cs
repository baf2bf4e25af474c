using System.Windows;

namespace Alrano.Cantrol.View
{
    /// <summary>
    /// Edits the trip points of the active analog input (data context: InputViewModel).
    /// </summary>
    public partial class TripPointEditorWindow : Window
    {
        public TripPointEditorWindow()
        {
            InitializeComponent();
        }
    }
}
