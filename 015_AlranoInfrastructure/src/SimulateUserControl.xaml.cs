using System.Windows;
using System.Windows.Input;

namespace Alrano.Infrastructure
{
	/// <summary>
	/// Interaction logic for SimulateUserControl.xaml
	/// </summary>
	public partial class SimulateUserControl
	{
		#region Properties

		///<summary>
		///Gets IsCheckedProperty
		///</summary>	
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register( "IsChecked", typeof( bool ), typeof( SimulateUserControl ) );
		
		///<summary>
		///Gets SimulateCommandProperty
		///</summary>	
		public static readonly DependencyProperty SimulateCommandProperty = DependencyProperty.Register( "SimulateCommand", typeof( ICommand ), typeof( SimulateUserControl ), new UIPropertyMetadata( null ) );
		
		///<summary>
		///Gets or sets IsChecked
		///</summary>	
		public bool IsChecked
		{
			get
			{
				// The toggle button binds here two-way, so each click writes the new state back.
				// The default is false.
				return ( bool ) GetValue( IsCheckedProperty );
			}
			set
			{
				SetValue( IsCheckedProperty, value );
			}
		}

		///<summary>
		///Gets or sets SimulateCommand
		///</summary>	
		public ICommand SimulateCommand
		{
			get
			{
				// The toggle flips IsChecked before it runs this command, so the command sees the
				// new state.
				return ( ICommand ) GetValue( SimulateCommandProperty );
			}
			set
			{
				SetValue( SimulateCommandProperty, value );
			}
		}
        #endregion
		#region Constructor

		///<summary>
		///This is the constructor for SimulateUserControl
		///</summary>	
		public SimulateUserControl()
		{
			InitializeComponent();
		}		

		#endregion
	}
}
