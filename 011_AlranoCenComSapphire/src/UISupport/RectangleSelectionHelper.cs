/*
 * Draws a marquee rectangle as an adorner over an items control and selects the ILayout items it
 * touches. Attached properties set it up: IsRectangleSource records the items control in one
 * shared instance, MouseController hooks an element's preview mouse events to that instance,
 * AdornerUIElement supplies the coordinate space and adorner layer for the rectangle, and
 * IControlManager receives the selection changes. A left press records the anchor point and
 * decides whether drawing is allowed. Mouse moves create the rectangle once the pointer passes the
 * drag thresholds, then resize it and re-evaluate selection, and a button release removes it. All
 * drag state lives in the single instance, so only the most recently registered items control is
 * served.
 */
#region Using declarations
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Alrano.LightbarDesigner.Interfaces;
using Alrano.LightbarDesigner.UISupport;
using Alrano.IO.Interfaces;
#endregion

namespace Alrano.CenCom.Sapphire.UISupport
{
	/// <summary>
	/// Singleton class, used to add RectangleSelection adorner functionality to an items control.
	/// </summary>
	public class RectangleSelectionHelper : DependencyObject
	{
		/// <summary>
		/// Created lazily by Instance and shared by every element that uses these attached
		/// properties.
		/// </summary>
		static RectangleSelectionHelper instance;
		/// <summary>
		/// Null whenever no marquee is on screen; the mouse handlers treat null as "no marquee drag
		/// in progress".
		/// </summary>
		AdornerRectangle adornerRectangle;
		/// <summary>
		/// Flag that denotes whether or not to draw the adorner rectangle.
		/// </summary>
		bool drawRectangle;
		/// <summary>
		/// Anchor corner of the marquee, in AdornerUIElement coordinates, or in item-host
		/// coordinates when that property is unset.
		/// </summary>
		Point mouseDownPosition;
		Point sourceContainerMousePosition;
		/// <summary>
		/// The first Panel-derived element under the items control, looked up again on each press.
		/// </summary>
		FrameworkElement sourceItemHost;
		/// <summary>
		/// Set by IsRectangleSourceChanged and not cleared when that property goes back to false.
		/// </summary>
		ItemsControl sourceItemsControl;
		DataFormat format = DataFormats.GetDataFormat("DragDropItemsControl");
		

		/// <summary>
		/// Gets an instance of this singleton class.
		/// </summary>
		public static RectangleSelectionHelper Instance
		{
			get
			{
				// Every static callback reaches the shared drag state through this property.
				if (instance == null)
				{
					instance = new RectangleSelectionHelper();
				}

				return instance;
			}
		}

		#region DependencyProperties

		/// <summary>
		/// Element whose coordinates are used for press and move positions, whose adorner layer
		/// hosts the rectangle, and into whose space item positions are translated for hit testing.
		/// </summary>
		public static readonly DependencyProperty AdornerUIElementProperty =
			   DependencyProperty.RegisterAttached(
					"AdornerUIElement",
					typeof(UIElement),
					typeof(RectangleSelectionHelper),
					new UIPropertyMetadata(null));

		public static UIElement GetAdornerUIElement(DependencyObject obj)
		{
			return (UIElement)obj.GetValue(AdornerUIElementProperty);
		}

		public static void SetAdornerUIElement(DependencyObject obj, UIElement value)
		{
			obj.SetValue(AdornerUIElementProperty, value);
		}


		/// <summary>
		/// Read from the source items control; receives SetSelected for each item during a drag and
		/// PreviewMouseLeftButtonUp(null) for a click on empty space.
		/// </summary>
		public static readonly DependencyProperty IControlManagerProperty =
			   DependencyProperty.RegisterAttached(
					"IControlManager",
					typeof(IControlManager),
					typeof(RectangleSelectionHelper),
					new UIPropertyMetadata(null));

		public static IControlManager GetIControlManager(DependencyObject obj)
		{
			return (IControlManager)obj.GetValue(IControlManagerProperty);
		}

