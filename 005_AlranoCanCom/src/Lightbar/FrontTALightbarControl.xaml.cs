/*
 * A WPF user control whose constructor only loads its XAML content. It exposes ActiveInput, a
 * CoreInput dependency property that XAML binding or code can set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Alrano.CanCom.Input;
using Alrano.CanCom.Output;
using Alrano.CanCom.State;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Constraint;

namespace Alrano.CanCom.Lightbar {
	/// <summary>
	/// Interaction logic for FrontTALightbarControl.xaml
	/// </summary>
	public partial class FrontTALightbarControl : UserControl {
		#region Dependency Properties
		/// <summary>
		/// Registration makes ActiveInput bindable and stores its value in the dependency property
		/// system.
		/// </summary>
		public static readonly DependencyProperty ActiveInputProperty = DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(FrontTALightbarControl));
		#endregion Dependency Properties		

		public FrontTALightbarControl() {
			InitializeComponent();
		}

		public CoreInput ActiveInput {
			get { return (CoreInput)GetValue(ActiveInputProperty); }
			set { SetValue(ActiveInputProperty, value); }
		}
	}
}
