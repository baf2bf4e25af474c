using System.Windows.Forms;

namespace InputBoxSample
{
    #region InputBoxResult structure

    /// <summary>
    /// The structure returned by the InputBox class, representing user input
    /// </summary>
    public class InputBoxResult
    {
        /// <summary>
        /// Flag indicating whether the user clicked OK or Cancel
        /// </summary>
        public bool Ok { get; set; }

        /// <summary>
        /// The text entered by the user, should the result be OK
        /// </summary>
        public string Text { get; set; }
    }

    #endregion

}