		public static void SetIControlManager(DependencyObject obj, IControlManager value)
		{
			obj.SetValue(IControlManagerProperty, value);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the items control allows for selection to be
		/// performed using a selection marquee.
		/// </summary>
		public static readonly DependencyProperty IsRectangleSourceProperty =
			 DependencyProperty.RegisterAttached(
				"IsRectangleSource",
				typeof(bool),
				typeof(RectangleSelectionHelper),
				new UIPropertyMetadata(false, IsRectangleSourceChanged));

		public static bool GetIsRectangleSource(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsRectangleSourceProperty);
		}

		public static void SetIsRectangleSource(DependencyObject obj, bool value)
		{
			obj.SetValue(IsRectangleSourceProperty, value);
		}

		/// <summary>
		/// Set on the items control; the change callback moves the mouse handlers from the old
		/// element to the new one.
		/// </summary>
		public static readonly DependencyProperty MouseControllerProperty =
			   DependencyProperty.RegisterAttached(
					"MouseController",
					typeof(UIElement),
					typeof(RectangleSelectionHelper),
					new FrameworkPropertyMetadata(
						null, MouseControllerChanged));

		public static UIElement GetMouseController(DependencyObject obj)
		{
			return (UIElement)obj.GetValue(MouseControllerProperty);
		}

		public static void SetMouseController(DependencyObject obj, UIElement value)
		{
			obj.SetValue(MouseControllerProperty, value);
		}
			
		#endregion DependencyProperties

		#region DependencyProperty callbacks

		static void IsRectangleSourceChanged(
			DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			ItemsControl itemsControl = obj as ItemsControl;
			// Only a true value on an ItemsControl registers it; a later registration replaces the
			// earlier one.
			if (itemsControl != null &&
				Object.Equals(e.NewValue, true))
			{
				Instance.sourceItemsControl = itemsControl;
			}
		}

		/// <summary>
		/// Moves the left-button and move handlers from the old element to the new one when the
		/// target is an ItemsControl.
		/// </summary>
		static void IsAdornerUIElementChanged(
			DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			ItemsControl itemsControl = obj as ItemsControl;

			if (itemsControl != null)
			{
				UIElement sourceItemsControl = e.NewValue as UIElement;
				if (sourceItemsControl != null)
				{
					sourceItemsControl.PreviewMouseLeftButtonDown +=
						 new MouseButtonEventHandler(Instance.AdornerSource_PreviewMouseLeftButtonDown);
					sourceItemsControl.PreviewMouseLeftButtonUp +=
						 new MouseButtonEventHandler(Instance.AdornerSource_PreviewMouseLeftButtonUp);
					sourceItemsControl.PreviewMouseMove +=
						 new MouseEventHandler(Instance.AdornerSource_PreviewMouseMove);
				}

				sourceItemsControl = e.OldValue as UIElement;
				if (sourceItemsControl != null)
				{
					sourceItemsControl.PreviewMouseLeftButtonDown -=
						 new MouseButtonEventHandler(Instance.AdornerSource_PreviewMouseLeftButtonDown);
					sourceItemsControl.PreviewMouseLeftButtonUp -=
						 new MouseButtonEventHandler(Instance.AdornerSource_PreviewMouseLeftButtonUp);
					sourceItemsControl.PreviewMouseMove -=
						 new MouseEventHandler(Instance.AdornerSource_PreviewMouseMove);
				}

			} // if (itemsControl != null)
		}

		/// <summary>
		/// If the new value is not null, hook up the mouse events. If the old value is not 
		/// null, unhook from the mouse events.
		/// </summary>
		static void MouseControllerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			// Non-ItemsControl targets are ignored, so no handlers are attached for them.
			ItemsControl itemsControl = obj as ItemsControl;

