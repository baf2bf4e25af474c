/*
 * Code-behind for a ToggleButton subclass whose appearance comes from its XAML; the constructor
 * only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Alrano.CanCom.Output
{
    /// <summary>
    /// Interaction logic for OutputsControl.xaml
    /// </summary>
    public partial class OutputsControl : ToggleButton
    {
        public OutputsControl()
        {
            InitializeComponent();
        }
    }
}
