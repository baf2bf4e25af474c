/*
 * Code-behind for a XAML view; its constructor only calls InitializeComponent to build markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrano.ControlHeads.View
{
    public partial class OptiDinView : UserControl
    {

        public OptiDinView()
        {
            this.InitializeComponent();
        }

    }

}
