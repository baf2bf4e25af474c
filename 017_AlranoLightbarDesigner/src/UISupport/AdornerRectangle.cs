/*
 * Draws a translucent rounded selection rectangle over an element in the WPF adorner layer. The
 * two-argument constructor registers the adorner with the given layer. Setting Location stores the
 * new top-left corner and asks the layer to re-render, which runs OnRender. Detach removes the
 * adorner from the layer again.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Alrano.LightbarDesigner.UISupport
{
    public class AdornerRectangle : Adorner
    {
        readonly AdornerLayer _adornerLayer;
        Point _location;
        public Brush SelectionAreaBrush { get; set; } = new SolidColorBrush(Colors.Blue) { Opacity = 0.2 };
        public Pen SelectionBorderPen { get; set; } = new Pen(new SolidColorBrush(Colors.DarkBlue), 1.5);

        public AdornerRectangle(UIElement adornedElement)
            : base(adornedElement)
        {
            _adornerLayer?.Add(this);
        }

        public AdornerRectangle(UIElement adornedElement, AdornerLayer adornerLayer)
            : base(adornedElement)
        {
            _adornerLayer = adornerLayer;
            // Mouse input passes through the rectangle to the adorned element underneath.
            IsHitTestVisible = false;
            _adornerLayer?.Add(this);
        }

        public Point Location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
                // Update is only requested while the layer still holds adorners for this element.
                if (_adornerLayer?.GetAdorners(AdornedElement) != null)
                {
                    _adornerLayer.Update(AdornedElement);
                }
            }
        }

        public void Detach()
        {
            _adornerLayer?.Remove(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (drawingContext == null)
                throw new ArgumentNullException("drawingContext");
            // The size comes from the adorner's own Width and Height, not the adorned element's.
            // The corner radius is 4 in both directions.
            var selectionRect = new Rect(Location.X, Location.Y, Width, Height);
            drawingContext.DrawRoundedRectangle(SelectionAreaBrush, SelectionBorderPen, selectionRect, 4, 4);
        }
    }
}
