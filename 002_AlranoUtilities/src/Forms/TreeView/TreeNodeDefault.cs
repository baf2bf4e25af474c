using System;
using System.Runtime.Serialization;

namespace Alrano.Utilities.Forms.TreeView
{
  /// <summary>
  /// Simple TreeNode with a string that can contain a path.
  /// </summary>
  /// 
  [Serializable]
  public class TreeNodeDefault : TreeNodeBase
  {
    #region Constructors (2)

    public TreeNodeDefault(string text)
      : base(text)
    {
      Text = text;
    }

    # region Custom Serialization

    /// <summary>
    /// Initializes a new instance of the <see cref="TreeNodeDefault"/> class with serialized data.
    /// </summary>
    /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data.</param>
    /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
    protected TreeNodeDefault(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    #endregion

    #endregion

    #region Methods (1)

    // Protected / Internal Methods (1) 

    protected internal override void UpdateCheckState()
    {
      base.UpdateCheckState();

      int imageIndex = -1;

      // The node must belong to a TreeView2; otherwise the cast gives null and reading
      // CheckBoxIndex throws.
      var _TreeView = TreeView as TreeView2;

      // Images come in pairs: CheckBoxIndex shows unchecked and the next index shows checked.
      imageIndex = Checked ? _TreeView.CheckBoxIndex + 1 : _TreeView.CheckBoxIndex;

      // Selected image follows the same index, so a selected node still shows its check state.
      ImageIndex = imageIndex;
      SelectedImageIndex = imageIndex;
    }

    #endregion
  }
}
