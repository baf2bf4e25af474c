/*
 * A pop-up window where the user picks which front lightbar lamps carry the traffic-advisor (TA)
 * pattern of the active input's current state. A selection of 4 to 8 lamps is required: OK rejects
 * any other count with an error dialog, while closing the pop-up discards an invalid selection.
 * UpdateFrontOutputsForSimulation turns an accepted selection into per-lamp patterns. It first
 * clears TA patterns from the front TA outputs, then gives each selected lamp its own clone of the
 * front TA pattern, with a distinct phase bit and the TA icon. Both buttons hide the window
 * instead of closing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Alrano.CanCom.Input;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.Output;
using Alrano.CanCom.Properties;
using Alrano.Utilities.Enums;

namespace Alrano.CanCom.Hardware
{
    /// <summary>
    /// Interaction logic for ChooseLampsFrontTA.xaml
    /// </summary>
    public partial class ChooseLampsFrontTA : Window
    {
        #region Member Variables

        /// <summary>
        /// Both properties have no metadata, so ActiveInput defaults to null; only
        /// UpdateFrontOutputsForSimulation() checks for that.
        /// </summary>
        public static readonly DependencyProperty ActiveInputProperty = DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(ChooseLampsFrontTA));
        public static readonly DependencyProperty LightbarMarginProperty = DependencyProperty.Register("LightbarMargin", typeof(Thickness), typeof(ChooseLampsFrontTA));

        #endregion

        #region Constructor

        public ChooseLampsFrontTA()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        public CoreInput ActiveInput
        {
            get
            {
                return (CoreInput)this.GetValue(ChooseLampsFrontTA.ActiveInputProperty);
            }
            set
            {
                this.SetValue(ChooseLampsFrontTA.ActiveInputProperty, value);
            }
        }

        public Thickness LightbarMargin
        {
            get
            {
                return (Thickness)this.GetValue(ChooseLampsFrontTA.LightbarMarginProperty);
            }
            set
            {
                this.SetValue(ChooseLampsFrontTA.LightbarMarginProperty, value);
            }
        }

        #endregion

        #region Event Handlers

        private void btnClosePopUp_Click(object sender, RoutedEventArgs e)
        {
            var selected = this.ActiveInput.ActiveState.LightbarPatterns.Where(output => output.FrontLampSelected);
            // An out-of-range selection is dropped, and the TA pattern is named None. Later
            // updates then stop after clearing patterns (see the DisplayName check below).
            if (selected.Count() < 4 || selected.Count() > 8)
            {
                foreach (var output in selected)
                    output.FrontLampSelected = false;

                this.ActiveInput.ActiveState.FrontLightbarTAFlashPattern.DisplayName = CanCom.Properties.Resources.None;
            }

            this.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            var selected = this.ActiveInput.ActiveState.LightbarPatterns.Where(output => output.FrontLampSelected);
            // The same 4 to 8 rule as on close, but here the window stays open so the user can
            // correct the selection.
            if (selected.Count() < 4 || selected.Count() > 8)
            {
                LampCountError lampCountError = new LampCountError();
                lampCountError.ShowDialog();
                return;
            }
            UpdateFrontOutputsForSimulation(selected);
            this.Visibility = System.Windows.Visibility.Hidden;
        }


        public void ClearOutputPatternsForSimulation()
        {
            // Only outputs marked as front TA are touched, and among them only those whose current
            // pattern is a TA pattern; other patterns are kept.
            var lightOutputs = this.ActiveInput.ActiveState.LightbarPatterns.Where(output => output.IsFrontTA);

            foreach (var output in lightOutputs)
            {
                if (CanCom.FlashPattern.CoreFlashPattern.IsTrafficAdvisorPattern(output.OutputPattern))
                {
                    output.OutputPattern = new CanCom.FlashPattern.CoreFlashPattern();
                }
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        #endregion

        #region Methods

        public void UpdateFrontOutputsForSimulation()
        {
            // This overload can be called when no input or state is set, and an invalid selection
            // is ignored instead of reported.
            if (this.ActiveInput != null && this.ActiveInput.ActiveState != null)
            {
                var selected = this.ActiveInput.ActiveState.LightbarPatterns.Where(output => output.FrontLampSelected);
                if (selected.Count() >= 4 && selected.Count() <= 8)
                    UpdateFrontOutputsForSimulation(selected);
            }
        }

        public void UpdateFrontOutputsForSimulation(IEnumerable<ImportLightbarOutput> outputs)
        {
            // Old TA patterns are removed first, so lamps that were deselected do not keep a stale
            // pattern.
            ClearOutputPatternsForSimulation();

            // LampCount is set before the clone below, so each lamp's copy carries the lamp count,
            // and the phase countdown starts from it.
            this.ActiveInput.ActiveState.FrontLightbarTAFlashPattern.LampCount = outputs.Count();

            this.ActiveInput.ActiveState.FrontLightbarTAFlashPattern.Operation = this.ActiveInput.ActiveState.ArmTAFlashPattern.Operation;


            // Inverting and wig-wag each reverse the lamp order, so when both apply the original
            // order returns.
            if (this.ActiveInput.ActiveState.FrontLightbarTAFlashPattern.InvertTAPattern)
            {
                outputs = outputs.Reverse();
            }

            if (this.ActiveInput.ActiveState.FrontLightbarTAFlashPattern.Operation == TAOperatingMode.Wig_Wag)
            {
                outputs = outputs.Reverse();
            }

            var pattern = this.ActiveInput.ActiveState.FrontLightbarTAFlashPattern.Clone() as CanCom.FlashPattern.TAFlashPattern;

            // A pattern named None leaves the lamps cleared, with no TA pattern given.
            if (pattern.DisplayName == CanCom.Properties.Resources.None)
            {
                return;
            }

            pattern = CanCom.FlashPattern.PatternReader.UpdateTaPatternIdAndFirmwareName(pattern, true);

            int count = this.ActiveInput.ActiveState.FrontLightbarTAFlashPattern.LampCount;

            foreach (var output in outputs)
            {
                output.OutputPattern = pattern.Clone() as CanCom.FlashPattern.TAFlashPattern;
                // Phases are single bits handed out from the highest down. With 5 lamps, the first
                // lamp gets 2^4 = 16, then 8, 4, 2 and 1. At most 8 lamps keeps 2^7 = 128 within a
                // byte.
                output.OutputPattern.Phase = (Utilities.Enums.PatternPhase)(Byte)Math.Pow(2, count - 1);
                output.OutputPattern.Icon = GetTAIcon();
                count--;
            }
        }

        /// <summary>
        /// GetHbitmap creates a GDI bitmap handle. Once it is converted into a WPF BitmapSource,
        /// the handle is freed with DeleteObject, because it is not released on its own.
        /// </summary>
        private BitmapSource GetTAIcon()
        {
            BitmapSource result = null;
            var bitmapPointer = CanCom.Properties.Resources.TA.GetHbitmap();
            result = Imaging.CreateBitmapSourceFromHBitmap(bitmapPointer, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(bitmapPointer);
            return result;
        }

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        #endregion
    }
}
