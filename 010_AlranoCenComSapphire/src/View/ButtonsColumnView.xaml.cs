/*
 * Code-behind for a WPF user control; the constructor only loads its XAML markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrano.CenCom.Sapphire.View
{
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
