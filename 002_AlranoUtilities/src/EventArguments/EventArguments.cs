using System;
using System.Drawing;
using System.Windows.Forms;
using Alrano.Utilities.Enums;
using Alrano.Utilities.Properties;
using System.Collections.Generic;

namespace Alrano.Utilities.EventArguments
{
    /// <summary>
    /// Carries a status message plus the colour and icon to show with it. Both are derived from
    /// MessageType when it names a known alert type.
    /// </summary>
    public class MessageEventArgs : System.EventArgs
    {
        #region Constructor
        public MessageEventArgs() { }
        public MessageEventArgs(string message)
        {
            Message = message;
        }
        public MessageEventArgs(Icon icon, Color color, string message)
        {
            Message = message;
            // Custom makes the getters fall through to the stored colour and icon, so the values
            // given here are the ones shown.
            MessageType = AlertType.Custom;
            MessageColor = color;
            // A null icon keeps the default Ready icon instead of clearing it.
            if (icon != null)
            {
                MessageIcon = icon;
            }
        }
        public MessageEventArgs(AlertType messageType, string message)
        {
            MessageType = messageType;
            Message = message;
        }
        #endregion Constructor

        #region Private Variables --------------------------------------------------------------

        private Color _messageColor = SystemColors.Control;
        private Icon _messageIcon = Resources.Ready;

        #endregion Private Variables

        #region Properties ---------------------------------------------------------------------

        public string Message { get; private set; }

        public AlertType MessageType { get; private set; }

        public Color MessageColor 
        {
            get
            {
                // The alert type takes precedence over the stored value. Types without a case
                // here, such as Informational and Succeed, fall back to the stored colour, which
                // defaults to SystemColors.Control.
                switch (MessageType)
                {
                    case AlertType.Error:
                        return Color.LightPink;
                    case AlertType.Warning:
                        return Color.Cornsilk;
                    case AlertType.InformationalColored:
                        return Color.AliceBlue;
                    default:
                        return _messageColor;
                }
            }
            private set
            {
                _messageColor = value;
            }
        }

        public Icon MessageIcon 
        {
            get
            {
                // Types not listed here, including the default type of the parameterless
                // constructor, show the stored icon, which defaults to Ready.
                switch (MessageType)
                {
                    case AlertType.Informational:
                    case AlertType.InformationalColored:
                        return Resources.Info;
                    case AlertType.Warning: 
                        return Resources.Warning1;
                    case AlertType.Error:
                        return SystemIcons.Error;
                    case AlertType.Succeed:
                        return Resources.Succeed;
                    default:
                        return _messageIcon;
                }
            }
            private set
            {
                _messageIcon = value;
            }
        }

        #endregion Properties
    }
}

namespace Alrano.Utilities.Forms.TreeView
{
	/// <summary>
	/// TreeNodeBase is the base class all for TreeNodes.
	/// Inheritors should define GroupNode and ObjectNode classes.
	/// </summary>
	[Serializable]
	public abstract class TreeNodeBase : System.Windows.Forms.TreeNode
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		protected TreeNodeBase()
			: base()
		{
			this.treeNodeBaseCollection_ = new TreeNodeBaseCollection(this.TreeView as TreeView2, this);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text"></param>
		/// <param name="imageIndex"></param>
		/// <param name="selectedImageIndex"></param>
		protected TreeNodeBase(string text, int imageIndex, int selectedImageIndex)
			: this(text)
		{
			this.Text = text;
			this.ImageIndex = imageIndex;
			this.SelectedImageIndex = selectedImageIndex;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected TreeNodeBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			this.treeNodeBaseCollection_ = new TreeNodeBaseCollection(this.TreeView as TreeView2, this);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text"></param>
		protected TreeNodeBase(string text)
			: base()
		{
			this.Text = text;
			// The node is not yet in any tree at construction, so TreeView is null and the
			// collection starts without a TreeView2.
			this.treeNodeBaseCollection_ = new TreeNodeBaseCollection(this.TreeView as TreeView2, this);
		}

		#endregion //Constructors

		#region Members

		private object userData_;

		/// <summary>
		/// UserData for this node
		/// holds an object that is useful for the owner
		/// </summary>
		public object UserData
		{
			get { return this.userData_; }
			set { this.userData_ = value; }
		}
		private TreeNodeBaseCollection treeNodeBaseCollection_;

		/// <summary>
		/// Nodes. Hide base nodes & returns treeNodeBaseCollection_.
		/// </summary>
		public virtual TreeNodeBaseCollection Nodes
		{
			get { return this.treeNodeBaseCollection_; }
		}

		#endregion //Members

		#region Methods

		/// <summary>
		/// Return the internal nodes collection.
		/// </summary>
		internal System.Windows.Forms.TreeNodeCollection InternalNodes
		{
			get { return base.Nodes; }
		}

		/// <summary>
		/// Remove the node from the series that it belongs to.
		/// </summary>
		public void Remove()
		{
			// The node is first detached through the wrapper collection that owns it, then through
			// the base TreeNode. A node with no TreeNodeBase parent is detached from its TreeView2,
			// if it sits in one.
			if (this.Parent is TreeNodeBase)
			{
				TreeNodeBase node = (TreeNodeBase)this.Parent;
				node.Nodes.Remove(this);
			}
			else
			{
				TreeView2 tv = this.TreeView as TreeView2;
				if (tv != null)
					tv.Nodes.Remove(this);
			}

			base.Remove();
		}

		/// <summary>
		/// Updates CheckState by searching children node.
		/// </summary>
		protected internal virtual void UpdateCheckState()
		{
		}

		#endregion //Methods
	}
}
