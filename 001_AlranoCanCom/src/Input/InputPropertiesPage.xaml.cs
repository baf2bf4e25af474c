/*
 * Edits how the input held in ActiveInput is labelled on screen. The constructor binds a private
 * analog-input property to ActiveInput through a converter, so that property follows whatever
 * input is assigned. Click handlers show and hide the label-choice panel. Checking a label radio
 * button writes the label's id, image flag, text or brush into the input's DisplayProperty, and
 * the remove handler clears those fields.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Alrano.Infrastructure;
using Alrano.Utilities;
using System.Linq;

namespace Alrano.CanCom.Input
{
    /// <summary>
    /// Interaction logic for InputPropertiesPage.xaml
    /// </summary>
    public partial class InputPropertiesPage : UserControl
    {
        /// <summary>
        /// Not meant to be set from outside; its value comes only from the binding made in the
        /// constructor.
        /// </summary>
        static readonly DependencyProperty ActiveAnalogInputProperty = DependencyProperty.Register("ActiveAnalogInput", typeof(AnalogInput), typeof(InputPropertiesPage));
        public static readonly DependencyProperty ActiveInputProperty = DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(InputPropertiesPage));

        private AnalogInput ActiveAnalogInput
        {
            get { return (AnalogInput)GetValue(ActiveAnalogInputProperty); }
            set { SetValue(ActiveAnalogInputProperty, value); }
        }
        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        public InputPropertiesPage()
        {
            this.InitializeComponent();

            // The binding's source is this control itself, so each change to ActiveInput is passed
            // through the converter and stored in ActiveAnalogInput.
            var activeAnalogBinding = new Binding()
            {
                Source = this,
                Path = new PropertyPath(ActiveInputProperty),
                Converter = new CoreInputAnalogInputConverter()
            };

            SetBinding(ActiveAnalogInputProperty, activeAnalogBinding);
        }

        private void btnChooseLabel_Click(object sender, RoutedEventArgs e)
        {
            gridChooseLabelPopUp.Visibility = Visibility.Visible;
        }

        private void btnCloseLabelPopUp_Click(object sender, RoutedEventArgs e)
        {
            gridChooseLabelPopUp.Visibility = Visibility.Hidden;
            // The Checked handler skips btnDeselectPrevious by name, so checking it here changes
            // no label data.
            btnDeselectPrevious.IsChecked = true;
        }

        private void ImageLabelChoiceRadioButtonChecked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;

            // The null check skips senders that are not radio buttons, and the name check lets the
            // deselect button be checked without touching ActiveInput.
            if (rb != null && rb.Name != "btnDeselectPrevious")
            {
                Brush aBrush = null;
                // Tag must be non-null. The id is looked up from the full tag before "_IMG" is
                // stripped, so a tag "Star_IMG" yields the id for "Star_IMG", IsVectorImage true
                // and the resource key "Star".
                string temp = rb.Tag.ToString();

                ActiveInput.DisplayProperty.GuiButtonId = GuiButtonLabeler.RetrieveGuiButtonId(temp);
                ActiveInput.DisplayProperty.IsVectorImage = temp.Contains("_IMG");
                temp = temp.Contains("_IMG") ? temp.Replace("_IMG", string.Empty) : temp;

                if (ActiveInput.DisplayProperty.IsVectorImage)
                {
                    // The dictionary is loaded again on every check. If the key holds no Brush,
                    // the text, brush and text-only fields keep their old values even though
                    // IsVectorImage is already true.
                    ResourceDictionary imageLabelsRes = new ResourceDictionary();
                    imageLabelsRes.Source = new Uri("pack://application:,,,/Alrano.CanCom.InputOutput;component/LabelsResourceDictionary.xaml", UriKind.Absolute);
                    aBrush = imageLabelsRes[temp] as Brush;

                    if (aBrush != null)
                    {
                        ActiveInput.DisplayProperty.SelectedLabelText = string.Empty;
                        ActiveInput.DisplayProperty.VectorBrush = aBrush;
                        ActiveInput.DisplayProperty.IsTextOnly = false;
                    }
                }
                else
                {
                    ActiveInput.DisplayProperty.SelectedLabelText = temp;
                    ActiveInput.DisplayProperty.IsTextOnly = true;
                }
            }
        }

        private void btnRemoveLabel_Click(object sender, RoutedEventArgs e)
        {
            // Checking the deselect button first means a later click on the same label radio
            // button raises Checked again.
            btnDeselectPrevious.IsChecked = true;
            ActiveInput.DisplayProperty.IsTextOnly = false;
            ActiveInput.DisplayProperty.IsVectorImage = false;
            ActiveInput.DisplayProperty.LabelChosen = false;
            ActiveInput.DisplayProperty.SelectedLabelText = string.Empty;
            ActiveInput.DisplayProperty.VectorBrush = null;
            ActiveInput.DisplayProperty.GuiButtonId = (byte)255;
        }
    }
}
