using System.Windows;
using System.Windows.Input;

using System.Windows.Controls;

namespace Alrano.Infrastructure
{
	public class ListBoxItemCommandable : ListBoxItem, ICommandSource
	{
		#region Properties

		///<summary>
		///Gets DependencyProperty
		///</summary>	
		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register( "CommandParameter", typeof( object ), typeof( ListBoxItemCommandable ), new UIPropertyMetadata( null ) );
		
		///<summary>
		///Gets DependencyProperty
		///</summary>	
		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register( "Command", typeof( ICommand ), typeof( ListBoxItemCommandable ), new UIPropertyMetadata( null ) );
		
		///<summary>
		///Gets DependencyProperty
		///</summary>	
		public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register( "CommandTarget", typeof( IInputElement ), typeof( ListBoxItemCommandable ), new UIPropertyMetadata( null ) );
		
		///<summary>
		///Gets or sets Command
		///</summary>	
		public ICommand Command
		{
			get
			{
				return ( ICommand ) GetValue( CommandProperty );
			}
			set
			{
				SetValue( CommandProperty, value );
			}
		}

		///<summary>
		///Gets or sets CommandParameter
		///</summary>	
		public object CommandParameter
		{
			get
			{
				return ( object ) GetValue( CommandParameterProperty );
			}
			set
			{
				SetValue( CommandParameterProperty, value );
			}
		}

		///<summary>
		///Gets or sets CommandTarget
		///</summary>	
		public IInputElement CommandTarget
		{
			get
			{
				return ( IInputElement ) GetValue( CommandTargetProperty );
			}
			set
			{
				SetValue( CommandTargetProperty, value );
			}
		}
        #endregion
		#region Events

		///<summary>
		///This is the OnMouseLeftButtonDown for ListBoxItemCommandable
		///</summary>	
		protected override void OnMouseLeftButtonDown( MouseButtonEventArgs e )
		{
			// The base call runs first, so the item is selected before the command executes.
			base.OnMouseLeftButtonDown( e );
			// Only the left button triggers the command. Every press runs it while it can execute,
			// including a press on an item already selected.
			if ( Command != null && Command.CanExecute( CommandParameter ) )
			{
				// The command receives CommandParameter as it is, including null.
				Command.Execute( CommandParameter );
			}
		}

		#endregion
	}
}
