using System.Windows.Forms;

namespace InputBoxSample {
    /// <summary>
    /// Represents the method(s) that will handle a Validating event.
    /// </summary>
    public delegate void InputBoxValidatingHandler(object sender, InputBoxValidatingEventArgs e);
}
