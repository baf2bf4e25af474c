/*
 * Extends a radio button with three dependency properties: corner radius, description text and
 * description visibility. They can be set, styled or bound in XAML like any dependency property.
 * The class adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrano.Cantrol.Model
{
	public class PhaseDelayRadioButton : RadioButton
	{
		#region Constructors

		#endregion

		#region Public Properties

		/// <summary>
		/// Each wrapper only calls GetValue or SetValue, because bindings and styles write the
		/// dependency property directly and would skip any extra logic here.
		/// </summary>
		public CornerRadius CornerRadius
		{
			get
			{
				return (CornerRadius) GetValue( CornerRadiusProperty );
			}
			set
			{
				SetValue( CornerRadiusProperty, value );
			}
		}

		public string Description
		{
			get
			{
				return (string) GetValue( DescriptionProperty );
			}
			set
			{
				SetValue( DescriptionProperty, value );
			}
		}

		public Visibility DescriptionVisible
		{
			get
			{
				return (Visibility) GetValue( DescriptionVisibleProperty );
			}
			set
			{
				SetValue( DescriptionVisibleProperty, value );
			}
		}

		#endregion

		#region Dependency Properties

		/// <summary>
		/// The registered name must match the wrapper property name so XAML can resolve it; the
		/// default is square corners.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register( "CornerRadius", typeof( CornerRadius ), typeof( PhaseDelayRadioButton ),
			new UIPropertyMetadata( new CornerRadius( 0 ) ) );

		public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register( "Description", typeof( string ), typeof( PhaseDelayRadioButton ),
			new UIPropertyMetadata( "") );

		public static readonly DependencyProperty DescriptionVisibleProperty = DependencyProperty.Register( "DescriptionVisible", typeof( Visibility ), typeof( PhaseDelayRadioButton ),
			new UIPropertyMetadata( Visibility.Collapsed ) );

		#endregion
	}
}
