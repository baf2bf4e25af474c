/*
 * Setting the attached IsDragSource property to true hooks three preview mouse handlers on the
 * element, and setting it false unhooks them. Mouse down finds the ancestor that sits directly on
 * a Canvas, records where inside it the grab happened and captures the mouse. Each move while the
 * left button is held places that container so the grab point stays under the cursor, then raises
 * the static event. Mouse up releases capture. The drag state lives in static fields, so only one
 * drag at a time is tracked across all elements.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Alrano.Utilities.DraggingSupport
{
	/// <summary>
	/// Lets an element set IsDragSource="True" be dragged across the Canvas that holds it (or its
	/// item container). Each move sets Canvas.Left/Top and raises SimulatorItemMovedEvent.
	/// </summary>
	public static class DragDropHelper
	{
		public static event EventHandler<SimulatorPositionEventArgs> SimulatorItemMovedEvent;

		public static readonly DependencyProperty IsDragSourceProperty =
			DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDropHelper),
				new UIPropertyMetadata(false, IsDragSourceChanged));

		/// <summary>
		/// Shared by every drag source: set on mouse down, and cleared on mouse up or when no
		/// Canvas ancestor exists.
		/// </summary>
		private static FrameworkElement draggedItem;
		private static UIElement draggedContainer;
		/// <summary>
		/// Cursor position inside the container at grab time. For example, a grab at (10,5) with
		/// the cursor at (100,50) on the canvas gives Left 90, Top 45.
		/// </summary>
		private static Point grabOffset;

		public static bool GetIsDragSource(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsDragSourceProperty);
		}

		public static void SetIsDragSource(DependencyObject obj, bool value)
		{
			obj.SetValue(IsDragSourceProperty, value);
		}

		private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = d as UIElement;
			if (element == null)
				return;

			if ((bool)e.NewValue)
			{
				element.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
				element.PreviewMouseMove += DragSource_PreviewMouseMove;
				element.PreviewMouseLeftButtonUp += DragSource_PreviewMouseLeftButtonUp;
			}
			else
			{
				element.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
				element.PreviewMouseMove -= DragSource_PreviewMouseMove;
				element.PreviewMouseLeftButtonUp -= DragSource_PreviewMouseLeftButtonUp;
			}
		}

		private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			draggedItem = sender as FrameworkElement;
			draggedContainer = CanvasChild(draggedItem);
			if (draggedContainer == null)
			{
				draggedItem = null;
				return;
			}

			grabOffset = e.GetPosition(draggedContainer);
			// Capture keeps move and up events coming to this element even when a fast drag leaves
			// its bounds.
			draggedItem.CaptureMouse();
			e.Handled = true;
		}

		private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			// Ignores moves from other drag sources and moves after the button was released
			// without an up event arriving here.
			if (draggedItem == null || sender != draggedItem || e.LeftButton != MouseButtonState.Pressed)
				return;

			// CanvasChild chose this container because its parent is a Canvas, so the cast holds
			// while the tree is unchanged.
			var canvas = (Canvas)VisualTreeHelper.GetParent(draggedContainer);
			Point position = e.GetPosition(canvas);
			position.Offset(-grabOffset.X, -grabOffset.Y);

			Canvas.SetLeft(draggedContainer, position.X);
			Canvas.SetTop(draggedContainer, position.Y);

			// The sender is null because the helper is static; Output is the dragged element, not
			// the container.
			if (SimulatorItemMovedEvent != null)
				SimulatorItemMovedEvent(null, new SimulatorPositionEventArgs(draggedItem, position));
		}

		private static void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (draggedItem == null)
				return;

			draggedItem.ReleaseMouseCapture();
			draggedItem = null;
			draggedContainer = null;
		}

		/// <summary>
		/// The element itself or its ancestor whose parent is a Canvas; null if none.
		/// </summary>
		private static UIElement CanvasChild(DependencyObject element)
		{
			// Walks up the visual tree and gives null at the root if no parent was a Canvas.
			while (element != null)
			{
				DependencyObject parent = VisualTreeHelper.GetParent(element);
				if (parent is Canvas)
					return element as UIElement;
				element = parent;
			}
			return null;
		}
	}
}
