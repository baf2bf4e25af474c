using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Alrano.Utilities.Forms.TreeView
{
    [Serializable]
    public class TreeNodeRadioButton : TreeNodeBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeNodeRadioButton"/> class with the given text.
        /// </summary>
        /// <param name="text" />
        /// <remarks>
        /// See <msdn>System.Windows.Forms.TreeNode.TreeNode(string)</msdn>.
        /// </remarks>
        public TreeNodeRadioButton(string text)
            : base(text)
        {
            this.Text = text;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeNodeRadioButton"/> class with
        /// serialized data.
        /// </summary>
        /// <param name="info">
        /// A <see cref="SerializationInfo"/> containing the information required to
        /// serialize the <see cref="TreeNode"/>.
        /// </param>
        /// <param name="context">
        /// A <see cref="StreamingContext"/> containing the source and destination of the
        /// serialized stream associated with the <see cref="TreeNode"/>.
        /// </param>
        /// <remarks>
        /// See <see cref="TreeNode(SerializationInfo,StreamingContext)"/>.
        /// </remarks>
        protected TreeNodeRadioButton(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        #region Overridden Methods

        /// <see cref="TreeNodeBase.UpdateCheckState"/>
        protected internal override void UpdateCheckState()
        {
            //no need to toggle the check value if the button was already checked.
            TreeNodeRadioButtonGroup parent = this.Parent as TreeNodeRadioButtonGroup;
            // Clicking the already selected radio does nothing, so its state and image are left as
            // they are.
            if (parent != null && parent.SelectedItem == this)
                return;

            base.UpdateCheckState();

            int index = -1;
            // Assumes the node belongs to a TreeView2; anywhere else the cast yields null and
            // this throws.
            TreeView2 treeHack = this.TreeView as TreeView2;

            // Checked radios use the image right after RadioIndex, following the unchecked/checked
            // pair layout.
            index = (this.Checked) ? treeHack.RadioIndex + 1 : treeHack.RadioIndex;

            this.ImageIndex = index;
            this.SelectedImageIndex = index;

            if (this.Checked && parent != null)
            {
                // Recording this as the group's selection makes the early return above apply on
                // later clicks.
                parent.SetSelectedItem = this;
            }
        }

        #endregion
    }
}
