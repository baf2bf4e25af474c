/*
 * Builds a TreeView2 from an object graph by reflection and writes check changes back into that
 * graph. RefreshTree stores the object in SelectedObject. GenerateSubTree then recursively turns
 * collections, and properties marked with ReflectionTreeDisplayAttribute, into nodes. UpdateTree
 * swaps the result in as the root while ItemChecked is suspended. When a check box or radio group
 * changes, OnItemChecked takes the PropertyInfo held in the node's UserData and assigns the new
 * value to SelectedObject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Alrano.Utilities.Attributes;
using Alrano.Utilities.Interfaces;
using System.Collections;

namespace Alrano.Utilities.Forms.TreeView
{
    /// <summary>
    /// Dynamically generate a treeview control based on your data structure.
    /// Nodes are found via Reflection and a custom attribute.
    /// </summary>
    public class TreeViewReflection : TreeView2
    {
        #region Member Variables

        /// <summary>
        /// Index the ImageList returned for the window-coloured blank image added by AddImages; it
        /// stays 0 until AddImages runs.
        /// </summary>
        private int clearImageIndex_ = 0;
        /// <summary>
        /// Root of the displayed graph, and the object that OnItemChecked writes property values
        /// into.
        /// </summary>
        private object _selectedObject;
        private System.ComponentModel.Container components = null;

        #endregion

        #region Constructor
        /// <summary>
        /// Adds the control to the container so the container disposes it; a null container throws
        /// before InitializeComponent runs.
        /// </summary>
        public TreeViewReflection(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        public TreeViewReflection()
            : base()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Replaces the whole tree with tnb, or empties it when tnb is null. The
        /// SuspendItemCheckedEvent true/false calls must stay paired, because the base class raises
        /// ItemChecked only while its counter is zero.
        /// </summary>
        private void UpdateTree(TreeNodeBase tnb)
        {
            this.Cursor = Cursors.WaitCursor;

            this.BeginUpdate();
            this.SuspendItemCheckedEvent(true);

            this.Nodes.Clear();
            if (tnb != null)
                this.Nodes.Add(tnb);

            this.SuspendItemCheckedEvent(false);

            if (this.Nodes.Count >= 1)
                this.Nodes[0].EnsureVisible();

            this.EndUpdate();

            this.Cursor = Cursors.Default;
        }
        
        public void RefreshTree(object selection)
        {
            this.SelectedObject = selection;
            TreeNodeBase tnb = GenerateSubTree(SelectedObject);

            // A null or collection selection uses the generated subtree directly, and null gives
            // an empty tree. Any other object gets a root that carries its ToString text and the
            // object as Tag, with the property subtree beneath it.
            if (SelectedObject == null || SelectedObject is System.Collections.IEnumerable)
            {
                UpdateTree(tnb);
                return;
            }

            TreeNodeBase node;
            node = new TreeNodeDefault(SelectedObject.ToString());
            node.Tag = SelectedObject;
            node.Nodes.Add(GenerateSubTree(SelectedObject));

            UpdateTree(node);
        }

        /// <summary>
        /// Returns null for a null object, and for a non-collection object with no readable marked
        /// property, so callers skip such values.
        /// </summary>
        private TreeNodeBase GenerateSubTree(object o)
        {
            TreeNodeBase node = null;
            if (o != null)
            {
                IEnumerable enumerator;
                enumerator = o as System.Collections.IEnumerable;
                // If collection, add each item as a tree node.

                if (enumerator != null)
                {
                    ReflectionTreeDisplayAttribute[] parentAttributes =
                        (ReflectionTreeDisplayAttribute[])o.GetType().GetCustomAttributes(
                            typeof(ReflectionTreeDisplayAttribute), true);

                    // Labels a collection with the Category of the first
                    // ReflectionTreeDisplayAttribute on its class, inherited ones included, or
                    // with its ToString when there is none.
                    string description = parentAttributes != null &&
                        parentAttributes.Length > 0 ? parentAttributes[0].Category : o.ToString();

                    node = new TreeNodeDefault(description);
                    node.Tag = o;

                    // Items whose subtree is null are dropped. For example, an item that is
                    // neither a collection nor has a readable marked property adds no node.
                    foreach (object item in enumerator)
                    {
                        IReflectionTreeNode imple = item as IReflectionTreeNode;
                        TreeNodeBase child;
                        child = GenerateSubTree(item);
                        if (child != null)
                        {
                            // Overwrites the text set by the recursive call: DisplayName for
                            // IReflectionTreeNode items, ToString for all others.
                            if (imple != null)
                            {
                                child.Text = imple.DisplayName;
                            }
                            else
                            {
                                child.Text = item.ToString();
                            }
                            child.Tag = item;
                            node.Nodes.Add(child);
                        }
                    }
                }
                else
                {
                    //Recursively expand each class and its children
                    PropertyInfo[] properties;
                    // Scans the public properties in the order reflection returns them, and that
                    // order sets the order of the children.
                    properties = o.GetType().GetProperties();
                    foreach (PropertyInfo property in properties)
                    {
                        ReflectionTreeDisplayAttribute[] att;
                        att = (ReflectionTreeDisplayAttribute[])
                            property.GetCustomAttributes(
                            typeof(ReflectionTreeDisplayAttribute), true);
                        if (property.CanRead && att.GetLength(0) != 0 || property is IEnumerable)
                        {
                            // One node, labelled by the first marked property, takes the subtrees
                            // of all of them.
                            if (node == null)
                            {
                                node = new TreeNodeDefault(att[0].Category);
                                node.Tag = o;
                            }
                            // A null value yields no subtree, so no child is added for it.
                            object value = property.GetValue(o, null);
                            TreeNodeBase child = GenerateSubTree(value);
                            // A collection-valued property replaces the node built so far with
                            // the collection subtree and stops scanning further properties.
                            if (value is IEnumerable)
                            {
                                node = child;
                                break;
                            }
                            if (child != null)
                            {
                                child.Tag = value;
                                node.Nodes.Add(child);
                            }
                        }
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// Will find the node with the specified Tag object.
        /// This should be performed on the root node or it's children..
        /// </summary>
        /// <param name="nodeToSelect">System.Windows.Forms.TreeNode</param>
        public void SelectNodeByTag(TreeNode nodeToSelect)
        {
            // Descends from the first root through first children Level - 2 times, then takes the
            // child at the index of nodeToSelect's parent. It then looks for a child whose Tag is
            // the same instance. For example, a level-3 node steps once to the root's first child,
            // then picks that node's child at the parent's index. If nothing matches, the
            // selection is left unchanged.
            TreeNode selectedNode = Nodes[0];

            for (int i = 0; i < (nodeToSelect.Level - 2); i++)
                selectedNode = selectedNode.Nodes[0];

            selectedNode = selectedNode.Nodes[nodeToSelect.Parent.Index];

            foreach (TreeNodeBase node2 in selectedNode.Nodes)
            {
                //Use object.ReferenceEquals:
                //objects satisfied by the Equals method may still be different instances.
                if (object.ReferenceEquals(node2.Tag, nodeToSelect.Tag))
                {
                    SelectedNode = node2;
                    break;
                }
            }
        }

        /// <summary>
        /// Setting this only stores the object; RefreshTree must be called to rebuild the nodes.
        /// </summary>
        [Category("Data"), Browsable(true)]
        public object SelectedObject
        {
            get
            {
                return _selectedObject;
            }
            set
            {
                _selectedObject = value;
            }
        }

        /// <summary>
        /// Each call appends another blank image and stores its index. The base method then adds
        /// its four check box and radio images on its first run and replaces them in place on later
        /// runs.
        /// </summary>
        protected override void AddImages()
        {
            //must be done before we call our base, else we have clearIndex.
            Bitmap bitmap;
            Graphics bitmapGrafhix;
            Size sz = this.ImageList.ImageSize;
            bitmap = new Bitmap(sz.Width, this.ImageList.ImageSize.Height);
            bitmapGrafhix = Graphics.FromImage(bitmap);

            try
            {
                int width = this.ImageList.ImageSize.Width;
                int height = this.ImageList.ImageSize.Height;
                bitmapGrafhix.FillRectangle(SystemBrushes.Window, new Rectangle(0, 0, width, height));
                this.clearImageIndex_ = ImageList.Images.Add(bitmap, Color.Transparent);
            }
            finally
            {
                if (bitmapGrafhix != null)
                    bitmapGrafhix.Dispose();
            }
            bitmap.Dispose();
            base.AddImages();
        }

        /// <summary>
        /// TreeViewRadioBox now checks and saves the value of a given 
        /// RadioButtonGroup leaf.
        /// </summary>
        protected override void OnItemChecked(TreeViewEventArgs e)
        {
            // Returns early for nodes that are not TreeNodeBase or have no UserData, so
            // ItemChecked subscribers are not notified about them.
            TreeNodeBase tnb = e.Node as TreeNodeBase;
            if (tnb == null || tnb.UserData == null)
                return;
            // UserData is taken as a property of SelectedObject's type, and the value goes to
            // SelectedObject, not to the node's Tag. A check box writes its bool. A radio group's
            // SelectedItemValue text is parsed, ignoring case, as a member name of the property's
            // enum type, so "high" sets Priority.High.
            PropertyInfo pi = tnb.UserData as PropertyInfo;

            //get value from tree and assign to tag object.
            if(e.Node is TreeNodeCheckBox)
                pi.SetValue(this._selectedObject, tnb.Checked, null);
            else if (e.Node is TreeNodeRadioButtonGroup)
                pi.SetValue(this._selectedObject, 
                Enum.Parse(pi.PropertyType, 
                ((TreeNodeRadioButtonGroup)e.Node).SelectedItemValue.ToString(),
                true), null);

            // Subscribers are notified only after the property has been written, so they see the
            // new value.
            base.OnItemChecked(e);
        }

        /// <summary>
        /// Disposes the designer container only when disposing is true, then lets the base control
        /// release its own resources.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }

}
