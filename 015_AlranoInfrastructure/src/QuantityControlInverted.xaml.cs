/*
 * A numeric up/down user control. Quantity is a dependency property, and each change to it raises
 * a bubbling QuantityIncreased or QuantityDecreased routed event. The up and down buttons step
 * Quantity by Increment within Minimum and Maximum, and rounding keeps the result to one decimal
 * place. Typed text is filtered before it reaches the box. When the typed text forms a whole
 * number, the preview handler raises the same events itself without setting Quantity.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Alrano.Infrastructure
{
    public partial class QuantityControlInverted : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Both events bubble, so any containing element can handle them without a reference to
        /// this control.
        /// </summary>
        public static readonly RoutedEvent QuantityDecreasedEvent = EventManager.RegisterRoutedEvent(
            "QuantityDecreased", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(QuantityControlInverted));

        public static readonly RoutedEvent QuantityIncreasedEvent = EventManager.RegisterRoutedEvent(
            "QuantityIncreased", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(QuantityControlInverted));

        public event RoutedEventHandler QuantityDecreased
        {
            add { AddHandler(QuantityDecreasedEvent, value); }
            remove { RemoveHandler(QuantityDecreasedEvent, value); }
        }

        public event RoutedEventHandler QuantityIncreased
        {
            add { AddHandler(QuantityIncreasedEvent, value); }
            remove { RemoveHandler(QuantityIncreasedEvent, value); }
        }

        /// <summary>
        /// Registered without metadata, Enabled, Maximum and Minimum default to false, 0.0 and 0.0
        /// until they are set.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(bool), typeof(QuantityControlInverted));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(QuantityControlInverted));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(QuantityControlInverted));

        public static readonly DependencyProperty QuantityCaptionProperty =
            DependencyProperty.Register("QuantityCaption", typeof(string), typeof(QuantityControlInverted));

        /// <summary>
        /// Starts at 0.0; OnQuantityChanged runs after every effective change to the value.
        /// </summary>
        public static readonly DependencyProperty QuantityProperty =
            DependencyProperty.Register("Quantity", typeof(double), typeof(QuantityControlInverted), 
            new FrameworkPropertyMetadata(0.0, OnQuantityChanged));

        public static readonly DependencyProperty SetStateIndexProperty =
            DependencyProperty.Register("SetStateIndex", typeof(int), typeof(QuantityControlInverted));

        public static double MinimumQuantity { get; set; }

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// The attribute only informs designers and serializers; the constructor is what actually
        /// gives Increment its 0.1.
        /// </summary>
        [System.ComponentModel.DefaultValue(0.1)]
        public double Increment { get; set; }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Quantity
        {
            get { return (double)GetValue(QuantityProperty); }
            set { SetValue(QuantityProperty, value); }
        }

        public string QuantityCaption
        {
            get { return (string)GetValue(QuantityCaptionProperty); }
            set { SetValue(QuantityCaptionProperty, value); }
        }

        /// <summary>
        /// Exposed as a double but stored as an int, so the setter truncates: 2.7 is stored as 2.
        /// </summary>
        public double SetStateIndex
        {
            get { return (int)GetValue(SetStateIndexProperty); }
            set { SetValue(SetStateIndexProperty, (int)value); }
        }

        public QuantityControlInverted()
        {
            Increment = 0.1;
            InitializeComponent();
        }

        /// <summary>
        /// Compares the new value with the old one to pick the event, raised with the control as
        /// source. Moving from 1.0 to 1.1 raises QuantityIncreased; moving from 1.1 to 1.0 raises
        /// QuantityDecreased.
        /// </summary>
        private static void OnQuantityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;

            if ((double)e.NewValue > (double)e.OldValue)
            {
                element.RaiseEvent(new RoutedEventArgs(QuantityIncreasedEvent, d));
            }
            else if ((double)e.NewValue < (double)e.OldValue)
            {
                element.RaiseEvent(new RoutedEventArgs(QuantityDecreasedEvent, d));
            }
        }

        /// <summary>
        /// Filters each typed chunk before it reaches the box: a first decimal point or a parsable
        /// number passes, anything else is rejected. The result is then checked against Maximum and
        /// decimal places. Numbers are read with the invariant culture, so "." is the decimal point
        /// under any culture.
        /// </summary>
        private void QTY_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            string decimalString = e.Text;
            double decimalValue = 0;

            TextBox theTextBox = sender as TextBox;
            if (decimalString != null && decimalString.Length > 0)
            {
                // A "." chunk passes only when the box has no point yet or the selection being
                // replaced contains it. This keeps at most one decimal point in the text.
                if (theTextBox != null && decimalString.Contains(".") && (!theTextBox.Text.Contains(".") || theTextBox.SelectedText.Contains(".")))
                {
                    e.Handled = false;
                }
                else if (double.TryParse(decimalString, NumberStyles.Float, CultureInfo.InvariantCulture, out decimalValue))
                {
                    e.Handled = false;
                }
                else
                {
                    // Anything else, such as a letter, is blocked here. The checks below can only
                    // block further, never unblock.
                    e.Handled = true;
                }
            }

            // Check against the maximum
            if (theTextBox != null)
            {
                // Builds the text as it would look after the input, inserting at the caret or
                // replacing the selection.
                string newTextDisplayBoxContents = theTextBox.SelectedText.Length == 0 ?
                    theTextBox.Text.Insert(theTextBox.CaretIndex, e.Text) : theTextBox.Text.Remove(theTextBox.SelectionStart, theTextBox.SelectionLength).Insert(theTextBox.SelectionStart, e.Text);

                // When the resulting text doesn't parse, as with "1a", the input is blocked.
                if (double.TryParse(newTextDisplayBoxContents, NumberStyles.Float, CultureInfo.InvariantCulture, out decimalValue))
                {
                    double d = Convert.ToDouble(newTextDisplayBoxContents, CultureInfo.InvariantCulture);
                    // With Maximum 5, typing "9" after "4" gives "49", which exceeds 5 and is
                    // blocked.
                    if (d > Maximum)
                    {
                        e.Handled = true;
                    }
                    else if (newTextDisplayBoxContents.Contains("."))
                    {
                        // The substring from the point onward holds more than one digit after it:
                        // "1.25" leaves ".25", length 3, which is blocked. This allows one decimal
                        // place at most.
                        if (newTextDisplayBoxContents.Substring(newTextDisplayBoxContents.IndexOf(".", StringComparison.CurrentCulture)).Length > 2)
                        {
                            e.Handled = true;
                        }
                        else if (newTextDisplayBoxContents.IndexOf(".", StringComparison.CurrentCulture) != newTextDisplayBoxContents.Length - 1 && d < Minimum)
                        {
                            e.Handled = true;
                        }
                    }
                    else if (d > Quantity)
                    {
                        if (d >= Minimum)
                        {
                            RaiseEvent(new RoutedEventArgs(QuantityIncreasedEvent, this));
                        }
                    }
                    else if (d < Quantity)
                    {
                        if (d >= Minimum)
                        {
                            RaiseEvent(new RoutedEventArgs(QuantityDecreasedEvent, this));
                        }
                    }
                }
                else
                {
                    e.Handled = true;
                }
            }
        }


        /// <summary>
        /// Steps down only while Quantity is above Minimum, and rounds the step to one decimal to
        /// drop floating error. Clamping then keeps the result from falling below Minimum. With
        /// Minimum 0.5 and Increment 0.1, Quantity 1.0 becomes 0.9, and Quantity 0.52 gives a step
        /// of 0.42, formatted "0.4", which Max(0.5, 0.4) lifts to 0.5.
        /// </summary>
        private void DownBtn_Click(object sender, RoutedEventArgs e)
        {
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            // Formatting and parsing both use the current culture, so the text round-trips
            // whatever the decimal separator is.
            string formatedString = string.Format(currentCulture, "{0:0.#}", Quantity > Minimum ? Quantity - Increment : Quantity);
            Quantity = Math.Max(Math.Min(Quantity, Minimum), Convert.ToDouble(formatedString, CultureInfo.CurrentCulture));
        }

        private void UpBtn_Click(object sender, RoutedEventArgs e)
        {
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            // Mirrors the down step; a step that would pass Maximum stops at Maximum.
            string formatedString = string.Format(currentCulture, "{0:0.#}", Quantity < Maximum ? Quantity + Increment : Quantity);
            // With Maximum 5, Quantity 4.96 steps to 5.06, formatted "5.1", and Min(5, 5.1) gives
            // 5.
            Quantity = Math.Min(Math.Max(Quantity, Maximum), Convert.ToDouble(formatedString, CultureInfo.CurrentCulture));
        }
    }
}
