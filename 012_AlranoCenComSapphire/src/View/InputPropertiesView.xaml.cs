/*
 * Code-behind for a WPF user control whose whole content is declared in XAML and loaded by the
 * constructor.
 */
namespace Alrano.CenCom.Sapphire.View
{
    #region Using declarations

    using System.Windows;
    using System.Windows.Controls;

    #endregion //Using declarations

    /// <summary>
    /// Interaction logic for InputPropertiesView.xaml
    /// </summary>
    public partial class InputPropertiesView : UserControl
    {
        public InputPropertiesView()
        {
            InitializeComponent();
        }
    }
}