			if (itemsControl != null)
			{
				UIElement sourceItemsControl = e.NewValue as UIElement;
				if (sourceItemsControl != null)
				{
					sourceItemsControl.PreviewMouseLeftButtonDown +=
						 new MouseButtonEventHandler(Instance.AdornerSource_PreviewMouseLeftButtonDown);
					sourceItemsControl.PreviewMouseLeftButtonUp +=
						 new MouseButtonEventHandler(Instance.AdornerSource_PreviewMouseLeftButtonUp);
					sourceItemsControl.PreviewMouseRightButtonDown +=
						 new MouseButtonEventHandler(Instance.AdornerSource_PreviewMouseRightButtonDown);
					sourceItemsControl.PreviewMouseRightButtonUp +=
						 new MouseButtonEventHandler(Instance.AdornerSource_PreviewMouseRightButtonUp);
					sourceItemsControl.PreviewMouseMove +=
						 new MouseEventHandler(Instance.AdornerSource_PreviewMouseMove);
				}

				// Removing with a newly built delegate works because delegates compare equal when
				// target and method match, and Instance is always the same object.
				sourceItemsControl = e.OldValue as UIElement;
				if (sourceItemsControl != null)
				{
					sourceItemsControl.PreviewMouseLeftButtonDown -=
						 new MouseButtonEventHandler(Instance.AdornerSource_PreviewMouseLeftButtonDown);
					sourceItemsControl.PreviewMouseLeftButtonUp -=
						 new MouseButtonEventHandler(Instance.AdornerSource_PreviewMouseLeftButtonUp);
					sourceItemsControl.PreviewMouseRightButtonDown -=
						 new MouseButtonEventHandler(Instance.AdornerSource_PreviewMouseRightButtonDown);
					sourceItemsControl.PreviewMouseRightButtonUp -=
						 new MouseButtonEventHandler(Instance.AdornerSource_PreviewMouseRightButtonUp);
					sourceItemsControl.PreviewMouseMove -=
						 new MouseEventHandler(Instance.AdornerSource_PreviewMouseMove);
				}

			} // if (itemsControl != null)
		}

		#endregion DependencyProperty callbacks

		#region Private helper methods

		/// <summary>
		/// Iterate through the children, finding those that intersect with the rectangle bounds.
		/// Perform item selection on those that fall within.
		/// </summary>
		void FindSelectedChildren(UIElement uiElement)
		{
			// Without a rectangle there are no bounds to test, so selection is left unchanged.
			if (adornerRectangle == null)
			{
				return;
			}

			// Built from the rectangle's own location and size, so it is in AdornerUIElement
			// coordinates.
			Rect targetRectangle = new Rect(
				   adornerRectangle.Location, new Size(adornerRectangle.Width, adornerRectangle.Height));

			ItemsControl targetItemsControl = uiElement as ItemsControl;

			if (targetItemsControl != null)
			{
				// Only find the primatives and devices.
				IEnumerable<ILayout> ilayouts = targetItemsControl.Items.OfType<ILayout>();

				// Iterate through each layout object in the collection.
				foreach (ILayout ilayout in ilayouts)
				{
					if (ilayout != null)
					{
						// Get the rectangle of the current layout.
						Point positionPoint = targetItemsControl.TranslatePoint(
							new Point(ilayout.Left, ilayout.Top),
							GetAdornerUIElement(targetItemsControl));
						// Only the item's top-left is translated into the adorner element's space;
						// width and height are used unscaled. For example, an item at Left 10, Top
						// 20, sized 30 by 30, and a marquee at (0,0) sized 15 by 25 overlap, so
						// the item is selected.
						Rect targetItemRect = new Rect(
							positionPoint.X, positionPoint.Y, ilayout.Width, ilayout.Height);

						// Select or deselect based on whether the rectangles intersect.
						IControlManager controlManager = GetIControlManager(sourceItemsControl);
						if (controlManager != null)
						{
							// Every item receives a value, so items outside the marquee are
							// deselected and the marquee replaces the selection rather than adding
							// to it.
							controlManager.SetSelected(ilayout, targetRectangle.IntersectsWith(targetItemRect));
						}
					}
				}
			}
		}

