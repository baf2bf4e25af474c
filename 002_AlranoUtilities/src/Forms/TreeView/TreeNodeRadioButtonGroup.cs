using System;
using System.Runtime.Serialization;

namespace Alrano.Utilities.Forms.TreeView
{
    /// <summary>
    /// TreeNode Radio Button group
    /// </summary>
    [Serializable]
    public class TreeNodeRadioButtonGroup : TreeNodeBase
    {
        #region Data memebers
        private TreeNodeRadioButton selectedRadioButton_;
        private TreeNodeRadioButtonCollection treeNodeRadioButtonCollection_;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <c>TreeNodeRadioButtonGroup</c> class.
        /// </summary>
        /// <param name="text">The text to display in the node's label.</param>
        public TreeNodeRadioButtonGroup(string text)
            : base(text)
        {
            // The collection is given this group as an argument when created. Buttons are reached
            // through Nodes.
            treeNodeRadioButtonCollection_ = new TreeNodeRadioButtonCollection(null, this);
        }

        /// <summary>
        /// Initializes a new instance of the <c>TreeNodeRadioButtonGroup</c> class.
        /// </summary>
        /// <param name="text">The text to display in the node's label.</param>
        /// <param name="imageIndex">The index to the node's image when it is unselected.</param>
        /// <param name="selectedImageIndex">The index to the node's image when it is selected.</param>
        public TreeNodeRadioButtonGroup(string text, int imageIndex, int selectedImageIndex)
            : base(text, imageIndex, selectedImageIndex)
        {
            treeNodeRadioButtonCollection_ = new TreeNodeRadioButtonCollection(null, this);
        }

        /// <summary>
        /// Initializes a new instance of the <c>TreeNodeRadioButtonGroup</c> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected TreeNodeRadioButtonGroup(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the tree radio button collection.
        /// </summary>
        public TreeNodeRadioButtonCollection Nodes
        {
            get { return treeNodeRadioButtonCollection_; }
        }

        /// <summary>
        /// Gets the TreeNodeRadioButtonGroup selected value.
        /// </summary>
        public object SelectedItemValue
        {
            get
            {
                if (selectedRadioButton_ == null)
                    return null;
                // Null when nothing is selected; otherwise the selected button's UserData.
                return selectedRadioButton_.UserData;
            }
        }

        /// <summary>
        /// Gets the TreeNodeRadioButtonGroup selected treeNodeRadioButton.
        /// </summary>
        public TreeNodeRadioButton SelectedItem
        {
            get { return selectedRadioButton_; }
        }


        /// <summary>
        /// Sets the TreeNodeRadioButtonGroup selected treeNodeRadioButton.
        /// </summary>
        internal TreeNodeRadioButton SetSelectedItem
        {
            set
            {
                // Assigning null clears the selection without unchecking anything. Assigning the
                // current button again leaves it checked.
                bool updateButton = (value != null && value != selectedRadioButton_);
                TreeNodeRadioButton oldButton = selectedRadioButton_;
                // The field is updated before the old button is unchecked. Code reached from that
                // Checked setter therefore already sees the new selection.
                selectedRadioButton_ = value;
                if (updateButton && oldButton != null)
                    oldButton.Checked = false;
            }
        }
        #endregion
    }
}
