/*
 * Code-behind for a WPF user control whose content is defined in XAML and loaded by the
 * constructor.
 */
namespace Alrano.CenCom.Sapphire.View
{
    #region Using declarations

    using System.Windows;
    using System.Windows.Controls;

    #endregion //Using declarations

    /// <summary>
    /// Interaction logic for StatusBarView.xaml
    /// </summary>
    public partial class StatusBarView : UserControl
    {
        public StatusBarView()
        {
            InitializeComponent();
        }
    }
}
