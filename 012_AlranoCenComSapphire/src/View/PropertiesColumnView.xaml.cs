/*
 * Code-behind for a WPF user control; everything it shows is declared in XAML, which the
 * constructor loads.
 */
namespace Alrano.CenCom.Sapphire.View
{
    #region Using declarations

    using System.Windows;
    using System.Windows.Controls;

    #endregion //Using declarations

    /// <summary>
    /// Interaction logic for PropertiesColumnView.xaml
    /// </summary>
    public partial class PropertiesColumnView : UserControl
    {
        public PropertiesColumnView()
        {
            InitializeComponent();
        }
    }
}
