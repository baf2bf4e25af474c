using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Alrano.Utilities.CustomCollections;

namespace Alrano.Utilities.Forms.TreeView
{
    /// <summary>
    /// Collection for TreeNodes
    /// </summary>
    public class TreeNodeRadioButtonCollection : RaisedEventsCollection<TreeNode>
    {
        internal TreeNodeRadioButtonCollection(TreeView2 treeView, TreeNode node)
        {
            treeView_ = treeView;
            node_ = node as TreeNodeRadioButtonGroup;
        }

        public TreeView2 TreeView
        {
            get
            {
                // A root collection uses its tree view. A group collection gets the tree view
                // through its node.
                if (treeView_ == null) return node_.TreeView as TreeView2;
                else return treeView_;
            }
        }

        public int Add(TreeNodeRadioButton value)
        {
            if (value == null) throw new ArgumentNullException("value", "Parameter cannot be null.");
            int number = -1;
            // Checked events are suspended while the node is added, so adding it does not raise
            // them.
            if (this.TreeView != null) this.TreeView.SuspendItemCheckedEvent(true);
            if (node_ != null)
            {
                number = node_.Nodes.AddInternal(value);
            }
            else
            {
                number = treeView_.Nodes.AddInternal(value);
            }
            if (this.TreeView != null) this.TreeView.SuspendItemCheckedEvent(false);

            // A new child inherits this collection's image indexes, so nested buttons draw the
            // same way.
            value.Nodes.checkboxIndex_ = this.checkboxIndex_;
            value.Nodes.radioIndex_ = this.radioIndex_;
            value.ImageIndex = radioIndex_;
            value.SelectedImageIndex = radioIndex_;
            return number;
        }

        private int AddInternal(TreeNodeBase value)
        {
            if (node_ != null)
            {
                node_.InternalNodes.Add(value);
                node_.ExpandAll();
            }
            else
            {
                treeView_.InternalNodes.Add(value);
                treeView_.ExpandAll();
            }
            // The node is added to the inner node list and the tree is expanded. The index
            // returned is the one in this list.
            return this.List.Add(value);
        }

        /// <summary>
        /// Removes the specific TreeNodeRadioButton from this collection.  
        /// </summary>
        /// <param name="value">The TreeNode to remove.</param>
        public void Remove(TreeNodeRadioButton value)
        {
            if (node_ == null)
            {
                treeView_.InternalNodes.Remove(value);
            }
            else
            {
                node_.InternalNodes.Remove(value);
            }
            this.List.Remove(value);
        }

        /// <summary>
        /// Inserts a TreeNodeRadioButton into this collection.
        /// </summary>
        /// <param name="index">The zero-based index location at which to insert the TreeNodeRadioButton</param>
        /// <param name="value">The TreeNodeRadioButton to insert into this group.</param>
        public void Insert(int index, TreeNodeRadioButton value)
        {
            // The node is inserted into the inner node list as well as this list.
            if (node_ == null)
            {
                treeView_.InternalNodes.Insert(index, value);
            }
            else
            {
                node_.InternalNodes.Insert(index, value);
            }
            this.List.Insert(index, value);
        }

        /// <summary>
        /// Returns a value indicating whether the Collection contains the specified TreeNodeRadioButton.
        /// </summary>
        /// <param name="value">The TreeNodeRadioButton.</param>
        /// <returns>True if the collection contains the TreeNodeRadioButton.</returns>
        public bool Contains(TreeNodeRadioButton value)
        {
            return this.List.Contains(value);
        }

        /// <summary>
        /// Gets the TreeNodeRadioButton for a specific location in this collection.
        /// </summary>
        public TreeNodeRadioButton this[int index]
        {
            get { return List[index] as TreeNodeRadioButton; }
        }

        protected override void OnClear()
        {
            base.OnClear();
            // The backing nodes are cleared as well, so the two lists stay the same.
            if (node_ != null) node_.InternalNodes.Clear();
            else treeView_.InternalNodes.Clear();
        }

        internal int checkboxIndex_;
        internal int radioIndex_;

        private TreeView2 treeView_;
        private TreeNodeRadioButtonGroup node_;
    }
}
