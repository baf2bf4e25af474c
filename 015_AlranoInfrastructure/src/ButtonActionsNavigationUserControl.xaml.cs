using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Alrano.Infrastructure
{
	/// <summary>
	/// Interaction logic for ButtonActionsNavigationUserControl.xaml
	/// </summary>
    public partial class ButtonActionsNavigationUserControl : UserControl
    {
		#region Properties

		///<summary>
		///Gets NavigationItemSelectedProperty
		///</summary>	
		public static readonly DependencyProperty NavigationItemSelectedProperty = DependencyProperty.Register( "NavigationItemSelected", typeof( bool ), typeof( UserControl ) );

		///<summary>
		///Gets or sets NavigationItemSelected
		///</summary>	
		public bool NavigationItemSelected
		{
			get
			{
				// No metadata is given, so the value defaults to false.
				return ( bool ) GetValue( NavigationItemSelectedProperty );
			}
			set
			{
				SetValue( NavigationItemSelectedProperty, value );
			}
		}
        #endregion

		#region Members

		///<summary>
		///Gets private member storyboard
		///</summary>	
		private Storyboard _storyboardButtonMouseEnter;

		///<summary>
		///Gets private member storyboard
		///</summary>	
		private Storyboard _storyboardButtonMouseLeave;

		///<summary>
		///Gets private member storyboard
		///</summary>	
		private Storyboard _storyboardButtonChecked;
		
        #endregion
		#region Constructor

		///<summary>
		///This is the constructor for ButtonActionsNavigationUserControl
		///</summary>	
        public ButtonActionsNavigationUserControl()
        {
            InitializeComponent();

			// FindResource throws if a key is missing, so these three storyboard keys must stay in
			// the control's resources. The lookups must follow InitializeComponent, which loads
			// those resources.
			_storyboardButtonMouseEnter = ( Storyboard ) FindResource( "StoryboardButtonMouseEnter" );
			_storyboardButtonMouseLeave = ( Storyboard ) FindResource( "StoryboardButtonMouseLeave" );
			_storyboardButtonChecked = ( Storyboard ) FindResource( "StoryboardButtonChecked" );
        }

		#endregion

		#region Events

		#region Grid Mouse Events

		///<summary>
		///This method handles the event for gridParent MouseDown event
		///</summary>
		private void Grid_MouseDown( object sender, MouseButtonEventArgs e )
		{
			// IsChecked is a nullable bool, so both false and null count as unchecked. Setting it
			// to true raises radioButton_Checked, which starts the highlight animation.
			if ( radioButton.IsChecked == false || radioButton.IsChecked == null )
			{
				radioButton.IsChecked = true;
			}
		}

		///<summary>
		///This method handles the event for gridParent MouseEnter event
		///</summary>
		private void Grid_MouseEnter( object sender, MouseEventArgs e )
		{
			if ( radioButton.IsChecked == false || radioButton.IsChecked == null )
			{
				// Hover fades run only while unchecked, so they never dim the checked highlight.
				_storyboardButtonMouseEnter.Begin( gridParent );
			}
		}

		///<summary>
		///This method handles the event for gridParent MouseLeave event
		///</summary>
		private void Grid_MouseLeave( object sender, MouseEventArgs e )
		{
			if ( radioButton.IsChecked == false || radioButton.IsChecked == null )
			{
				_storyboardButtonMouseLeave.Begin( gridParent );
			}
		}

		#endregion //Grid Mouse Event

		#region radioButton Checked/Unchecked

		///<summary>
		///This method handles the event for radioButton Checked event
		///</summary>
		private void radioButton_Checked( object sender, RoutedEventArgs e )
		{
			// Begin replaces any running opacity animation on rect, so the fade starts from the
			// current value.
			_storyboardButtonChecked.Begin( gridParent );
		}

		///<summary>
		///This method handles the event for radioButton Unchecked event
		///</summary>
		private void radioButton_Unchecked( object sender, RoutedEventArgs e )
		{
			// Unchecking reuses the mouse-leave fade to clear the highlight.
			_storyboardButtonMouseLeave.Begin( gridParent );
		}

		#endregion //radioButton Checked/Unchecked
		
		#endregion //Events
	}
}
