using System.Windows;
using System.Windows.Controls;

namespace Alrano.CenCom.Sapphire.Model
{
    /// <summary>
    /// A radio button with a corner radius and an optional description.
    /// </summary>
    public class PhaseDelayRadioButton : RadioButton
    {
        #region Public Members

        /// <summary>
        /// The CornerRadius property controls the radius of the corners of the button's border.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius),
            typeof(PhaseDelayRadioButton), new UIPropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// The Description property holds the text shown on the button.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string),
            typeof(PhaseDelayRadioButton), new UIPropertyMetadata(""));

        /// <summary>
        /// The DescriptionVisible property declares whether or not the description dependency property should be visible.
        /// </summary>
        public static readonly DependencyProperty DescriptionVisibleProperty =
            DependencyProperty.Register("DescriptionVisible", typeof(Visibility),
            typeof(PhaseDelayRadioButton), new UIPropertyMetadata(Visibility.Collapsed));

        #endregion

        #region Public Properties

        /// <summary>
        /// Sets and gets the corner radius of the button.
        /// </summary>
        public CornerRadius CornerRadius
        {
            // Reads through the dependency property, so styles, bindings and the default radius of
            // 0 apply here too.
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            // Writes a local value, which takes precedence over any style setter for this button.
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// Sets and gets the description of the button.
        /// </summary>
        public string Description
        {
            // Unless something sets it, this returns the registered default, an empty string
            // rather than null.
            get
            {
                return (string)GetValue(DescriptionProperty);
            }
            // Goes through SetValue, so bindings and templates watching Description are notified
            // of the change.
            set
            {
                SetValue(DescriptionProperty, value);
            }
        }

        /// <summary>
        /// Sets whether the description is visible or not.
        /// </summary>
        public Visibility DescriptionVisible
        {
            // Defaults to Collapsed, so the description stays hidden until set otherwise.
            get
            {
                return (Visibility)GetValue(DescriptionVisibleProperty);
            }
            // Collapsed also removes the description's space from layout, unlike Hidden.
            set
            {
                SetValue(DescriptionVisibleProperty, value);
            }
        }

        #endregion
    }
}
