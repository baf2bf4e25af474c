/*
 * Lets the user pick which rear lightbar lamps form a traffic advisor group, then turns that
 * choice into per-lamp flash patterns for simulation. All state lives in ActiveInput.ActiveState:
 * each lamp carries a RearLampSelected flag, and RearLightbarTAFlashPattern holds the settings
 * copied onto the lamps. A group is valid only with 4 to 8 selected lamps. Applying a group first
 * clears older TA patterns, then gives each lamp a clone with its own phase bit.
 */
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Input;
using Alrano.CanCom.Lightbar;
using Alrano.CanCom.Output;
using Alrano.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Alrano.CanCom.Hardware
{
    /// <summary>
    /// Interaction logic for ChooseLampsRearTA.xaml
    /// </summary>
    public partial class ChooseLampsRearTA : Window
    {
        /// <summary>
        /// GetHbitmap returns a new GDI handle that the caller must free; GetTAIcon releases it
        /// through this call.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Source of the lamps and patterns every handler reads; only the parameterless
        /// UpdateRearOutputsForSimulation checks it for null.
        /// </summary>
        public static readonly DependencyProperty ActiveInputProperty =
        DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(ChooseLampsRearTA));

        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        public static readonly DependencyProperty LightbarMarginProperty =
        DependencyProperty.Register("LightbarMargin", typeof(Thickness), typeof(ChooseLampsRearTA));

        public Thickness LightbarMargin
        {
            get { return (Thickness)GetValue(LightbarMarginProperty); }
            set { SetValue(LightbarMarginProperty, value); }
        }

        public ChooseLampsRearTA()
        {
            this.InitializeComponent();
        }

        private void btnClosePopUp_Click(object sender, RoutedEventArgs e)
        {
            // If the selection is out of range, it is discarded and the pattern name is reset to
            // None, so a later apply stops after clearing.
            var selectedOutputsCount = from output in ActiveInput.ActiveState.LightbarPatterns where output.RearLampSelected select output;
            if (selectedOutputsCount.Count() < 4 || selectedOutputsCount.Count() > 8)
            {
                foreach (var output in selectedOutputsCount)
                {
                    output.RearLampSelected = false;
                }

                ActiveInput.ActiveState.RearLightbarTAFlashPattern.DisplayName = Alrano.CanCom.Properties.Resources.None;
            }

            Visibility = Visibility.Collapsed;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            var selectedOutputs = from output in ActiveInput.ActiveState.LightbarPatterns where output.RearLampSelected select output;
            // With an invalid count, the dialog blocks and the window stays open with the
            // selection kept; valid outputs are passed in collection order, not sorted by
            // BitmapIndex.
            if (selectedOutputs.Count() < 4 || selectedOutputs.Count() > 8)
            {
                var lampError = new LampCountError();
                lampError.ShowDialog();
                return;
            }

            UpdateRearOutputsForSimulation(selectedOutputs);
            Visibility = Visibility.Collapsed;
        }

        public void ClearOutputPatternsForSimulation()
        {
            var outputs = from output in ActiveInput.ActiveState.LightbarPatterns where output.IsRearTA select output;
            foreach (var output in outputs)
            {
                // Only TA patterns on rear TA outputs are reset; other patterns stay.
                if (CoreFlashPattern.IsTrafficAdvisorPattern(output.OutputPattern))
                {
                    output.OutputPattern = new CoreFlashPattern();
                }
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        public void UpdateRearOutputsForSimulation()
        {
            if (ActiveInput != null && ActiveInput.ActiveState != null)
            {
                var outputs = from output in ActiveInput.ActiveState.LightbarPatterns where output.RearLampSelected orderby output.BitmapIndex descending select output;
                // Reapplies the saved selection only when 4 to 8 lamps are chosen, otherwise
                // leaves the outputs untouched.
                if (outputs.Count() >= 4 && outputs.Count() <= 8)
                {
                    UpdateRearOutputsForSimulation(outputs);
                }
            }
        }

        public void UpdateRearOutputsForSimulation(IEnumerable<ImportLightbarOutput> outputs)
        {
            // Clearing runs before the None check, so a pattern named None leaves the rear TA
            // lamps cleared.
            ClearOutputPatternsForSimulation();

            ActiveInput.ActiveState.RearLightbarTAFlashPattern.LampCount = outputs.Count();
            ActiveInput.ActiveState.RearLightbarTAFlashPattern.Operation = ActiveInput.ActiveState.ArmTAFlashPattern.Operation;
            if (ActiveInput.ActiveState.RearLightbarTAFlashPattern.InvertTAPattern)
            {
                outputs = outputs.Reverse();
            }

            // Inverting and RightLeft each reverse the order, so both together restore it.
            if (ActiveInput.ActiveState.RearLightbarTAFlashPattern.Operation == TAOperatingMode.RightLeft)
            {
                outputs = outputs.Reverse();
            }

            var pattern = ActiveInput.ActiveState.RearLightbarTAFlashPattern.Clone() as TAFlashPattern;

            if (pattern.DisplayName == Alrano.CanCom.Properties.Resources.None)
            {
                return;
            }

            pattern = PatternReader.UpdateTaPatternIdAndFirmwareName(pattern, true);

            int count = ActiveInput.ActiveState.RearLightbarTAFlashPattern.LampCount;
            foreach (var output in outputs)
            {
                output.OutputPattern = pattern.Clone() as TAFlashPattern;
                // Phases count down in powers of two: 4 lamps get 8, 4, 2, 1, and with 8 lamps the
                // first gets 128, which still fits the byte.
                output.OutputPattern.Phase = (PatternPhase)(byte)Math.Pow(2, (double)count - 1);
                output.OutputPattern.Icon = this.GetTAIcon();
                count--;
            }
        }

        private BitmapSource GetTAIcon()
        {
            BitmapSource icon = null;
            var handle = Alrano.CanCom.Properties.Resources.TA.GetHbitmap();
            // The pixels are copied into a WPF BitmapSource, so the GDI handle can be deleted at
            // once; each call builds a new icon.
            icon = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(handle);
            return icon;
        }
    }
}
