/*
 * Code-behind for a XAML view; construction just loads the markup via InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrano.ControlHeads.View
{
    public partial class MicroLinkView : UserControl
    {

        public MicroLinkView()
        {
            this.InitializeComponent();
        }

    }

}
