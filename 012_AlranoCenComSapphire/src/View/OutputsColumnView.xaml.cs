/*
 * Code-behind for a WPF user control that has no logic of its own; its constructor just loads the
 * XAML layout.
 */
namespace Alrano.CenCom.Sapphire.View
{
    #region Using declarations

    using System.Windows;
    using System.Windows.Controls;

    #endregion //Using declarations

    /// <summary>
    /// Interaction logic for OutputsColumnView.xaml
    /// </summary>
    public partial class OutputsColumnView : UserControl
    {
        public OutputsColumnView()
        {
            InitializeComponent();
        }
    }
}