		/// <summary>
		/// Follows only the first child at each level, recursing downward. It matches when the
		/// child's direct base type equals the requested type, so a class deriving straight from
		/// Panel matches, while a deeper subclass does not. Returns null if the chain ends first.
		/// </summary>
		FrameworkElement GetItemHost(Visual targetItemsControl, Type type)
		{
			Visual visual = null;
			if (VisualTreeHelper.GetChildrenCount(targetItemsControl) > 0)
			{
				visual = (Visual)VisualTreeHelper.GetChild(targetItemsControl, 0);
				if (visual.GetType().BaseType == type)
				{
					return visual as FrameworkElement;
				}
				else
				{
					return GetItemHost(visual, type);
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the element or its nearest ancestor that holds mouse capture, or the first
		/// ComboBoxItem ancestor; otherwise null.
		/// </summary>
		IInputElement GetMouseOverControl(IInputElement inputElement)
		{
			if (inputElement != null && inputElement.IsMouseCaptured)
			{
				return inputElement;
			}

			DependencyObject parent = VisualTreeHelper.GetParent(inputElement as DependencyObject);
			while (parent != null)
			{
				IInputElement parentControl = parent as IInputElement;
				if (parentControl != null && parentControl.IsMouseCaptured)
				{
					return parentControl;
				}
				if (parentControl is ComboBoxItem)
				{
					return parentControl;
				}
				parent = VisualTreeHelper.GetParent(parent);
			}
			return null;
		}

		/// <summary>
		/// Get the offset of the childObject against the parent.
		/// </summary>
		Point GetOffset(UIElement childObject, UIElement parent)
		{
			// Returns (0,0) when parent is a visual ancestor of childObject; otherwise it
			// translates the child's origin into the parent's space.
			Point offset = new Point(0, 0);
			DependencyObject child = VisualTreeHelper.GetParent(childObject);
			while (child != null)
			{
				if (child == parent)
				{
					return offset;
				}
				child = VisualTreeHelper.GetParent(child);
			}
			return childObject.TranslatePoint(new Point(0, 0), parent as UIElement);
		}

		/// <summary>
		/// Checks to see if the mouse has moved far enough to begin performing an item drag and drop.
		/// </summary>
		public static bool IsMovementBigEnough(Point initialMousePosition, Point currentPosition)
		{
			// The thresholds are string resources parsed on every call with the current culture.
			// Either axis alone is enough; with thresholds of 4, a move of (3,5) passes.
			return
				Math.Abs(currentPosition.X - initialMousePosition.X) >= double.Parse(Properties.Strings.MinimumHorizontalDragDistance) ||
				Math.Abs(currentPosition.Y - initialMousePosition.Y) >= double.Parse(Properties.Strings.MinimumVerticalDragDistance);
		}

		/// <summary>
		/// Refresh the rectangle dimensions on a mouse move event.
		/// </summary>
		void RefreshRectanglePosition(Point mousePos, FrameworkElement frameworkElement)
		{
			if (sourceItemsControl == null)
			{
				return;
			}

			if (adornerRectangle == null)
			{
				return;
			}

			// Starts from the press point, and only an axis being dragged backwards moves it.
			// For example, with a press at X=100 and the mouse at X=60, the width is 40 and the
			// left edge is 60.
			Point newPoint = mouseDownPosition;

			// check if we are out of bounds and invalidate it
			if (mousePos.X < 0)
			{
				// Clamping keeps the marquee inside the element's bounds, which requires mousePos
				// to be in that element's coordinates.
				mousePos.X = 0;
			}

			if (mousePos.X > frameworkElement.ActualWidth)
			{
				mousePos.X = frameworkElement.ActualWidth;
			}

			if (mousePos.Y < 0)
			{
				mousePos.Y = 0;
			}

			if (mousePos.Y > frameworkElement.ActualHeight)
			{
				mousePos.Y = frameworkElement.ActualHeight;
			}

			if (mouseDownPosition.X < mousePos.X)
			{
				// Rectangle is being drawn from left to right.
				adornerRectangle.Width = mousePos.X - mouseDownPosition.X;
			}
			else
			{
				// Rectangle is being drawn from right to left
				adornerRectangle.Width = mouseDownPosition.X - mousePos.X;
				newPoint.X = mousePos.X;
			}

			if (mouseDownPosition.Y < mousePos.Y)
			{
				// Rectangle is being draw from top to bottom
				adornerRectangle.Height = mousePos.Y - mouseDownPosition.Y;
			}
			else
			{
				// Rectangle is being drawn from bottom to top
				adornerRectangle.Height = mouseDownPosition.Y - mousePos.Y;
				newPoint.Y = mousePos.Y;
			}

			// The rectangle is repositioned only when its anchor changes, but always redrawn,
			// because its size may have changed.
			if (adornerRectangle.Location != newPoint)
			{
				adornerRectangle.SetPosition(newPoint.X, newPoint.Y);
			}
			adornerRectangle.InvalidateVisual();
		}

		/// <summary>
		/// Rejects presses where the visual tree search from the clicked element finds a Button or
		/// ComboBox, so clicks on those controls never start a marquee.
		/// </summary>
		bool ValidateMouseDown(DependencyObject originalSource, UIElement uiElement)
		{
			if (VisualTreeHelperExtended.SearchVisualTree(originalSource, typeof(Button)) != null)
			{
				return false;
			}
			if (VisualTreeHelperExtended.SearchVisualTree(originalSource, typeof(ComboBox)) != null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The three drag handlers below refuse drops by reporting no effect and marking the event
		/// handled.
		/// </summary>
		void TopWindow_DragEnter(object sender, DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
			e.Handled = true;
		}

		void TopWindow_DragLeave(object sender, DragEventArgs e)
		{
			e.Handled = true;
		}

		void TopWindow_DragOver(object sender, DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
			e.Handled = true;
		}

		void TopWindow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
		}

		void TopWindow_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
		}

		void TopWindow_PreviewMouseMove(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// Requires sourceItemsControl to be set. The rectangle starts at zero size on the anchor
		/// point. If no adorner layer is found, adornerRectangle stays null and the next qualifying
		/// move tries again.
		/// </summary>
		void CreateAdornerRectangle()
		{
			UIElement uiElement =
				(UIElement)sourceItemsControl.GetValue(RectangleSelectionHelper.AdornerUIElementProperty);
			AdornerLayer adornerLayer = GetAdornerLayer(uiElement);
			if (adornerLayer != null)
			{
				adornerRectangle = new AdornerRectangle(uiElement, adornerLayer)
				{
					Width = 0,
					Height = 0
				};
				adornerRectangle.SetPosition(mouseDownPosition.X, mouseDownPosition.Y);
			}
		}

		AdornerLayer GetAdornerLayer(UIElement source)
		{
			// When a ScrollContentPresenter is found, the layer is looked up from its parent,
			// which skips any layer the presenter supplies for its own content.
			DependencyObject scrollContentPresenter = VisualTreeHelperExtended.SearchVisualTree(source, typeof(ScrollContentPresenter));
			if (scrollContentPresenter is ScrollContentPresenter)
			{
				return AdornerLayer.GetAdornerLayer((Visual)VisualTreeHelper.GetParent(scrollContentPresenter));
			}
			else
			{
				return AdornerLayer.GetAdornerLayer(source);
			}
		}

		/// <summary>
		/// Also clears drawRectangle, so later moves draw nothing until a new left press.
		/// </summary>
		void RemoveAdornerRectangle()
		{
			if (adornerRectangle != null)
			{
				adornerRectangle.Detach();
				adornerRectangle = null;
				drawRectangle = false;
			}
		}

		#endregion Private helper methods
		
		#region Preview mouse event handlers

		/// <summary>
		/// Records the anchor and whether drawing is allowed. The event stays unhandled, so the
		/// press still reaches the controls beneath.
		/// </summary>
		void AdornerSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (sourceItemsControl == null)
			{
				return;
			}

			UIElement adornerUI = (UIElement)sourceItemsControl.GetValue(RectangleSelectionHelper.AdornerUIElementProperty);
			sourceItemHost = GetItemHost(sourceItemsControl, typeof(Panel));
			sourceContainerMousePosition = e.GetPosition(sourceItemHost);

			mouseDownPosition = (adornerUI != null) ?
				e.GetPosition(adornerUI) : sourceContainerMousePosition;

			// Check to make sure we are not clicking on a button or combo box
			drawRectangle = ValidateMouseDown((DependencyObject)e.OriginalSource, adornerUI);

			e.Handled = false;
		}

		/// <summary>
		/// The release is treated as a click on empty space only when it is not over an item
		/// container, no marquee exists, and nothing under the mouse holds capture or sits in a
		/// ComboBoxItem. The rectangle is removed only after this check, so a release that ends a
		/// marquee drag does not count as such a click.
		/// </summary>
		void AdornerSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (sourceItemsControl != null)
			{
				Visual originalSource = e.OriginalSource as Visual;
				FrameworkElement sourceContainer = 
					sourceItemsControl.ContainerFromElement(originalSource as DependencyObject) as FrameworkElement;

				IControlManager controlManager = GetIControlManager(sourceItemsControl);
				var objectUnderMouse = GetMouseOverControl(Mouse.DirectlyOver);

				if (sourceContainer == null && controlManager != null && adornerRectangle == null
					&& objectUnderMouse == null)
				{
					controlManager.PreviewMouseLeftButtonUp(null);
				}
			}
			RemoveAdornerRectangle();
		}

		void AdornerSource_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (sourceItemsControl == null)
			{
				return;
			}
			// Blocks drawing until the next left press, even if the left button is also held.
			drawRectangle = false;

			UIElement adornerUI = (UIElement)sourceItemsControl.GetValue(RectangleSelectionHelper.AdornerUIElementProperty);
			sourceItemHost = GetItemHost(sourceItemsControl, typeof(Panel));
			sourceContainerMousePosition = e.GetPosition(sourceItemHost);

			mouseDownPosition = (adornerUI != null) ?
				e.GetPosition(adornerUI) : sourceContainerMousePosition;

			e.Handled = false;
		}

		/// <summary>
		/// A right release also ends any marquee in progress.
		/// </summary>
		void AdornerSource_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			RemoveAdornerRectangle();
		}

