/*
 * Lets the user drag a rubber-band rectangle over an items control and marks each layout item
 * whose bounds meet that rectangle as selected or unselected through an IControlManager. Setting
 * the IsEnabled or MouseController attached property creates one helper per items control, kept in
 * a static dictionary, and MouseController hooks that helper's preview mouse handlers onto another
 * element. A left press records the start point and decides whether a drag may draw. A move past
 * the system drag threshold creates an adorner rectangle, captures the mouse, resizes the
 * rectangle and recomputes the selection. Release notifies the manager on empty clicks, drops
 * capture and removes the rectangle. AdornerUiElement supplies the coordinate space and the
 * adorned element, and Scale multiplies item positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Alrano.IO.Interfaces;
using Alrano.LightbarDesigner.Interfaces;
using Alrano.LightbarDesigner.Properties;

namespace Alrano.LightbarDesigner.UISupport
{
    /// <summary>
    /// a class that allows rectangle selection of the items of an items control
    /// </summary>
    /// <example>
    /// <code>
    ///     <ListBox Grid.Row="0" ItemsSource="{Binding Columns.ColumnData, UpdateSourceTrigger=PropertyChanged}"
    ///               ItemTemplate="{StaticResource IOControlsTemplate}" Width="40"
    ///               helper:RectangleSelectionHelper.IsEnabled="True"
    ///               helper:RectangleSelectionHelper.MouseController="{Binding ElementName=ColumnListBox}"
    ///             ></ListBox>
    /// </code>
    /// </example>
    public class RectangleSelectionHelper : DependencyObject
    {
        #region Private Variables

        /// <summary>
        /// Set on every left press by ValidateMouseDown; while false the move handler never starts
        /// a rectangle. It is reset to false only by RemoveAdornerRectangle, and only when a
        /// rectangle existed.
        /// </summary>
        private bool _drawRectangle;
        /// <summary>
        /// Both thresholds are copied from SystemParameters once, in the static constructor, and
        /// are read by IsMovementBigEnough.
        /// </summary>
        private static readonly double MinimumHorizontalDragDistance;
        private static readonly double MinimumVerticalDragDistance;
        /// <summary>
        /// The first panel found by GetItemHost, refreshed on each press; it is the fallback
        /// coordinate space and clamping bounds when no AdornerUiElement is set.
        /// </summary>
        private FrameworkElement _sourceItemHost;
        /// <summary>
        /// Null means the helper is disabled: every mouse handler checks this first and does
        /// nothing.
        /// </summary>
        private ItemsControl _sourceItemsControl;
        /// <summary>
        /// Press point in AdornerUiElement coordinates, or in item host coordinates when no adorner
        /// element is set; it is the fixed corner of the rectangle.
        /// </summary>
        private Point _startMouseDownPosition;
        /// <summary>
        /// Non-null only while a drag rectangle is shown; its presence also stops the mouse-up
        /// handler from notifying the control manager.
        /// </summary>
        private AdornerRectangle _uiAdornerRectangle;

        #endregion Private Variables

        #region Static Fields

        /// <summary>
        /// Adorner Element refernce dependency Property for the RectangleSelectionHelper class, you should never have to set this it is set automatically by the RectangleSelectionHelper class
        /// </summary>
        public static readonly DependencyProperty AdornerUiElementProperty =
            DependencyProperty.RegisterAttached("AdornerUiElement", typeof(UIElement), typeof(RectangleSelectionHelper),
                                                new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        ///  Control Manager refernce dependency Property for the RectangleSelectionHelper class, you should never have to set this it is set automatically by the RectangleSelectionHelper class
        /// </summary>
        public static readonly DependencyProperty ControlManagerProperty =
            DependencyProperty.RegisterAttached("ControlManager", typeof(IControlManager), typeof(RectangleSelectionHelper),
                                                new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// IsEnabled Dependency Property for the RectangleSelectionHelper class
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(RectangleSelectionHelper),
                                                new UIPropertyMetadata(false, IsEnabledChanged));

        /// <summary>
        /// MouseController Dependency Property for the RectangleSelectionHelper class
        /// </summary>
        /// <example><code>
        /// <ListBox RectangleSelectionHelper.MouseController="{Binding ElementName=SelectedTab, Mode=OneWay}" Grid.Column="2" Width="20" ItemsSource="{Binding Columns.ColumnData}"  DockPanel.Dock="Left" ItemTemplate="{StaticResource IOControlsTemplate}"  RectangleSelectionHelper.IsEnabled="True" Name="ColumnListBox">
        /// </code></example>
        public static readonly DependencyProperty MouseControllerProperty =
            DependencyProperty.RegisterAttached("MouseController", typeof(UIElement), typeof(RectangleSelectionHelper),
                                                new FrameworkPropertyMetadata(null, MouseControllerChanged));

        /// <summary>
        /// Multiplies each item's Left and Top when hit-testing in FindSelectedChildren; item Width
        /// and Height are not scaled. The default is 1.0 and there is no change callback.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.RegisterAttached("Scale", typeof(double), typeof(RectangleSelectionHelper),
                                                new UIPropertyMetadata(1.0));

        //dictionary of items control and helper class

        private static readonly Dictionary<object, RectangleSelectionHelper> Instances =
            new Dictionary<object, RectangleSelectionHelper>();

        #endregion Static Fields

        #region Static Constructors

        /// <summary>
        /// The drag thresholds are read a single time, so later changes to the system settings are
        /// not picked up.
        /// </summary>
        static RectangleSelectionHelper()
        {
            MinimumHorizontalDragDistance = SystemParameters.MinimumHorizontalDragDistance;
            MinimumVerticalDragDistance = SystemParameters.MinimumVerticalDragDistance;
        }

        #endregion Static Constructors

        #region Public Methods

        /// <summary>
        /// getter for the AdornerUiElementProperty DependencyProperty
        /// </summary>
        /// <param name="obj"> </param>
        /// <returns> </returns>
        public static UIElement GetAdornerUiElement(DependencyObject obj)
        {
            // Each attached-property accessor rejects a null target with ArgumentNullException
            // before reading or writing the value.
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            return (UIElement)obj.GetValue(AdornerUiElementProperty);
        }

        /// <summary>
        /// getter for the ControlManagerProperty DependencyProperty
        /// </summary>
        /// <param name="obj"> </param>
        /// <returns> </returns>
        public static IControlManager GetControlManager(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            return (IControlManager)obj.GetValue(ControlManagerProperty);
        }

        /// <summary>
        /// getter for the IsEnabledProperty DependencyProperty
        /// </summary>
        /// <param name="obj"> </param>
        /// <returns> </returns>
        public static bool GetIsEnabled(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            return (bool)obj.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// getter for the MouseControllerProperty DependencyProperty
        /// </summary>
        /// <param name="obj"> </param>
        /// <returns> </returns>
        public static UIElement GetMouseController(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            return (UIElement)obj.GetValue(MouseControllerProperty);
        }

        public static double GetScale(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            return (double)obj.GetValue(ScaleProperty);
        }

        /// <summary>
        /// Check if we are still in the MinimumHorizontal/VerticalDragDistance
        /// </summary>
        /// <param name="initialMousePosition"> </param>
        /// <param name="currentPosition"> </param>
        /// <returns> </returns>
        public static bool IsMovementBigEnough(Point initialMousePosition, Point currentPosition)
        {
            // True when either axis alone reaches its threshold. For example, with both thresholds
            // at 4, a start of (10,10) and a current point of (12,15) give dx 2 and dy 5, so the
            // result is true.
            return Math.Abs(currentPosition.X - initialMousePosition.X) >= MinimumHorizontalDragDistance ||
                   Math.Abs(currentPosition.Y - initialMousePosition.Y) >= MinimumVerticalDragDistance;
        }

        /// <summary>
        /// setter for the AdornerUiElementProperty DependencyProperty
        /// </summary>
        /// <param name="obj"> </param>
        /// <param name="value">value to set the property to </param>
        public static void SetAdornerUiElement(DependencyObject obj, UIElement value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            obj.SetValue(AdornerUiElementProperty, value);
        }

        /// <summary>
        /// setter for the ControlManagerProperty DependencyProperty
        /// </summary>
        /// <param name="obj"> </param>
        /// <param name="value">value to set the property to </param>
        public static void SetControlManager(DependencyObject obj, IControlManager value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            obj.SetValue(ControlManagerProperty, value);
        }

        /// <summary>
        /// setter for the IsEnabledProperty DependencyProperty
        /// </summary>
        /// <param name="obj"> </param>
        /// <param name="value">value to set the property to </param>
        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// setter for the MouseControllerProperty DependencyProperty
        /// </summary>
        /// <param name="obj"> </param>
        /// <param name="value">value to set the property to </param>
        public static void SetMouseController(DependencyObject obj, UIElement value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            obj.SetValue(MouseControllerProperty, value);
        }

        public static void SetScale(DependencyObject obj, double value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            obj.SetValue(ScaleProperty, value);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// removes the element from the dictionary when it is unloaded
        /// </summary>
        private static void DragSourceOnUnloaded(object sender, RoutedEventArgs e)
        {
            // Only ItemsControl senders are handled. The handler unsubscribes itself so the
            // control is not kept referenced, then drops the helper from the dictionary.
            ItemsControl s = sender as ItemsControl;
            if (s == null)
            {
                return;
            }

            s.Unloaded -= DragSourceOnUnloaded;
            Instances.Remove(sender);
        }

        //if the source is scrolled, the layer might be the scrolled content
        private static AdornerLayer GetAdornerLayer(UIElement source)
        {
            // SearchVisualTree starts at the parent and matches the exact type or the direct base
            // type. When the source sits inside a ScrollContentPresenter, the layer above the
            // presenter's parent is used, so the rectangle is not drawn inside scrolled content.
            ScrollContentPresenter scrollContentPresenter =
                VisualTreeHelperExtended.SearchVisualTree(source, typeof(ScrollContentPresenter)) as
                ScrollContentPresenter;

            return scrollContentPresenter != null
                       ? AdornerLayer.GetAdornerLayer((Visual)VisualTreeHelper.GetParent(scrollContentPresenter))
                       : AdornerLayer.GetAdornerLayer(source);
        }

        /// <summary>
        /// Returns the element itself if it holds mouse capture; otherwise it walks up to the first
        /// ancestor that holds capture or is a ComboBoxItem. It returns null when none is found or
        /// the input is not a DependencyObject.
        /// </summary>
        private static IInputElement GetMouseOverControl(IInputElement inputElement)
        {
            if (inputElement != null && inputElement.IsMouseCaptured)
            {
                return inputElement;
            }

            DependencyObject o = inputElement as DependencyObject;
            if (o == null)
            {
                return null;
            }

            for (DependencyObject parent = VisualTreeHelper.GetParent(o); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                IInputElement element2 = parent as IInputElement;
                if (element2 != null && element2.IsMouseCaptured)
                {
                    return element2;
                }

                if (parent is ComboBoxItem)
                {
                    return parent as IInputElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up the existing helper for the control. On first use it creates one, stores it and
        /// subscribes Unloaded, so the subscription happens once per stored entry.
        /// </summary>
        private static RectangleSelectionHelper GetOrCreateHelper(ItemsControl dragSource)
        {
            if (dragSource == null)
                return null;

            RectangleSelectionHelper helper;

            Instances.TryGetValue(dragSource, out helper);

            if (helper != null)
                return helper;

            helper = new RectangleSelectionHelper();

            Instances.Add(dragSource, helper);

            dragSource.Unloaded += DragSourceOnUnloaded;

            return helper;
        }

        /// <summary>
        /// Only ItemsControl targets are handled. Setting true stores the control in the helper;
        /// false clears it, which turns the mouse handlers into no-ops, while the helper entry and
        /// any hooked handlers stay in place.
        /// </summary>
        private static void IsEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl dragSource = obj as ItemsControl;

            if (dragSource == null)
                return;

            RectangleSelectionHelper helper = GetOrCreateHelper(dragSource);

            if (helper == null)
                return;

            //If enabled = true, register the items control, otherwise, unregister it

            helper._sourceItemsControl = true.Equals(e.NewValue) ? dragSource : null;
        }

        /// <summary>
        /// The handlers are instance methods of the helper for this items control, so the
        /// controller element's events drive that helper. The new value is hooked before the old
        /// value is unhooked, and a null value on either side is skipped.
        /// </summary>
        private static void MouseControllerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl dragSource = obj as ItemsControl;

            if (dragSource == null)
                return;

            RectangleSelectionHelper helper = GetOrCreateHelper(dragSource);

            if (helper == null) return;

            //attach events from the adorner source
            UIElement dragSource1 = e.NewValue as UIElement;
            if (dragSource1 != null)
            {
                dragSource1.PreviewMouseLeftButtonDown += helper.AdornerSource_PreviewMouseLeftButtonDown;
                dragSource1.PreviewMouseLeftButtonUp += helper.AdornerSource_PreviewMouseLeftButtonUp;
                dragSource1.PreviewMouseMove += helper.AdornerSource_PreviewMouseMove;
            }

            dragSource1 = e.OldValue as UIElement;
            if (dragSource1 != null)
            {
                //remove events from old control
                dragSource1.PreviewMouseLeftButtonDown -= helper.AdornerSource_PreviewMouseLeftButtonDown;
                dragSource1.PreviewMouseLeftButtonUp -= helper.AdornerSource_PreviewMouseLeftButtonUp;
                dragSource1.PreviewMouseMove -= helper.AdornerSource_PreviewMouseMove;
            }
        }

        /// <summary>
        /// Returns false when the pressed element has an ancestor whose type, or direct base type,
        /// is Button or ComboBox. In that case the press belongs to that control and no rectangle
        /// is drawn.
        /// </summary>
        private static bool ValidateMouseDown(DependencyObject originalSource)
        {
            //don't select when trying to press the button
            if (VisualTreeHelperExtended.SearchVisualTree(originalSource, typeof (Button)) != null)
            {
                return false;
            }

            //don't select when trying to press the combobox
            if (VisualTreeHelperExtended.SearchVisualTree(originalSource, typeof (ComboBox)) != null)
            {
                return false;
            }

            return true;
        }

        private void AdornerSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_sourceItemsControl == null)
            {
                return;
            }

            // Read per press, so the adorner element may be set or changed after the helper was
            // enabled.
            var adornerUElement = (UIElement)_sourceItemsControl.GetValue(AdornerUiElementProperty);
            // Searches the first-child chain of the items control for a panel; this becomes the
            // coordinate fallback for the drag.
            _sourceItemHost = GetItemHost(_sourceItemsControl, typeof(Panel));
            //for canvases panels
            Point tempMousePos = e.GetPosition(_sourceItemHost);

            // The start point must use the same coordinate space as the move handler, which is the
            // adorner element when one is set.
            _startMouseDownPosition = adornerUElement != null ? e.GetPosition(adornerUElement) : tempMousePos;
            // The original source is the deepest element under the pointer, so a click inside a
            // button or combo box template is detected.
            _drawRectangle = ValidateMouseDown((DependencyObject)e.OriginalSource);
            // The press is left unhandled so buttons, combo boxes and item containers still
            // receive it.
            e.Handled = false;
        }

        private void AdornerSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_sourceItemsControl != null)
            {
                Visual originalSource = e?.OriginalSource as Visual;
                if (originalSource != null)
                {
                    // ContainerFromElement gives the item container that holds the clicked
                    // element, or null when the click landed outside every item.
                    var sourceItem = _sourceItemsControl.ContainerFromElement(originalSource) as FrameworkElement;

                    var controlManager = GetControlManager(_sourceItemsControl);
                    IInputElement element = GetMouseOverControl(Mouse.DirectlyOver);

                    // The manager is notified only for a plain click on empty space: no item under
                    // the pointer, no drag rectangle shown, and no captured element or
                    // ComboBoxItem under the mouse.
                    if (sourceItem == null && controlManager != null && _uiAdornerRectangle == null &&
                        element == null)
                    {
                        controlManager.PreviewMouseLeftButtonUp(null);
                    }
                }

                ((UIElement)_sourceItemsControl.GetValue(AdornerUiElementProperty))?.ReleaseMouseCapture();
            }

            // Runs even when the helper is disabled, so a rectangle left from an earlier drag is
            // always removed on release.
            RemoveAdornerRectangle();
        }

        private void AdornerSource_PreviewMouseMove(object sender, MouseEventArgs eventArgs)
        {
            // The checks run in order, cheapest first: left button held, helper enabled, and the
            // press not on a button or combo box.
            if (eventArgs == null)
            {
                return;
            }

            if (eventArgs.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (_sourceItemsControl == null)
            {
                return;
            }

            if (!_drawRectangle)
            {
                return;
            }

            var adornerEement = (UIElement)_sourceItemsControl.GetValue(AdornerUiElementProperty);

            // Position in adorner element coordinates, matching _startMouseDownPosition; with no
            // adorner element this stays at (0,0).
            Point mousePos = adornerEement != null ? eventArgs.GetPosition(adornerEement) : new Point();

            // A new rectangle may start only while the pointer is over something inside the items
            // control; once one exists it keeps updating even outside.
            bool containParent = VisualTreeHelperExtended.ContainedInParentTree((DependencyObject)eventArgs.OriginalSource,
                                                                    _sourceItemsControl);

            //Start the rectangle only when the mouse move is big enough
            if (IsMovementBigEnough(_startMouseDownPosition, mousePos))
            {
                // Below the drag threshold nothing is drawn, so ordinary clicks never create a
                // rectangle.
                if (containParent || _uiAdornerRectangle != null)
                {
                    //if there was no adorner yet and none can be found => create it (and attach it to 
                    //the adorner layer) 
                    if (_uiAdornerRectangle == null)
                    {
                        // Creation can fail when no adorner layer is found, leaving the field
                        // null; the next qualifying move tries again.
                        CreateAdornerRectangle();
                        // Capturing on the adorner element keeps move and up events arriving while
                        // the pointer leaves the control.
                        adornerEement?.CaptureMouse();
                    }
                    RefreshRectanglePosition(mousePos, adornerEement != null ? (FrameworkElement)adornerEement : _sourceItemHost);

                    // Selection is recomputed on every move, so items are deselected again as the
                    // rectangle shrinks away from them.
                    FindSelectedChildren(_sourceItemsControl);
                }
            }
        }

        /// <summary>
        /// The rectangle starts with zero size at the press point; RefreshRectanglePosition then
        /// grows it on the same move.
        /// </summary>
        private void CreateAdornerRectangle()
        {
            var uiAdornedElement = (UIElement)_sourceItemsControl.GetValue(AdornerUiElementProperty);

            AdornerLayer adornerLayer = GetAdornerLayer(uiAdornedElement);

            if (adornerLayer != null)
            {
                _uiAdornerRectangle = new AdornerRectangle(uiAdornedElement, adornerLayer)
                                      {
                                          Width = 0,
                                          Height = 0,
                                          Location =
                                              new Point(_startMouseDownPosition.X, _startMouseDownPosition.Y)
                                      };
            }
        }

        /// <summary>
        /// The rectangle's bounds are in adorner element coordinates, and each item's bounds are
        /// moved into that space before testing.
        /// </summary>
        private void FindSelectedChildren(UIElement uiElement)
        {
            if (_uiAdornerRectangle == null)
            {
                return;
            }

            var mainRect = new Rect(_uiAdornerRectangle.Location,
                                    new Size(_uiAdornerRectangle.Width, _uiAdornerRectangle.Height));

            // Only ItemsControl targets are tested; other elements, or an items control with no
            // Items, leave the selection unchanged.
            if (!(uiElement is ItemsControl targetItemsControl))
            {
                return;
            }

            if (targetItemsControl.Items == null)
            {
                return;
            }

            // Only items implementing ILayout take part; every such item is set selected or
            // unselected, so the result reflects the current rectangle alone.
            foreach (var children in targetItemsControl.Items.OfType<ILayout>())
            {
                double scale = GetScale(targetItemsControl);
                if (children != null)
                {
                    // Scaled item position in the items control's space, moved into adorner
                    // element space. For example, with scale 2 and Left 10, Top 5, the point
                    // (20,10) is translated.
                    Point tempPoint = targetItemsControl.TranslatePoint(
                      new Point(children.Left * scale, children.Top * scale), GetAdornerUiElement(targetItemsControl));
                    // The size is not scaled: an item 20 wide and 10 high is tested as a 20 by 10
                    // rectangle at the translated point.
                    var rect = new Rect(tempPoint.X, tempPoint.Y, children.Width, children.Height);
                    GetControlManager(_sourceItemsControl)?.SetSelected(children, mainRect.IntersectsWith(rect));
                }
            }
        }

        /// <summary>
        /// Descends only through the first visual child at each level. It matches when the child's
        /// direct base type equals the requested type, so Canvas or Grid match Panel but deeper
        /// subclasses do not; it returns null when the chain ends.
        /// </summary>
        private FrameworkElement GetItemHost(Visual targetItemsControl, Type type)
        {
            if (targetItemsControl == null)
            {
                return null;
            }

            if (VisualTreeHelper.GetChildrenCount(targetItemsControl) <= 0)
            {
                return null;
            }

            var child = (Visual)VisualTreeHelper.GetChild(targetItemsControl, 0);
            if (child?.GetType().BaseType == type)
            {
                return child as FrameworkElement;
            }

            return GetItemHost(child, type);
        }

        /// <summary>
        /// Clamps the mouse into the element's bounds, then normalises the rectangle so its
        /// Location is always the top-left corner and its size is never negative.
        /// </summary>
        private void RefreshRectanglePosition(Point mousePos, FrameworkElement frameworkElement)
        {
            if (_sourceItemsControl == null || _uiAdornerRectangle == null)
            {
                return;
            }

            Point newStartPoint = _startMouseDownPosition;

            //mouse is outside the layer
            if (mousePos.X < 0)
            {
                // A null element makes the lifted comparisons below false, so only the lower clamp
                // at 0 applies in that case.
                mousePos.X = 0;
            }
            else if (mousePos.X > frameworkElement?.ActualWidth)
            {
                mousePos.X = frameworkElement.ActualWidth;
            }
            if (mousePos.Y < 0)
            {
                mousePos.Y = 0;
            }
            else if (mousePos.Y > frameworkElement?.ActualHeight)
            {
                mousePos.Y = frameworkElement.ActualHeight;
            }

            // For example, a start of (50,40) and a mouse at (20,70) give width 30 with X moved to
            // 20, and height 30 with Y kept at 40, so Location is (20,40).
            if (_startMouseDownPosition.X < mousePos.X)
            {
                _uiAdornerRectangle.Width = mousePos.X - _startMouseDownPosition.X;
            }
            else
            {
                _uiAdornerRectangle.Width = _startMouseDownPosition.X - mousePos.X;
                newStartPoint.X = mousePos.X;
            }

            if (_startMouseDownPosition.Y < mousePos.Y)
            {
                _uiAdornerRectangle.Height = mousePos.Y - _startMouseDownPosition.Y;
            }
            else
            {
                _uiAdornerRectangle.Height = _startMouseDownPosition.Y - mousePos.Y;
                newStartPoint.Y = mousePos.Y;
            }

            _uiAdornerRectangle.Location = new Point(newStartPoint.X, newStartPoint.Y);
            // The size and position were changed directly, so the adorner is asked to redraw.
            _uiAdornerRectangle.InvalidateVisual();
        }

        /// <summary>
        /// Called on every release; _drawRectangle is cleared here only when a rectangle was shown,
        /// otherwise the next press overwrites it.
        /// </summary>
        private void RemoveAdornerRectangle()
        {
            if (_uiAdornerRectangle != null)
            {
                _uiAdornerRectangle.Detach();
                _uiAdornerRectangle = null;
                _drawRectangle = false;
            }
        }

        #endregion Private Methods
    }
}
