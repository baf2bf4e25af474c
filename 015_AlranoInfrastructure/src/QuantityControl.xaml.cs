using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alrano.Infrastructure
{
    /// <summary>
    /// Interaction logic for QuantityControl.xaml
    /// </summary>
    public partial class QuantityControl : UserControl
    {
        #region Properties

        ///<summary>
        ///Gets property EnabledProperty
        ///</summary>	
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register( "Enabled", typeof( bool ), typeof( QuantityControl ) );

        ///<summary>
        ///Gets property MaximumProperty
        ///</summary>	
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register( "Maximum", typeof( double ), typeof( QuantityControl ) );

        ///<summary>
        ///Gets property MinimumProperty
        ///</summary>	
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register( "Minimum", typeof( double ), typeof( QuantityControl ) );

        ///<summary>
        ///Gets property QuantityCaptionProperty
        ///</summary>	
        public static readonly DependencyProperty QuantityCaptionProperty = DependencyProperty.Register( "QuantityCaption", typeof( string ), typeof( QuantityControl ) );

        ///<summary>
        ///Gets property QuantityProperty
        ///</summary>	
        public static readonly DependencyProperty QuantityProperty = DependencyProperty.Register( "Quantity", typeof( double ), typeof( QuantityControl ), new FrameworkPropertyMetadata( 0.00, OnQuantityChanged ) );

        ///<summary>
        ///Gets property SetStateIndexProperty
        ///</summary>	
        public static readonly DependencyProperty SetStateIndexProperty = DependencyProperty.Register( "SetStateIndex", typeof( int ), typeof( QuantityControl ) );

        ///<summary>
        ///Gets QuantityIncreasedEvent
        ///</summary>	
        public static readonly RoutedEvent QuantityIncreasedEvent = EventManager.RegisterRoutedEvent( "QuantityIncreased", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( QuantityControl ) );

        ///<summary>
        ///Gets QuantityDecreasedEvent
        ///</summary>	
        public static readonly RoutedEvent QuantityDecreasedEvent = EventManager.RegisterRoutedEvent( "QuantityDecreased", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( QuantityControl ) );

        ///<summary>
        ///Gets or sets Enabled
        ///</summary>	
        public bool Enabled
        {
            get
            {
                return ( bool ) GetValue( EnabledProperty );
            }
            set
            {
                SetValue( EnabledProperty, value );
            }
        }

        ///<summary>
        ///Gets or sets Increment
        ///</summary>	
        [DefaultValue( 0.1 )]
        public double Increment { get; set; }

        ///<summary>
        ///Gets or sets Maximum
        ///</summary>	
        public double Maximum
        {
            get
            {
                return ( double ) GetValue( MaximumProperty );
            }
            set
            {
                SetValue( MaximumProperty, value );
            }
        }

        ///<summary>
        ///Gets or sets Minimum
        ///</summary>	
        public double Minimum
        {
            get
            {
                return ( double ) GetValue( MinimumProperty );
            }
            set
            {
                SetValue( MinimumProperty, value );
            }
        }

        ///<summary>
        ///Gets or sets Quantity
        ///</summary>	
        public double Quantity
        {
            get
            {
                return ( double ) GetValue( QuantityProperty );
            }
            set
            {
                SetValue( QuantityProperty, value );
            }
        }

        ///<summary>
        ///Gets or sets QuantityCaption
        ///</summary>	
        public string QuantityCaption
        {
            get
            {
                return ( string ) GetValue( QuantityCaptionProperty );
            }
            set
            {
                SetValue( QuantityCaptionProperty, value );
            }
        }

        ///<summary>
        ///Gets or sets SetStateIndex
        ///</summary>	
        public double SetStateIndex
        {
            get
            {
                // The value is stored as int, and the setter's cast truncates toward zero, so 2.9
                // is stored as 2.
                return ( int ) GetValue( SetStateIndexProperty );
            }
            set
            {
                SetValue( SetStateIndexProperty, ( int ) value );
            }
        }
        #endregion

        #region Events
        
        ///<summary>
        ///Adds/Removes RoutedEventProperty
        ///</summary>
        public event RoutedEventHandler QuantityDecreased
        {
            add
            {
                AddHandler( QuantityDecreasedEvent, value );
            }
            remove
            {
                RemoveHandler( QuantityDecreasedEvent, value );
            }
        }
        
        ///<summary>
        ///Adds/Removes RoutedEventProperty
        ///</summary>
        public event RoutedEventHandler QuantityIncreased
        {
            add
            {
                AddHandler( QuantityIncreasedEvent, value );
            }
            remove
            {
                RemoveHandler( QuantityIncreasedEvent, value );
            }
        }
        #endregion
		#region Constructor

		///<summary>
		///This is the constructor for QuantityControl
		///</summary>	
        public QuantityControl()
        {
            Increment = 0.1;
            InitializeComponent();
        }

		#endregion

		#region Events

		#region Quantity Events

		///<summary>
		///Provides read/write access to the QuantityProperty dependency property
		///Raises the QuantityIncreasedEvent and QuantityDecreasedEvent events
		///</summary>	
		private static void OnQuantityChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			UIElement element = d as UIElement;

			// WPF calls this only when the value really changes. NaN compares false both ways, so
			// moving to or from NaN raises neither event. For example, 1.0 to 1.5 raises
			// QuantityIncreased.
			if ( ( double ) e.NewValue > ( double ) e.OldValue )
			{
				element.RaiseEvent( new RoutedEventArgs( QuantityIncreasedEvent, d ) );
			}
			else if ( ( double ) e.NewValue < ( double ) e.OldValue )
			{
				element.RaiseEvent( new RoutedEventArgs( QuantityDecreasedEvent, d ) );
			}
		}

		#endregion //Quantity Events

        #region Quantity_PreviewText

        /// <summary>
        /// The first block judges only the typed chunk. The second block judges the whole resulting
        /// text and overwrites e.Handled, so it has the final say.
        /// </summary>
        private void QTY_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string strNewText = e.Text;
            double tempInput = 0;

            // Strip out all non-numeric and non-decimal values
            if (strNewText != null && strNewText.Length > 0)
            {
                TextBox tb = sender as TextBox;
                // A decimal point is allowed when the box has none yet, or when the selection
                // being replaced holds the existing one.
                if (tb != null && strNewText.Contains(".") && (tb.Text.Contains(".") == false || tb.SelectedText.Contains(".")))
                {
                    e.Handled = false;
                }
                else if (double.TryParse(strNewText, NumberStyles.Float, CultureInfo.InvariantCulture, out tempInput))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }

            TextBox qtyTextBox = sender as TextBox;
            if (qtyTextBox != null)
            {
                // If the user gets here and selectedText exist, then replace that text
                string fullText = qtyTextBox.SelectedText.Length == 0 ? qtyTextBox.Text.Insert(qtyTextBox.CaretIndex, e.Text) : qtyTextBox.Text.Remove(qtyTextBox.SelectionStart, qtyTextBox.SelectionLength).Insert(qtyTextBox.SelectionStart, e.Text);

                // The text is read with the invariant culture, so "." is the decimal point under any
                // culture and a comma is refused. "1." parses, but a lone "." or "-" does not, so
                // neither can start an entry.
                if (double.TryParse(fullText, NumberStyles.Float, CultureInfo.InvariantCulture, out tempInput))
                {
                    double fullTextValue = System.Convert.ToDouble(fullText, CultureInfo.InvariantCulture);

                    // Anything above Maximum is blocked, whatever else it passes.
                    if (fullTextValue > Maximum)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        if (fullText.Contains("."))
                        {
                            // The substring includes the point, so a length above 2 means more
                            // than one decimal digit. For example, "3.45" is rejected and "3.4" is
                            // kept.
                            if (fullText.Substring(fullText.IndexOf(".", System.StringComparison.CurrentCulture)).Length > 2)
                            {
                                e.Handled = true;
                                return;
                            }
                            // A trailing point such as "0." skips the Minimum check so typing can
                            // go on. "0.5" with Minimum 1 is blocked.
                            if (fullText.IndexOf(".", System.StringComparison.CurrentCulture) != (fullText.Length - 1) && fullTextValue < Minimum)
                            {
                                e.Handled = true;
                            }
                        }
                        else
                        {
                            // Text without a point is checked only against Maximum.
                            e.Handled = false;
                        }
                    }

                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        #endregion

        ///<summary>
		///This method handles the event for ButtonDown Click event
		///</summary>
		private void DownBtn_Click(object sender, RoutedEventArgs e)
		{
            // Subtracts Increment only while above Minimum. The "0.#" format rounds to one decimal
            // and removes floating-point drift, so 0.3 - 0.1 gives 0.2 rather than
            // 0.19999999999999998. Increment starts at 0.1, set in the constructor, because the
            // DefaultValue attribute does not assign it.
            string tempValue = string.Format(CultureInfo.CurrentCulture, "{0:0.#}", Quantity > Minimum ? Quantity - Increment : Quantity);

            // Formatting and parsing both use the current culture, so comma-decimal cultures
            // round-trip. If the value does not change, no Increased or Decreased event is raised.
            Quantity = System.Math.Max(System.Math.Min(Quantity, Minimum), System.Convert.ToDouble(tempValue, CultureInfo.CurrentCulture));
		}

		///<summary>
		///This method handles the event for ButtonUp Click event
		///</summary>
		private void UpBtn_Click(object sender, RoutedEventArgs e)
		{
            // Adds Increment only while below Maximum, with the same one-decimal rounding as the
            // down button.
            string tempValue = string.Format(CultureInfo.CurrentCulture, "{0:0.#}", Quantity < Maximum ? Quantity + Increment : Quantity);

            Quantity = System.Math.Min(System.Math.Max(Quantity, Maximum), System.Convert.ToDouble(tempValue, CultureInfo.CurrentCulture));
		}

		#endregion //Events
	}
}
