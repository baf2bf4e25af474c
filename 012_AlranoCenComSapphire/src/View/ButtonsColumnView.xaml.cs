/*
 * Code-behind for a WPF user control; all of its layout and behaviour come from its XAML, which
 * the constructor loads.
 */
namespace Alrano.CenCom.Sapphire.View
{
    #region Using declarations

    using System.Windows;
    using System.Windows.Controls;

    #endregion //Using declarations

    /// <summary>
    /// Interaction logic for ButtonsColumnView.xaml
    /// </summary>
    public partial class ButtonsColumnView : UserControl
    {
        public ButtonsColumnView()
        {
            InitializeComponent();
        }
    }
}
