using System.Windows;

namespace Alrano.Cantrol.View
{
    /// <summary>
    /// Edits the system settings (data context: SystemSettingsViewModel).
    /// </summary>
    public partial class SystemSettingsWindow : Window
    {
        public SystemSettingsWindow()
        {
            InitializeComponent();
        }
    }
}
