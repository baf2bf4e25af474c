/*
 * Code-behind for a WPF user control defined wholly in its XAML; no handlers or state are added
 * here, so the constructor only loads the markup.
 */
namespace Alrano.CenCom.Sapphire.View
{
    #region Using declarations

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Microsoft.Win32;
    using Alrano.CenCom.Sapphire.Properties;
    using Alrano.CenCom.Sapphire.ViewModel;
    using Alrano.Controllers;
    using Alrano.IO;
    using Alrano.Infrastructure.Controls;

    #endregion //Using declarations

    /// <summary>
    /// Interaction logic for ChooseHardwareView.xaml
    /// </summary>
    public partial class ChooseHardwareView : UserControl
    {
        public ChooseHardwareView()
        {
            // Builds the visual tree declared in the XAML.
            InitializeComponent();
        }
    }
}
