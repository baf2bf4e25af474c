using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alrano.Infrastructure
{
	/// <summary>
	/// Interaction logic for CopyPasteDeselectUserControl.xaml
	/// </summary>
	public partial class CopyPasteDeselectUserControl : UserControl
	{
		#region Properties

		///<summary>
		///Gets property CopyCommand
		///</summary>	
		public static readonly DependencyProperty CopyCommandProperty = DependencyProperty.Register( "CopyCommand", typeof( ICommand ), typeof( CopyPasteDeselectUserControl ), new UIPropertyMetadata( null ) );
		
		///<summary>
		///Gets property PasteCommand
		///</summary>	
		public static readonly DependencyProperty PasteCommandProperty = DependencyProperty.Register( "PasteCommand", typeof( ICommand ), typeof( CopyPasteDeselectUserControl ), new UIPropertyMetadata( null ) );

		///<summary>
		///Gets property DeselectAllCommand
		///</summary>	
		public static readonly DependencyProperty DeselectAllCommandProperty = DependencyProperty.Register( "DeselectAllCommand", typeof( ICommand ), typeof( CopyPasteDeselectUserControl ), new UIPropertyMetadata( null ) );
		
		///<summary>
		///Gets or sets CopyCommand
		///</summary>	
		public ICommand CopyCommand
		{
			get
			{
				// The Copy button binds to this property by the root element's name, so assigning
				// a command after load still reaches the button. The default is null.
				return ( ICommand ) GetValue( CopyCommandProperty );
			}
			set
			{
				SetValue( CopyCommandProperty, value );
			}
		}

		///<summary>
		///Gets or sets PasteCommand
		///</summary>	
		public ICommand PasteCommand
		{
			get
			{
				// The Paste button binds here the same way. With a null command it has nothing to
				// run.
				return ( ICommand ) GetValue( PasteCommandProperty );
			}
			set
			{
				SetValue( PasteCommandProperty, value );
			}
		}

		///<summary>
		///Gets or sets DeselectAllCommand
		///</summary>	
		public ICommand DeselectAllCommand
		{
			get
			{
				return ( ICommand ) GetValue( DeselectAllCommandProperty );
			}
			set
			{
				SetValue( DeselectAllCommandProperty, value );
			}
		}
        #endregion
		#region Constructor

		///<summary>
		///This is the constructor for CopyPasteDeselectUserControl
		///</summary>	
		public CopyPasteDeselectUserControl()
		{
			// InitializeComponent builds the three buttons and the named root element that their
			// Command bindings look up.
			InitializeComponent();
		}		

		#endregion
	}
}
