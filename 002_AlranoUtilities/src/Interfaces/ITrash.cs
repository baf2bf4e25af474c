/*
 * Handles a drag-and-drop onto a trash target through Windows Forms drag arguments.
 */
using System.Windows.Forms;

namespace Alrano.Utilities.Interfaces {
	public interface ITrash {
		void OnTrashDragDrop(object sender, DragEventArgs e);
	}
}
