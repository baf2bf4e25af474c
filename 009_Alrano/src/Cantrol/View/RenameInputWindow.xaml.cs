using System.Windows;

namespace Alrano.Cantrol.View
{
    /// <summary>
    /// Renames an input (data context: RenameInputViewModel); Cancel goes through CancelCommand.
    /// </summary>
    public partial class RenameInputWindow : Window
    {
        public RenameInputWindow()
        {
            InitializeComponent();
        }
    }
}
