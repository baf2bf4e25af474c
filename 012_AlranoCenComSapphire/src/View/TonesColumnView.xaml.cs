/*
 * Code-behind for a WPF user control with no logic here; its constructor loads the layout declared
 * in XAML.
 */
namespace Alrano.CenCom.Sapphire.View
{
    #region Using declarations

    using System.Windows;
    using System.Windows.Controls;

    #endregion //Using declarations

    /// <summary>
    /// Interaction logic for TonesColumnView.xaml
    /// </summary>
    public partial class TonesColumnView : UserControl
    {
        public TonesColumnView()
        {
            InitializeComponent();
        }
    }
}
