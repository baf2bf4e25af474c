using System;
using System.Runtime.Serialization;

namespace Alrano.Utilities.Forms.TreeView
{
    /// <summary>
    /// TreeNodeCheckBox class
    /// </summary>
    [Serializable]
    public class TreeNodeCheckBox : TreeNodeBase
    {
        #region Constructors

        /// <summary>
        /// TreeNodeCheckBox constructor
        /// </summary>
        /// <param name="text">The text to display in the node's label.</param>
        public TreeNodeCheckBox(string text)
            : base(text)
        {
            Text = text;
        }

        /// <summary>
        /// Initializes a new instance of the <c>TreeNodeCheckBox</c> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected TreeNodeCheckBox(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
        #region Overridden Methods

        /// <summary>
        /// Updates the check box image.
        /// </summary>
        protected internal override void UpdateCheckState()
        {
            base.UpdateCheckState();

            // Needs the node to sit in a TreeView2. The unchecked image is CheckBoxIndex and the
            // checked image is the next index, so the two must be adjacent in the image list.
            int index = -1;
            TreeView2 tv = TreeView as TreeView2;
            index = Checked ? tv.CheckBoxIndex + 1 : tv.CheckBoxIndex;

            // Both indices are set the same, so the check image does not change when the node is
            // selected.
            ImageIndex = index;
            SelectedImageIndex = index;
        }
        #endregion
    }
}
