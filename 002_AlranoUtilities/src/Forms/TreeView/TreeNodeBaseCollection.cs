/*
 * Child-node collection for the custom tree view, owned either by a node or by the tree view
 * itself. Each change is applied to this list and also to the owner's InternalNodes. Add goes
 * through the owner's Nodes.AddInternal while item-checked events are suspended, then copies the
 * checkbox and radio image indexes into the new node's own collection, so nested nodes inherit
 * them.
 */
namespace Alrano.Utilities.Forms.TreeView
{
    using System;
    using System.Windows.Forms;
    using Alrano.Utilities.CustomCollections;

    public class TreeNodeBaseCollection : RaisedEventsCollection<TreeNode>
    {
        /// <summary>
        /// Image index that checkbox nodes added here get; it is copied into each added node's
        /// child collection.
        /// </summary>
        internal int checkboxIndex_;

        /// <summary>
        /// Radio image index, passed down to children in the same way as the checkbox index.
        /// </summary>
        internal int radioIndex_;

        private readonly TreeView2 treeView_;
        
        private readonly TreeNodeBase node_;

        /// <summary>
        /// The node is kept only when it is a TreeNodeBase; otherwise node_ is null and every
        /// member takes the tree view path.
        /// </summary>
        internal TreeNodeBaseCollection(TreeView2 treeView, TreeNode node)
        {
            this.treeView_ = treeView;
            this.node_ = node as TreeNodeBase;
        }

        public TreeView2 TreeView
        {
            // Falls back to the owning node's tree view, which is null until that node sits in a
            // view.
            get { return this.treeView_ == null ? this.node_.TreeView as TreeView2 : this.treeView_; }
        }

        public int Add(TreeNodeBase value)
        {
            TreeNodeRadioButtonGroup radioGroup = value as TreeNodeRadioButtonGroup;

            if (value == null)
            {
                throw new ArgumentNullException("value", "Parameter cannot be null.");
            }

            int ret = -1;
            if (this.TreeView != null)
            {
                this.TreeView.SuspendItemCheckedEvent(true);
            }

            if (this.node_ != null)
            {
                // Going through the owner's Nodes collection keeps InternalNodes and this list in
                // step and expands the owner.
                ret = this.node_.Nodes.AddInternal(value);
            }
            else
            {
                ret = treeView_.Nodes.AddInternal(value);
            }

            if (this.TreeView != null)
            {
                this.TreeView.SuspendItemCheckedEvent(false);
            }

            // Children added under value later inherit these indexes; for example, a checkbox
            // index of 3 here becomes 3 in value's own collection.
            value.Nodes.checkboxIndex_ = this.checkboxIndex_;
            value.Nodes.radioIndex_ = this.radioIndex_;
            if (value is TreeNodeCheckBox)
            {
                // Checkbox nodes show the checkbox image whether or not they are selected.
                value.ImageIndex = this.checkboxIndex_;
                value.SelectedImageIndex = this.checkboxIndex_;
            }

            else if (radioGroup != null)
            {
                radioGroup.Nodes.radioIndex_ = this.radioIndex_;
                radioGroup.Nodes.checkboxIndex_ = this.checkboxIndex_;
            }

            return ret;
        }

        internal int AddInternal(TreeNodeBase value)
        {
            if (this.node_ != null)
            {
                this.node_.InternalNodes.Add(value);
                this.node_.ExpandAll();
            }
            else
            {
                this.treeView_.InternalNodes.Add(value);
                this.treeView_.ExpandAll();
            }
            // The owner is fully expanded after each add, and the returned number is the node's
            // position in this list.
            return List.Add(value);
        }

        public void Remove(TreeNodeBase value)
        {
            // The node is taken out of both this list and the owner's InternalNodes.
            if (this.node_ != null)
            {
                this.node_.InternalNodes.Remove(value);
            }
            else
            {
                this.treeView_.InternalNodes.Remove(value);
            }
            List.Remove(value);
        }

        public void Insert(int index, TreeNodeBase value)
        {
            if (this.node_ != null)
            {
                this.node_.InternalNodes.Insert(index, value);
            }
            else
            {
                this.treeView_.InternalNodes.Insert(index, value);
            }
            // Both lists are given the same index, so they must stay aligned for positions to
            // match.
            List.Insert(index, value);
        }

        public bool Contains(TreeNodeBase value)
        {
            return List.Contains(value);
        }

        public TreeNodeBase this[int index]
        {
            get { return List[index] as TreeNodeBase; }
        }

        /// <summary>
        /// Clearing this list also empties the owner's InternalNodes.
        /// </summary>
        protected override void OnClear()
        {
            base.OnClear();
            if (this.node_ != null)
            {
                this.node_.InternalNodes.Clear();
            }
            else
            {
                this.treeView_.InternalNodes.Clear();
            }
        }

    }
}
