/*
 * User control that lays out outputs for display, backed by one static collection of output
 * definitions shared by every instance. The static constructor fills that collection with fixed
 * rectangles, rotations and colors grouped as left, center and right. SelectPanel picks a canvas
 * for imported lightbar items and a wrap panel for anything else. Setting Zoom through its
 * property recomputes the inner width and height from the control size. ClearSelectedItems
 * unchecks the toggle buttons held in selectedButtons.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Media;
using Alrano.Utilities.Converters.Binding;
using System.Collections.ObjectModel;

namespace Alrano.CanCom.Output
{
    public partial class OutputArrayContainerControl : UserControl, INotifyPropertyChanged
    {

        #region OutputNode Collection /XML
        /// <summary>
        /// Because it is static, every instance shows and edits the same output objects. It is
        /// built once in the static constructor and cannot be replaced from outside.
        /// </summary>
        public static ObservableCollection<CoreOutput> OutputCollection
        {
            get; private set;
        }
        #endregion // end XML

        #region Dependency Properties



        /// <summary>
        /// Inner size is set by the Zoom setter rather than by layout. With no default metadata, it
        /// starts at 0.0.
        /// </summary>
        public static readonly DependencyProperty InnerWidthProperty =
            DependencyProperty.Register("InnerWidth", typeof(double), typeof(OutputArrayContainerControl));

        public double InnerWidth
        {
            get { return (double)GetValue(InnerWidthProperty); }
            set { SetValue(InnerWidthProperty, value); }
        }


        public static readonly DependencyProperty InnerHeightProperty =
            DependencyProperty.Register("InnerHeight", typeof(double), typeof(OutputArrayContainerControl));

        public double InnerHeight
        {
            get { return (double)GetValue(InnerHeightProperty); }
            set { SetValue(InnerHeightProperty, value); }
        }



        /// <summary>
        /// The default Uniform scales content to fit while keeping its aspect ratio.
        /// </summary>
        public static readonly DependencyProperty ViewboxStretchProperty =
            DependencyProperty.Register("ViewboxStretch", typeof(Stretch), typeof(OutputArrayContainerControl), new PropertyMetadata(Stretch.Uniform));

        public Stretch ViewboxStretch
        {
            get { return (Stretch)GetValue(ViewboxStretchProperty); }
            set { SetValue(ViewboxStretchProperty, value); }
        }

        /// <summary>
        /// Zoom is a percentage that defaults to 100.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
                    DependencyProperty.Register("Zoom", typeof(int), typeof(OutputArrayContainerControl), new PropertyMetadata(100));

        public int Zoom
        {
            get { return (int)GetValue(ZoomProperty); }
            // The inner size is updated only through this CLR setter. Bindings and direct SetValue
            // calls on ZoomProperty change Zoom alone, because WPF does not go through the
            // wrapper.
            set { SetValue(ZoomProperty, value);
            // Example: Width 540 at zoom 200 gives InnerWidth 270. The division is in double, so
            // zoom 0 gives Infinity rather than an exception, and an unset Width (NaN) gives NaN.
            SetValue(InnerWidthProperty, 100 * Width / value);
            SetValue(InnerHeightProperty, 100 * Height / value);
            }


            }

        #endregion

        #region Constructor
        static OutputArrayContainerControl()
        {
            // There are 18 entries: 3 left, 12 center and 3 right, each 51 by 31. Center entries
            // come in pairs sharing an x position, one at y 14 and one at y 150, with x stepping
            // by 56 from 92 to 372. Only placement, rotation and color are set here.
            OutputCollection = new ObservableCollection<CoreOutput>() 
            {
                
                #region left
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(20, 70, 51, 31),Rotation = 270,Color = new AlranoColor(AlranoColor.Colors.Green)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(26, 12, 51, 31),Rotation = 315,Color = new AlranoColor(AlranoColor.Colors.Amber)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(26, 129, 51, 31),Rotation = 45,Color = new AlranoColor(AlranoColor.Colors.Blue)},
                #endregion

                #region center
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(92, 14, 51, 31),Rotation = 0,Color = new AlranoColor(AlranoColor.Colors.Red)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(92, 150, 51, 31),Rotation = 0,Color = new AlranoColor(AlranoColor.Colors.Red)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(148, 14, 51, 31),Rotation = 0,Color = new AlranoColor(AlranoColor.Colors.Red)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(148, 150, 51, 31),Rotation = 0,Color = new AlranoColor(AlranoColor.Colors.Red)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(204, 14, 51, 31),Rotation = 0,Color = new AlranoColor(AlranoColor.Colors.Red)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(204, 150, 51, 31),Rotation = 0,Color = new AlranoColor(AlranoColor.Colors.Red)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(260, 14, 51, 31),Rotation = 0,Color = new AlranoColor(AlranoColor.Colors.Red)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(260, 150, 51, 31),Rotation = 0,Color = new AlranoColor(AlranoColor.Colors.Red)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(316, 14, 51, 31),Rotation = 0,Color = new AlranoColor(AlranoColor.Colors.Red)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(316, 150, 51, 31),Rotation = 0,Color = new AlranoColor(AlranoColor.Colors.Red)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(372, 14, 51, 31),Rotation = 0,Color = new AlranoColor(AlranoColor.Colors.Red)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(372, 150, 51, 31),Rotation = 0,Color = new AlranoColor(AlranoColor.Colors.Red)},

                #endregion

                #region right
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(466, 70, 51, 31),Rotation = 90,Color = new AlranoColor(AlranoColor.Colors.Green)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(431, 12, 51, 31),Rotation = 45,Color = new AlranoColor(AlranoColor.Colors.Red)},
                new CoreOutput(){LayoutRectangle = new System.Drawing.Rectangle(431, 129, 51, 31),Rotation = 315,Color = new AlranoColor(AlranoColor.Colors.Red)},
                #endregion
               
            }; 


        }
        #endregion


        /// <summary>
        /// Toggle buttons treated as selected; ClearSelectedItems walks a copy of this list.
        /// </summary>
        private List<ButtonBase> selectedButtons = new List<ButtonBase>();

        public OutputArrayContainerControl()
        {
            InitializeComponent();
        }
        public void ClearSelectedItems()
        {
            // It iterates over a copy so that handlers run by unchecking a button can change
            // selectedButtons without breaking the loop. Every entry must be a ToggleButton, or
            // the cast in the foreach throws InvalidCastException.
            List<ButtonBase> toClear = new List<ButtonBase>(selectedButtons);

            foreach (ToggleButton item in toClear)
            {
                item.IsChecked = false;
            }
        }

        /// <summary>
        /// Selects the panel (canvas or wrap panel respectively), depending on whether we intend to import from a .shl file or 
        /// select normally using checkboxes.
        /// </summary>
        /// <param name="item">The item the ItemsControl is bound to.</param>
        /// <param name="container">The container of the item the ItemsControl is bound to.</param>
        /// <returns></returns>
        public Panel SelectPanel(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            // Imported lightbar items get a stretching Canvas as the ItemsControl's host panel.
            // Any other case, including a null item or a container that is not a FrameworkElement,
            // gets a horizontal WrapPanel.
            if (element != null && item != null && item is ImportLightbarOutput)
            {
                return new Canvas() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, IsItemsHost = true };
            }
            return new WrapPanel() { Orientation = Orientation.Horizontal };

        }
        #region PropertyChanged Event

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        #endregion


    }
}
