/*
 * Code-behind for a WPF user control; the constructor only loads the control's XAML content.
 */
using System.Windows.Controls;

namespace Alrano.CenCom.Sapphire.View
{
	public partial class LightbarView : UserControl
	{
		public LightbarView()
		{
			InitializeComponent();
		}
	}
}