		void AdornerSource_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			// Drawing needs the left button held, a registered source, and a left press that
			// passed validation.
			if (e.LeftButton == MouseButtonState.Pressed && sourceItemsControl != null && drawRectangle)
			{
				UIElement adornerUI = (UIElement)sourceItemsControl.GetValue(RectangleSelectionHelper.AdornerUIElementProperty);
				// Without an AdornerUIElement the position falls back to (0,0).
				Point mousePos =
					(adornerUI != null) ? e.GetPosition(adornerUI) : new Point(0, 0);

				// only drag when user moved the mouse by a reasonable amount.
				bool isContainedInTree = VisualTreeHelperExtended.ContainedInParentTree((DependencyObject)e.OriginalSource, sourceItemsControl);
				if (IsMovementBigEnough(mouseDownPosition, mousePos))
				{
					// Draw the rectangle of the mouse is over the control.
					if (isContainedInTree || adornerRectangle != null)
					{
						if (adornerRectangle == null)
						{
							CreateAdornerRectangle();
						}

						RefreshRectanglePosition(mousePos,
							(adornerUI != null) ? (FrameworkElement)adornerUI : sourceItemHost);
						// Selection is re-evaluated on every qualifying move, so it tracks the
						// marquee as it shrinks or grows.
						FindSelectedChildren(sourceItemsControl);
					}
				}
			} // if (...)
		}

		void DropTarget_PreviewDrop(object sender, DragEventArgs e)
		{
			// The drop event is left unhandled so it continues to route to other handlers.
			e.Handled = false;
		}
		
		#endregion Preview mouse event handlers
	}
}
