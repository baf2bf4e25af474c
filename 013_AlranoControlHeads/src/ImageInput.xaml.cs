using System.Windows.Controls;

namespace Alrano.ControlHeads
{
    /// <summary>
    /// Interaction logic for ImageInput.xaml
    /// </summary>
    public partial class ImageInput : RadioButton
    {
        /// <summary>
        /// As a RadioButton, checking one unchecks the others in its group.
        /// </summary>
        public ImageInput()
        {
            InitializeComponent();
        }
    }
}
