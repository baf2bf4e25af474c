/*
 * Code-behind for a XAML view, constructed solely by loading its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrano.ControlHeads.View
{
    public partial class OptiLinkView : UserControl
    {
        public OptiLinkView()
        {
            this.InitializeComponent();
        }

    }

}
