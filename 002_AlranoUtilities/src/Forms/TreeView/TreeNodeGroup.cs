using System.Runtime.Serialization;

namespace Alrano.Utilities.Forms.TreeView
{

	/// <summary>
	/// TreeNodeGroup is the node that other nodes can group under.
	/// It does not contain a Device within it, 
	/// rather it acts as a container node using the subdevices & subelements labels.
	/// </summary>
	[System.Serializable]
	public class TreeNodeGroup : TreeNodeBase
	{
		/// <summary>
		/// A plain container node that only groups child nodes. All of its behaviour comes from
		/// TreeNodeBase.
		/// </summary>
		public TreeNodeGroup(string text)
			: base(text)
		{
		}

		public TreeNodeGroup(string text, int imageIndex, int selectedImageIndex)
			: base(text, imageIndex, selectedImageIndex)
		{
		}

		/// <summary>
		/// Needed so that [Serializable] deserialization can rebuild the node through the base
		/// constructor.
		/// </summary>
		protected TreeNodeGroup(SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
