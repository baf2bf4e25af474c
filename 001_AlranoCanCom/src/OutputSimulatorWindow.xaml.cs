/*
 * Main simulator window. It sizes itself from the primary screen's maximized work area and
 * switches between that size and a maximized mode through a toggle button. It exposes dependency
 * properties for the active constrained item, input, state and flags, plus plain properties with
 * change notification for view-box and layout dimensions. UpdateCanComWindowSize runs at
 * construction and again on every restore from maximized, always after WidescreenCheck so the
 * right scale factors are used.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.Input;
using Alrano.CanCom.State;
using System.Windows.Controls;
using System.ComponentModel;
namespace Alrano.CanCom
{
    /// <summary>
    /// Main CanCom Output Simulator Window.
    /// </summary>
    public partial class OutputSimulatorWindow : Window, INotifyPropertyChanged, IDisposable
    {
        #region Fields

        /// <summary>
        /// The Active* and flag values are dependency properties, so bindings see them through WPF,
        /// while the size values further down rely on OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ActiveConstrainedItemProperty = DependencyProperty.Register("ActiveConstrainedItem", typeof(IConstrained), typeof(OutputSimulatorWindow));

        public static readonly DependencyProperty ActiveInputProperty = DependencyProperty.Register(
            "ActiveInput", typeof(CoreInput), typeof(OutputSimulatorWindow));

        public static readonly DependencyProperty ActiveStateProperty = DependencyProperty.Register(
            "ActiveState", typeof(CoreState), typeof(OutputSimulatorWindow));

        public static readonly DependencyProperty DefaultLightbarMessageProperty = DependencyProperty.Register(
            "DefaultLightbarMessage", typeof(bool), typeof(OutputSimulatorWindow));

        public static readonly DependencyProperty SimulatorActiveProperty = DependencyProperty.Register("SimulatorActive",
                                                                                                         typeof(bool),
                                                                                                         typeof(
                                                                                                             OutputSimulatorWindow));

        private const int CANCOM_WINDOW_HEIGHT = 766;
        private const int CANCOM_WINDOW_WIDTH = 1024;

        private double _fullWidth;
        private double _newHeight;

        private double _viewBoxHeight;

        private double _viewBoxWidth;

        #endregion

        #region Constructors

        public OutputSimulatorWindow()
        {
            // Sizing must come after InitializeComponent because UpdateCanComWindowSize sets
            // btnMaximize, which only exists once the XAML is loaded.
            InitializeComponent();

            UpdateCanComWindowSize();
        }

        #endregion

        #region Properties

        public IConstrained ActiveConstrainedItem
        {
            get { return (IConstrained) GetValue(ActiveConstrainedItemProperty); }
            set { SetValue(ActiveConstrainedItemProperty, value); }
        }

        /// <summary>
        ///   Active input selected in the FilterEditor.
        /// </summary>
        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        public CoreState ActiveState
        {
            get { return (CoreState)GetValue(ActiveStateProperty); }
            set { SetValue(ActiveStateProperty, value); }
        }

        public bool DefaultLightbarMessage
        {
            get { return (bool)GetValue(DefaultLightbarMessageProperty); }
            set { SetValue(DefaultLightbarMessageProperty, value); }
        }

        public double FullWidth
        {
            get { return _fullWidth; }
            set
            {
                _fullWidth = value;
                OnPropertyChanged("FullWidth");
            }
        }

        public double NewHeight
        {
            get { return _newHeight; }
            set
            {
                _newHeight = value;
                OnPropertyChanged("NewHeight");
            }
        }

        public bool SimulatorActive
        {
            get { return (bool)GetValue(SimulatorActiveProperty); }
            set { SetValue(SimulatorActiveProperty, value); }
        }

        public double ViewBoxHeight
        {
            get { return _viewBoxHeight; }
            set
            {
                _viewBoxHeight = value;
                OnPropertyChanged("ViewBoxHeight");
            }
        }

        public double ViewBoxWidth
        {
            get { return _viewBoxWidth; }
            set
            {
                _viewBoxWidth = value;
                OnPropertyChanged("ViewBoxWidth");
            }
        }

        public bool Widescreen { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// With disposing true the window is closed; with false nothing happens.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }

        /// <summary>
        /// Hides rather than closes, so the window can be shown again without being recreated.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        private void btnDoubleClickHandle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Window.DragMove();
        }

        /// <summary>
        /// Acts as a toggle: any state other than Maximized, including Minimized, maximizes; a
        /// maximized window is restored to normal size.
        /// </summary>
        private void btnMaximize_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (WindowState != System.Windows.WindowState.Maximized)
            {
                Maximize();
            }
            else
            {
                Minimize();
            }
        }

        private void btnMinimize_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// The view box width is the maximized screen width less 250 on widescreen or 20 otherwise,
        /// and its height keeps a 733:1010 ratio; a width of 1920 on widescreen gives 1670 by about
        /// 1212.
        /// </summary>
        private void Maximize()
        {
            WindowState = System.Windows.WindowState.Maximized;

            if (Widescreen)
            {
                ViewBoxWidth = SystemParameters.MaximizedPrimaryScreenWidth - 250d;
                ViewBoxHeight = 733d * ViewBoxWidth / 1010d;
            }
            else
            {
                ViewBoxWidth = SystemParameters.MaximizedPrimaryScreenWidth - 20d;
                ViewBoxHeight = 733d * ViewBoxWidth / 1010d;
            }

            btnMaximize.IsChecked = true;
        }

        /// <summary>
        /// Restoring recalculates the normal size, because the maximize path changed only the
        /// view-box values and not Width or Height.
        /// </summary>
        private void Minimize()
        {
            btnMaximize.IsChecked = false;
            WindowState = System.Windows.WindowState.Normal;
            UpdateCanComWindowSize();
        }

        private void TitleBar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        ///   Updates window size based on dimensions of users screen.
        /// </summary>
        private void UpdateCanComWindowSize()
        {
            WidescreenCheck();

            if (Widescreen)
            {
                Width = System.Math.Round((SystemParameters.MaximizedPrimaryScreenWidth) * .65, 0);
                Height = System.Math.Round((SystemParameters.MaximizedPrimaryScreenHeight) * .65, 0);
            }
            else
            {
                Width = System.Math.Round((SystemParameters.MaximizedPrimaryScreenWidth) * .73, 0);
                Height = System.Math.Round((SystemParameters.MaximizedPrimaryScreenHeight) * .675, 0);
            }

            btnMaximize.IsChecked = false;
        }

        /// <summary>
        /// Widescreen means a width to height ratio strictly above 1.5, so a ratio of exactly 1.5,
        /// such as 1440 by 960, counts as not widescreen.
        /// </summary>
        private void WidescreenCheck()
        {
            if (SystemParameters.MaximizedPrimaryScreenWidth / SystemParameters.MaximizedPrimaryScreenHeight > 1.5)
            {
                Widescreen = true;
            }
            else
            {
                Widescreen = false;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Goes through Dispose(true), which closes the window.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the plain CLR properties call this; dependency properties notify through WPF's
        /// property system.
        /// </summary>
        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion
    }
}
