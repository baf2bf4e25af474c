using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Alrano.Utilities.Forms.TreeView
{
    /// <summary>
    /// Provides a TreeView control that has the capability
    /// to notify the user when checkbox items, and radio button selection,
    /// result in a new check state of one or more tree nodes.
    /// </summary>
    [ToolboxBitmap(typeof(System.Windows.Forms.TreeView)), DefaultEvent("ItemChecked")]
    public class TreeView2 : System.Windows.Forms.TreeView
    {
        #region Events

        /// <summary>
        /// Event is raised if checkBox or radio button value has changed.
        /// </summary>
        [Category("Behavior"), Description("Event is raised if checkBox or radio button value has changed.")]
        public event TreeViewEventHandler ItemChecked;

        #endregion

        #region Member Variables

        /// <summary>
        /// Counter rather than flag so nested suspend calls balance; ItemChecked fires only while
        /// it is exactly zero.
        /// </summary>
        private int suspendItemCheckedEvent_ = 0;
        /// <summary>
        /// Stays -1 until AddImages runs; AddImagesNonThemed treats -1 as "images not yet added"
        /// and appends rather than replaces.
        /// </summary>
        private int checkBoxIndex_ = -1;
        private int radioIndex_ = -1;
        private TreeNodeBaseCollection treeNodeBaseCollection_;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeView2"/> class
        /// </summary>
        public TreeView2()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();

            // The wrapper collection needs the owning tree so it can reach the underlying base
            // node list.
            this.treeNodeBaseCollection_ = new TreeNodeBaseCollection(this, null);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the index for the CheckBox image to be used.
        /// </summary>
        /// <remarks>
        /// This property is <i>required</i> so that the
        /// Windows Forms Designer can serialize this value.
        /// </remarks>
        public int CheckBoxIndex
        {
            get { return this.checkBoxIndex_; }
            set
            {
                this.checkBoxIndex_ = value;
            }
        }

        /// <summary>Gets or sets the index for the RadioButton image to be used.</summary>
        /// <remarks>
        /// This property is <i>required</i> so that the
        /// Windows Forms Designer can serialize this value.
        /// </remarks>
        public int RadioIndex
        {
            get { return this.radioIndex_; }
            set { this.radioIndex_ = value; }
        }

        /// <summary>Gets or sets the ImageList to use for displaying object icons.</summary>
        public new ImageList ImageList
        {
            get { return base.ImageList; }
            set
            {
                // Decided before assigning because afterwards value always equals base.ImageList;
                // images are never generated at design time, when set to null, or when the same
                // list is assigned again.
                bool add_images = !this.DesignMode && value != base.ImageList && value != null;
                base.ImageList = value;
                if (add_images)
                    this.AddImages();
            }
        }

        /// <summary>
        /// Hides the base Nodes so callers go through the TreeNodeBase-aware collection;
        /// InternalNodes exposes the raw list to code in this assembly.
        /// </summary>
        public new TreeNodeBaseCollection Nodes
        {
            get { return this.treeNodeBaseCollection_; }
        }

        public new TreeNodeBase SelectedNode
        {
            // Returns null when the selected node is not a TreeNodeBase, even if a node is
            // selected.
            get { return base.SelectedNode as TreeNodeBase; }
            set { base.SelectedNode = value; }
        }

        internal TreeNodeCollection InternalNodes
        {
            get { return base.Nodes; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Used for suspending temporarily ItemChecked event.
        /// </summary>
        /// <param name="suppressEvent">if true, event will be suspended until ItemChecked(false).</param>
        /// <remarks>Should be used when calling UpdateCheckState without user intervention.
        /// For example Rootng/Unrooting.</remarks>
        protected internal void SuspendItemCheckedEvent(bool suppressEvent)
        {
            // Each true must be paired with a false; an extra false drives the count negative and
            // ItemChecked stays silenced until rebalanced.
            this.suspendItemCheckedEvent_ += (suppressEvent) ? 1 : -1;
        }

        /// <summary>
        /// Raises <see cref="ItemChecked"/>
        /// </summary>
        protected virtual void OnItemChecked(TreeViewEventArgs e)
        {
            if (this.ItemChecked != null)
                this.ItemChecked(this, e);
        }

        /// <summary>
        /// Updates the CheckState of checkbox or radio button If needed.
        /// Fires <see cref="ItemChecked"/> if necessary 
        /// </summary>
        /// <param name="e">TreeviewEventArgs</param>
        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            ((TreeNodeBase) e.Node).UpdateCheckState();
            
            //prevent multiple events being fired on Rooting.
            if (this.suspendItemCheckedEvent_ == 0)
            {
                // The node's own check state is refreshed first so handlers see the final state of
                // radio groups.
                this.FireEvent(e.Node, e.Action);
            }
            base.OnAfterCheck(e);
        }

        /// <summary>
        /// Overrides OnClick to check node (checkbox or Radiobutton) when clicking on the Text, not just the Image.
        /// </summary>
        /// <param name="e">OnClick EventArgs</param>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            //for OURCheckBox and OURRadioButton
            TreeNode node = this.GetNodeAt(this.PointToClient(Control.MousePosition));
            // Clicking on text or image toggles Checked, which in turn runs OnAfterCheck and may
            // raise ItemChecked.
            if (node != null)
                node.Checked = !node.Checked;
        }

        /// <summary>
        /// Ovverides default OnKeyUp to catch the "Space" key.
        /// </summary>
        /// <param name="e">OnKeyUp event args</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Space toggles the selected node, so every node type with a Checked value responds,
            // not only those with native check boxes.
            if (e.KeyCode == Keys.Space && this.SelectedNode != null)
            {
                //for OURCheckBox and OURRadioButton
                this.SelectedNode.Checked = !this.SelectedNode.Checked;
            }
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Called when beforeCollapse event is received.
        /// Cancel Collapsing for OURRadioButtonGroup.
        /// </summary>
        /// <param name="e">TreeViewCancelEventArgs</param>
        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            //don't allow the radio button group to collapse
            e.Cancel = e.Node.GetType() == typeof(TreeNodeRadioButtonGroup);
            // The radio group is always kept expanded so its options stay visible.
            base.OnBeforeCollapse(e);
        }

        /// <summary>
        /// Generates CheckBoxe and RadioButton images and adds them to ImageList then
        /// determines the indeices for CheckBox and RadioButton.
        /// </summary>
        protected virtual void AddImages()
        {
            // Every generated image matches the ImageList size; one bitmap is reused and redrawn
            // for each of the four images.
            Rectangle rect = new Rectangle(0, 0, ImageList.ImageSize.Width, ImageList.ImageSize.Height);

            using (Bitmap bitmap = new Bitmap(rect.Width, rect.Height))
            {
                try
                {
                    this.AddImagesNonThemed(bitmap, rect);
                }
                catch (Exception )
                {
                    throw;
                }
            }
            // Copied to the node collection after drawing because the indices are only known once
            // the images are in the list.
            this.treeNodeBaseCollection_.checkboxIndex_ = this.checkBoxIndex_;
            this.treeNodeBaseCollection_.radioIndex_    = this.radioIndex_;
        }

        #endregion 

        #region Aid Methods

        /// <summary>
        /// Fires ItemChecked event if the node ItemChecked event applying to
        /// an OURRadioButton has been fired, otherwise do nothing.
        /// </summary>
        /// <param name="currentNode">Checked node</param>
        /// <param name="action">TreeViewAction that is forwarded.</param>
        private void FireEvent(TreeNode currentNode, TreeViewAction action)
        {
            // Only the newly checked radio reports, so unchecking the previous one in a group
            // raises nothing; the event then names the group node, not the radio.
            TreeNodeRadioButton treeNodeRadio   = currentNode as TreeNodeRadioButton;
            TreeNodeCheckBox treeNodeCheckBox   = currentNode as TreeNodeCheckBox;
            if (treeNodeRadio != null && !currentNode.Checked)
                return;

            TreeNode parentCheck = null;

            if (treeNodeRadio != null)
                parentCheck = currentNode.Parent;
            else if (treeNodeCheckBox != null)
                parentCheck = currentNode;
                
            // Nodes that are neither check box nor radio never raise ItemChecked.
            if (parentCheck != null)
                this.OnItemChecked(new TreeViewEventArgs(parentCheck, action));
        }

        /// <summary>
        /// Event handler for SystemColorsChanged
        /// Raised when system colors are changed.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void TreeViewRadioBox_SystemColorsChanged(object sender, EventArgs e)
        {
            // Redraws the images on a colour scheme change; since indices are already set, the
            // existing slots are replaced, not duplicated.
            if (this.DesignMode || this.ImageList == null)
                return;
            this.AddImages();
        }

        /// <summary>
        /// Generates CheckBoxe and RadioButton images and adds them to ImageList then
        /// determines the indeices for CheckBox and RadioButton.
        /// Once the indices are known, the existing images are replaced instead of added.
        /// </summary>
        private void AddImagesNonThemed(Bitmap bitmap, Rectangle rect)
        {
            // Layout relies on pairs: unchecked image at the index, checked image at index + 1,
            // e.g. check box 3 and 4, radio 5 and 6.
            bool already_init = (this.checkBoxIndex_ != -1);

            using (Graphics grfx = Graphics.FromImage(bitmap))
            {
                //Checkbox
                ControlPaint.DrawCheckBox(grfx, rect, ButtonState.Flat);
                if (!already_init)
                    this.checkBoxIndex_ = ImageList.Images.Add(bitmap, Color.Transparent);
                else
                    ImageList.Images[checkBoxIndex_] = bitmap;

                ControlPaint.DrawCheckBox(grfx, rect, ButtonState.Checked | ButtonState.Flat);
                if (!already_init)
                    ImageList.Images.Add(bitmap, Color.Transparent);
                else
                    ImageList.Images[checkBoxIndex_ + 1] = bitmap;

                //RadioButton
                grfx.FillRectangle(SystemBrushes.Window, rect);
                ControlPaint.DrawRadioButton(grfx, rect, ButtonState.Flat);
                if (!already_init)
                    this.radioIndex_ = ImageList.Images.Add(bitmap, Color.Transparent);
                else
                    ImageList.Images[this.radioIndex_] = bitmap;

                ControlPaint.DrawRadioButton(grfx, rect, ButtonState.Checked | ButtonState.Flat);
                if (!already_init)
                    ImageList.Images.Add(bitmap, Color.Transparent);
                else
                    ImageList.Images [radioIndex_ + 1] = bitmap;
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required by the Windows Forms Designer.
        /// </summary>
        private void InitializeComponent()
        {
            this.SystemColorsChanged += new EventHandler(this.TreeViewRadioBox_SystemColorsChanged);
        }

        #endregion
    }

}
