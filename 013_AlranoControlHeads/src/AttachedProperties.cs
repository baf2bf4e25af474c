/*
 * Declares four WPF attached dependency properties that styles and templates can set on any
 * DependencyObject: two Thickness margins, a CornerRadius and a Geometry. Each is registered once
 * in a static field with its default value, and a static Get/Set pair reads or writes it through
 * GetValue and SetValue. Every accessor rejects a null target with an ArgumentNullException
 * carrying the nullParameter resource message before touching the property system.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alrano.ControlHeads.Properties;

namespace Alrano.ControlHeads
{
    internal class AttachedProperties
    {
        #region Public Attached Properties

        /// <summary>
        /// The registered name must match the GetInputImageMargin and SetInputImageMargin suffix so
        /// XAML attached syntax finds the accessors; the default is zero on all four sides.
        /// </summary>
        public static readonly DependencyProperty InputImageMarginProperty =
            DependencyProperty.RegisterAttached("InputImageMargin", typeof(Thickness), typeof(AttachedProperties),
                                                new FrameworkPropertyMetadata(new Thickness(0, 0, 0, 0)));

        /// <summary>
        /// The cast holds for set values because SetValue only accepts values of the registered
        /// Thickness type.
        /// </summary>
        public static Thickness GetInputImageMargin(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj", Strings.nullParameter);
            }
            return (Thickness)obj.GetValue(InputImageMarginProperty);
        }

        public static void SetInputImageMargin(DependencyObject obj, Thickness value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj", Strings.nullParameter);
            }
            obj.SetValue(InputImageMarginProperty, value);
        }

        /// <summary>
        /// Same zero-thickness default as InputImageMargin; the two margins are independent, so
        /// setting one leaves the other at its default.
        /// </summary>
        public static readonly DependencyProperty InputTextLabelMarginProperty =
            DependencyProperty.RegisterAttached("InputTextLabelMargin", typeof(Thickness), typeof(AttachedProperties),
                                                new FrameworkPropertyMetadata(new Thickness(0, 0, 0, 0)));

        public static Thickness GetInputTextLabelMargin(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj", Strings.nullParameter);
            }
            return (Thickness)obj.GetValue(InputTextLabelMarginProperty);
        }

        public static void SetInputTextLabelMargin(DependencyObject obj, Thickness value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj", Strings.nullParameter);
            }
            obj.SetValue(InputTextLabelMarginProperty, value);
        }

        /// <summary>
        /// Default is a uniform radius of 3 on every corner, so elements get rounded corners even
        /// when nothing sets this property.
        /// </summary>
        public static readonly DependencyProperty InputCornerRadiusProperty =
            DependencyProperty.RegisterAttached("InputCornerRadius", typeof(CornerRadius), typeof(AttachedProperties),
                                                new FrameworkPropertyMetadata(new CornerRadius(3)));

        public static CornerRadius GetInputCornerRadius(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj", Strings.nullParameter);
            }
            return (CornerRadius)obj.GetValue(InputCornerRadiusProperty);
        }

        public static void SetInputCornerRadius(DependencyObject obj, CornerRadius value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj", Strings.nullParameter);
            }
            obj.SetValue(InputCornerRadiusProperty, value);
        }

        /// <summary>
        /// Default is an empty PathGeometry with no figures, so an element without a value set
        /// draws no shape from it.
        /// </summary>
        public static readonly DependencyProperty PathDataProperty =
            DependencyProperty.RegisterAttached("PathData", typeof(Geometry), typeof(AttachedProperties),
                                                new FrameworkPropertyMetadata(new PathGeometry()));

        public static Geometry GetPathData(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj", Strings.nullParameter);
            }
            return (Geometry)obj.GetValue(PathDataProperty);
        }

        /// <summary>
        /// A null Geometry is accepted as the value; only a null target object is rejected.
        /// </summary>
        public static void SetPathData(DependencyObject obj, Geometry value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj", Strings.nullParameter);
            }
            obj.SetValue(PathDataProperty, value);
        }

        #endregion
    }
}
