using System;
using System.Windows;

namespace Alrano.Utilities.DraggingSupport
{
	/// <summary>
	/// The simulator item being dragged and its new position on the canvas.
	/// </summary>
	public class SimulatorPositionEventArgs : EventArgs
	{
		public SimulatorPositionEventArgs(object output, Point position)
		{
			Output = output;
			Position = position;
		}

		public object Output { get; private set; }

		public Point Position { get; private set; }
	}
}
