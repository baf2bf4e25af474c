/*
 * Code-behind for a XAML-defined user control whose constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrano.ControlHeads.View
{
    public partial class CenComMicroLinkRemoteInputs : UserControl
    {
        public CenComMicroLinkRemoteInputs()
        {
            this.InitializeComponent();
        }

    }

}
