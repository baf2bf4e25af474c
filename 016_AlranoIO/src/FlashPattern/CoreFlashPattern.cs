/*
 * Plays a flash pattern as a timed series of lamp On/Off events, and turns pattern ids into WPF
 * icons. Setting State drives a DispatcherTimer: Start hooks up the tick handler and arms it from
 * the first element's Period plus Delay. Each tick then walks RootPatterns one element at a time,
 * reads the element's Mask at the slot picked by Phase, raises PatternStateEvent and re-arms with
 * that element's Period. An element with a Period of zero ends its root pattern, and after the
 * last root pattern playback wraps to LoopbackIndex. The setter and the tick handler share the
 * position held in _patternIndex and _patternElement; Stop clears it and reports Off, while
 * Suspend keeps it. A static table, built once, maps each FlashPatternId to a resource bitmap that
 * is converted to a BitmapSource on request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Alrano.IO.Enums;
using Alrano.IO.Properties;
using System.Windows.Threading;
using System.Drawing;

namespace Alrano.IO.FlashPattern
{
    /// <summary>
    /// Holds a pattern's descriptive data together with the timer that plays it back. The instance
    /// must be used on the thread whose Dispatcher owned the timer when it was created, because the
    /// ticks run there.
    /// </summary>
    public class CoreFlashPattern : ICloneable
    {
        /// <summary>
        /// Built once, by the field initializer, when the type is first used, and shared by all
        /// instances and by the static icon methods. Many ids map to the same resource bitmap, such
        /// as the four CABar ids.
        /// </summary>
        private static Dictionary<FlashPatternId, System.Drawing.Bitmap> _iconRepository = InitializeIconRepository();
        /// <summary>
        /// Send is the highest DispatcherPriority, so queued ticks run ahead of other dispatcher
        /// work. The timer is created per instance with no interval; the State setter sets the
        /// interval before every Start.
        /// </summary>
        internal DispatcherTimer _patternTimer = new DispatcherTimer(DispatcherPriority.Send);
        /// <summary>
        /// Starts as Stop, so the first request to Stop is ignored by the equality check in the
        /// State setter and raises no Off event.
        /// </summary>
        private PatternTimerState _state = PatternTimerState.Stop;
        /// <summary>
        /// Index of the next element to play within the current root pattern. The tick handler
        /// increments it after each step and sets it back to 0 when it reaches a zero-Period
        /// element.
        /// </summary>
        internal int _patternElement = 0;
        /// <summary>
        /// Index into RootPatterns of the root pattern being played. It moves forward on each
        /// zero-Period element and wraps to LoopbackIndex after the last root pattern.
        /// </summary>
        internal int _patternIndex = 0;

        /// <summary>
        /// Extra milliseconds added to a step's interval, but only when the step is element 0 of
        /// root pattern 0, and when the timer is armed by Start or Reset.
        /// </summary>
        public byte Delay
        {
            get;
            set;
        }

        public string FirmwareName
        {
            get;
            protected set;
        }

        /// <summary>
        /// Set through SetFirmwareIndex or by subclasses. GetFlashPatternImage can look it up in
        /// the icon table, but this class never assigns Icon from it.
        /// </summary>
        public FlashPatternId Id
        {
            get;
            protected set;
        }

        /// <summary>
        /// Set by the constructor to null and carried by reference into clones. Nothing in this
        /// class fills it in from Id.
        /// </summary>
        public BitmapSource Icon
        {
            get;
            internal set;
        }

        /// <summary>
        /// Set only by the constructor to 0 and copied by Clone. The playback code never reads it.
        /// </summary>
        public byte Index
        {
            get;
            protected set;
        }

        /// <summary>
        /// Root pattern index where playback resumes after the last root pattern ends. It must be a
        /// valid index into RootPatterns, because the tick handler reads
        /// RootPatterns[_patternIndex] right after the wrap.
        /// </summary>
        public byte LoopbackIndex
        {
            get;
            internal set;
        }

        public string Name
        {
            get;
            internal set;
        }

        /// <summary>
        /// Passed to GetPhaseIndex to choose which slot of each element's Mask decides On or Off.
        /// The constructor sets it to 1.
        /// </summary>
        public byte Phase
        {
            get;
            set;
        }

        /// <summary>
        /// Ordered list of root patterns, each with an Elements list. Starting the timer reads
        /// RootPatterns[0].Elements[0], so at least one root pattern with one element must be
        /// present before State is set to Start or Reset.
        /// </summary>
        public Collection<RootPattern> RootPatterns
        {
            get;
            protected set;
        }

        /// <summary>
        /// Setting a new value applies that transition to the timer and the playback position.
        /// State only ever takes the values Start, Stop or Suspend; Reset is a command and never
        /// stored.
        /// </summary>
        public PatternTimerState State
        {
            get
            { 
                return _state;
            }

            set
            {
                // Setting the current value again is a no-op. A second Start therefore neither
                // re-subscribes nor re-arms the timer, and a repeated Stop raises no second Off
                // event.
                if (value == _state)
                {
                    return;
                }

                switch (value)
                {
                    // Reset only acts while playing. It restarts from the first element of the
                    // first root pattern, and _state stays Start. In any other state it falls
                    // through to break and changes nothing.
                    case PatternTimerState.Reset:
                        if (_state == PatternTimerState.Start)
                        {
                            _patternTimer.Stop();
                            // The TimeSpan constructor takes days, hours, minutes, seconds and
                            // milliseconds, so Period and Delay are in milliseconds. For example,
                            // a Period of 50 with a Delay of 10 waits 60 ms before the first tick.
                            _patternTimer.Interval = new TimeSpan(0, 0, 0, 0, RootPatterns[0].Elements[0].Period + Delay);
                            _patternElement = 0;
                            _patternIndex = 0;
                            _patternTimer.Start();
                            // Returns early so that the state is not written to Reset and the
                            // setter leaves it as Start.
                            return;
                        }
                        break;
                    // Reached from Stop or from Suspend. The position counters are not reset here,
                    // so after Suspend playback resumes from the saved element, but the first wait
                    // is still the first element's Period plus Delay.
                    case PatternTimerState.Start:
                        // Unsubscribing works on a fresh delegate because delegates for the same
                        // target and method compare equal. Removing a handler that was never added
                        // does nothing.
                        _patternTimer.Tick -= new EventHandler(patternTimer_Tick);   //jic already subscribed
                        _patternTimer.Tick += new EventHandler(patternTimer_Tick);
                        _patternTimer.Interval = new TimeSpan(0, 0, 0, 0, RootPatterns[0].Elements[0].Period + Delay);
                        _patternTimer.Start();
                        // _state is written after the timer has started. Code that reads State
                        // from a PatternStateEvent handler therefore sees Start by the time the
                        // first tick fires.
                        _state = value;
                        break;
                    // The Off event is raised after the counters are cleared, so subscribers are
                    // told the lamp is off even if the last tick reported On. The handler is then
                    // unhooked so that no further ticks are delivered.
                    case PatternTimerState.Stop:
                        _patternTimer.Stop();
                        _state = value;
                        _patternElement = 0;
                        _patternIndex = 0;
                        FirePatternStateEvent(new PatternStateEventArgs(PatternLampState.Off));
                        _patternTimer.Tick -= new EventHandler(patternTimer_Tick);
                        break;
                    // Stops ticking but keeps _patternIndex, _patternElement and the Tick
                    // subscription, so a later Start picks up where it paused.
                    case PatternTimerState.Suspend:
                        _patternTimer.Stop();
                        _state = value;
                        break;
                }
            }
        }

        public string Version
        {
            get;
            internal set;
        }

        /// <summary>
        /// Sets a known default for every property; Phase starts at 1 and RootPatterns starts
        /// empty. Version is left null, and the timer stays unsubscribed until State is set to
        /// Start.
        /// </summary>
        public CoreFlashPattern()
        {
            Delay = 0;
            FirmwareName = Strings.None;
            Icon = null;
            Id = FlashPatternId.None;
            Index = 0;
            LoopbackIndex = 0;
            Name = Strings.None;
            Phase = 1;
            RootPatterns = new Collection<RootPattern>();
        }

        /// <summary>
        /// The LinkDemand requires the immediate caller to hold the ControlThread permission when
        /// the call is linked.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.ControlThread)]
        public static BitmapSource GetFlashPatternImage(FlashPatternId id)
        {
            System.Drawing.Bitmap icon = null;

            // An id that is not in the table falls back to the None entry. None maps to null, so
            // any unknown id ends up at the null return below.
            if (!_iconRepository.TryGetValue(id, out icon))
            {
                _iconRepository.TryGetValue(FlashPatternId.None, out icon);
            }

            if (icon == null)
                return null;

            // GetHbitmap creates a GDI bitmap handle that the caller must release. The handle is
            // passed to NativeMethods.DeleteObject only after CreateBitmapSourceFromHBitmap has
            // been built from it.
            IntPtr hicon = icon.GetHbitmap();
            // IntPtr.Zero means no palette, and Int32Rect.Empty takes the whole bitmap rather than
            // a cropped region.
            BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hicon, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DeleteObject(hicon);
            return bitmapSource;

        }

        /// <summary>
        /// Builds a BitmapSource from the TA resource bitmap through the same handle create,
        /// convert and release steps as GetFlashPatternImage, with no table lookup and no null
        /// fallback.
        /// </summary>
        public static BitmapSource GetTAIcon()
        {
            IntPtr hicon = Alrano.IO.Properties.Resources.TA.GetHbitmap();
            BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hicon, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DeleteObject(hicon);
            return bitmapSource;
        }

        /// <summary>
        /// Returns the id-to-bitmap table used by GetFlashPatternImage. The collection initializer
        /// calls Add for each entry, so a repeated id would throw an ArgumentException while the
        /// type is being initialized.
        /// </summary>
        private static Dictionary<FlashPatternId, System.Drawing.Bitmap> InitializeIconRepository()
        {
            return new Dictionary<FlashPatternId, System.Drawing.Bitmap>()
                {
                    { FlashPatternId.ActionFlash, Alrano.IO.Properties.Resources.ActionFlash },
                    { FlashPatternId.ActionScan, Alrano.IO.Properties.Resources.ActionScan },
                    { FlashPatternId.BrakeAlert, Alrano.IO.Properties.Resources.BrakeAlert },
                    { FlashPatternId.CAAction1, Alrano.IO.Properties.Resources.CAActionScan1 },
                    { FlashPatternId.CAAction2, Alrano.IO.Properties.Resources.CAActionScan2 },
                    { FlashPatternId.CAAction3, Alrano.IO.Properties.Resources.CAActionScan3 },
                    { FlashPatternId.CAAction4, Alrano.IO.Properties.Resources.CAActionScan4 },
                    { FlashPatternId.CABar1, Alrano.IO.Properties.Resources.CAbar },
                    { FlashPatternId.CABar2, Alrano.IO.Properties.Resources.CAbar },
                    { FlashPatternId.CABar3, Alrano.IO.Properties.Resources.CAbar },
                    { FlashPatternId.CABar4, Alrano.IO.Properties.Resources.CAbar },
                    { FlashPatternId.CAUltra1, Alrano.IO.Properties.Resources.CAUltraScan },
                    { FlashPatternId.CAUltra2, Alrano.IO.Properties.Resources.CAUltraScan },
                    { FlashPatternId.CAUltra3, Alrano.IO.Properties.Resources.CAUltraScan },
                    { FlashPatternId.CAUltra4, Alrano.IO.Properties.Resources.CAUltraScan },
                    { FlashPatternId.Cadf60Casf120, Alrano.IO.Properties.Resources.CADF60SF120 },
                    { FlashPatternId.Cadf60Casf60, Alrano.IO.Properties.Resources.CADF60SF60 },
                    { FlashPatternId.Cadf60Casf75, Alrano.IO.Properties.Resources.CADF60SF75 },
                    { FlashPatternId.Cadf60Casf90, Alrano.IO.Properties.Resources.CADF60SF90 },
                    { FlashPatternId.CADoubleFlash120, Alrano.IO.Properties.Resources.CADoubleFlash120 },
                    { FlashPatternId.CADoubleFlash60, Alrano.IO.Properties.Resources.CADoubleFlash60 },
                    { FlashPatternId.CADoubleFlash75, Alrano.IO.Properties.Resources.CADoubleFlash75 },
                    { FlashPatternId.CADoubleFlash90, Alrano.IO.Properties.Resources.CADoubleFlash90 },
                    { FlashPatternId.CASignalAlert120, Alrano.IO.Properties.Resources.CASignalAlert120 },
                    { FlashPatternId.CASignalAlert60, Alrano.IO.Properties.Resources.CASignalAlert60 },
                    { FlashPatternId.CASignalAlert75, Alrano.IO.Properties.Resources.CASignalAlert75 },
                    { FlashPatternId.CASignalAlert90, Alrano.IO.Properties.Resources.CASignalAlert90 },
                    { FlashPatternId.CASingleFlash120, Alrano.IO.Properties.Resources.CASingleFlash120 },
                    { FlashPatternId.CASingleFlash60, Alrano.IO.Properties.Resources.CASingleFlash60 },
                    { FlashPatternId.CASingleFlash75, Alrano.IO.Properties.Resources.CASingleFlash75 },
                    { FlashPatternId.CASingleFlash90, Alrano.IO.Properties.Resources.CASingleFlash90 },
                    { FlashPatternId.CASingleUltraScan1, Alrano.IO.Properties.Resources.CASingleUltraScan },
                    { FlashPatternId.CASingleUltraScan2, Alrano.IO.Properties.Resources.CASingleUltraScan },
                    { FlashPatternId.CASingleUltraScan3, Alrano.IO.Properties.Resources.CASingleUltraScan },
                    { FlashPatternId.CASingleUltraScan4, Alrano.IO.Properties.Resources.CASingleUltraScan },
                    { FlashPatternId.Catf60Casf120, Alrano.IO.Properties.Resources.CATF60SF120 },
                    { FlashPatternId.Catf60Casf60, Alrano.IO.Properties.Resources.CATF60SF60 },
                    { FlashPatternId.Catf60Casf75, Alrano.IO.Properties.Resources.CATF60SF75 },
                    { FlashPatternId.Catf60Casf90, Alrano.IO.Properties.Resources.CATF60SF90 },
                    { FlashPatternId.Catf90Casf120, Alrano.IO.Properties.Resources.CATF90SF120 },
                    { FlashPatternId.Catf90Casf60, Alrano.IO.Properties.Resources.CATF90SF60 },
                    { FlashPatternId.Catf90Casf75, Alrano.IO.Properties.Resources.CATF90SF75 },
                    { FlashPatternId.Catf90Casf90, Alrano.IO.Properties.Resources.CATF90SF90 },
                    { FlashPatternId.CATripleFlash120, Alrano.IO.Properties.Resources.CATripleFlash120 },
                    { FlashPatternId.CATripleFlash60, Alrano.IO.Properties.Resources.CATripleFlash60 },
                    { FlashPatternId.CATripleFlash75, Alrano.IO.Properties.Resources.CATripleFlash75 },
                    { FlashPatternId.CATripleFlash90, Alrano.IO.Properties.Resources.CATripleFlash90 },
                    { FlashPatternId.CometFlash60, Alrano.IO.Properties.Resources.CometFlash60 },
                    { FlashPatternId.CometFlash75, Alrano.IO.Properties.Resources.CometFlash75 },
                    { FlashPatternId.CometFlash90, Alrano.IO.Properties.Resources.CometFlash90 },
                    { FlashPatternId.DoubleFlash120, Alrano.IO.Properties.Resources.DoubleFlash120 },
                    { FlashPatternId.DoubleFlash150, Alrano.IO.Properties.Resources.DoubleFlash150 },
                    { FlashPatternId.DoubleFlash60, Alrano.IO.Properties.Resources.DoubleFlash60 },
                    { FlashPatternId.DoubleFlash75, Alrano.IO.Properties.Resources.DoubleFlash75 },
                    { FlashPatternId.DoubleFlash90, Alrano.IO.Properties.Resources.DoubleFlash90 },
                    { FlashPatternId.EceDoubleFlash125, Alrano.IO.Properties.Resources.ECEDoubleFlash125 },
                    { FlashPatternId.EceSingleDoubleFlash125, Alrano.IO.Properties.Resources.ECES125D125 },
                    { FlashPatternId.EceSingleFlash125, Alrano.IO.Properties.Resources.ECESingleFlash125 },
                    { FlashPatternId.Flimflam, Alrano.IO.Properties.Resources.FlimFlam },
                    { FlashPatternId.LongDoubleFlash75, Alrano.IO.Properties.Resources.LongDoubleFlash75 },
                    { FlashPatternId.LongFlash75, Alrano.IO.Properties.Resources.LongFlash75 },
                    { FlashPatternId.Microburst, Alrano.IO.Properties.Resources.MicroBurst },
                    { FlashPatternId.ModuFlash150, Alrano.IO.Properties.Resources.ModuFlash150 },
                    { FlashPatternId.ModuFlash60F, Alrano.IO.Properties.Resources.ModuFlash60 },
                    { FlashPatternId.ModuFlash75, Alrano.IO.Properties.Resources.ModuFlash75 },
                    { FlashPatternId.None, null },
                    { FlashPatternId.Off, Alrano.IO.Properties.Resources.Off },
                    { FlashPatternId.On, Alrano.IO.Properties.Resources.On },
                    { FlashPatternId.PingPong, Alrano.IO.Properties.Resources.PingPong },
                    { FlashPatternId.Random, Alrano.IO.Properties.Resources.Random },
                    { FlashPatternId.RandomBlast, Alrano.IO.Properties.Resources.RandomBlast },
                    { FlashPatternId.SignalAlert60, Alrano.IO.Properties.Resources.SignalAlert60 },
                    { FlashPatternId.SignalAlert75, Alrano.IO.Properties.Resources.SignalAlert75 },
                    { FlashPatternId.SignalAlert90, Alrano.IO.Properties.Resources.SignalAlert90 },
                    { FlashPatternId.SingleFlash120, Alrano.IO.Properties.Resources.SingleFlash120 },
                    { FlashPatternId.SingleFlash150, Alrano.IO.Properties.Resources.SingleFlash150 },
                    { FlashPatternId.SingleFlash300, Alrano.IO.Properties.Resources.SingleFlash300 },
                    { FlashPatternId.SingleFlash60, Alrano.IO.Properties.Resources.SingleFlash60 },
                    { FlashPatternId.SingleFlash75, Alrano.IO.Properties.Resources.SingleFlash75 },
                    { FlashPatternId.SingleFlash75150, Alrano.IO.Properties.Resources.SingleFlash75150 },
                    { FlashPatternId.SingleFlash90, Alrano.IO.Properties.Resources.SingleFlash90 },
                    { FlashPatternId.SteadyFlash, Alrano.IO.Properties.Resources.SteadyFlash },
                    { FlashPatternId.UltraScan1, Alrano.IO.Properties.Resources.UltraScan },
                    { FlashPatternId.UltraScan2, Alrano.IO.Properties.Resources.UltraScan },
                    { FlashPatternId.UltraScan3, Alrano.IO.Properties.Resources.UltraScan },
                    { FlashPatternId.UltraScan4, Alrano.IO.Properties.Resources.UltraScan },
                    { FlashPatternId.Zigzag4, Alrano.IO.Properties.Resources.ZigZag },
                    { FlashPatternId.Zigzag5, Alrano.IO.Properties.Resources.ZigZag },
                    { FlashPatternId.Zigzag6, Alrano.IO.Properties.Resources.ZigZag },
                    { FlashPatternId.Zigzag7, Alrano.IO.Properties.Resources.ZigZag },
                    { FlashPatternId.Zigzag8, Alrano.IO.Properties.Resources.ZigZag },
                    { FlashPatternId.ZigzagBlast4, Alrano.IO.Properties.Resources.ZigZagBlast },
                    { FlashPatternId.ZigzagBlast5, Alrano.IO.Properties.Resources.ZigZagBlast },
                    { FlashPatternId.ZigzagBlast6, Alrano.IO.Properties.Resources.ZigZagBlast },
                    { FlashPatternId.ZigzagBlast7, Alrano.IO.Properties.Resources.ZigZagBlast },
                    { FlashPatternId.ZigzagBlast8, Alrano.IO.Properties.Resources.ZigZagBlast },
                    { FlashPatternId.CADuoAllBar1, Alrano.IO.Properties.Resources.DuoBarAlt },
                    { FlashPatternId.CADuoAllBar2, Alrano.IO.Properties.Resources.DuoBarAlt },
                    { FlashPatternId.CADuoAllBar3, Alrano.IO.Properties.Resources.DuoBarAlt },
                    { FlashPatternId.CADuoAllBar4, Alrano.IO.Properties.Resources.DuoBarAlt },
                    { FlashPatternId.CADuoBar1, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBar2, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBar3, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBar4, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBar5, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBar6, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBar7, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBar8, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarLower1, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarLower2, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarLower3, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarLower4, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarLower5, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarLower6, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarLower7, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarLower8, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarUpper1, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarUpper2, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarUpper3, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarUpper4, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarUpper5, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarUpper6, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarUpper7, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoBarUpper8, Alrano.IO.Properties.Resources.DuoBar },
                    { FlashPatternId.CADuoSingle120AllBar1, Alrano.IO.Properties.Resources.DuoBarS120 },
                    { FlashPatternId.CADuoSingle120AllBar2, Alrano.IO.Properties.Resources.DuoBarS120 },
                    { FlashPatternId.CADuoSingle120AllBar3, Alrano.IO.Properties.Resources.DuoBarS120 },
                    { FlashPatternId.CADuoSingle120AllBar4, Alrano.IO.Properties.Resources.DuoBarS120 },
                    { FlashPatternId.CADuoSingle60AllBar1, Alrano.IO.Properties.Resources.DuoBarS60 },
                    { FlashPatternId.CADuoSingle60AllBar2, Alrano.IO.Properties.Resources.DuoBarS60 },
                    { FlashPatternId.CADuoSingle60AllBar3, Alrano.IO.Properties.Resources.DuoBarS60 },
                    { FlashPatternId.CADuoSingle60AllBar4, Alrano.IO.Properties.Resources.DuoBarS60 },
                    { FlashPatternId.CADuoUltra1, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltra2, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltra3, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltra4, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltra5, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltra6, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltra7, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltra8, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraLower1, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraLower2, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraLower3, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraLower4, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraLower5, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraLower6, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraLower7, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraLower8, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraUpper1, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraUpper2, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraUpper3, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraUpper4, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraUpper5, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraUpper6, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraUpper7, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CADuoUltraUpper8, Alrano.IO.Properties.Resources.DuoUltraScan },
                    { FlashPatternId.CASingleDuoUltra1, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltra2, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltra3, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltra4, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltra5, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltra6, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltra7, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltra8, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraLower1, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraLower2, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraLower3, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraLower4, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraLower5, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraLower6, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraLower7, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraLower8, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraUpper1, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraUpper2, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraUpper3, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraUpper4, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraUpper5, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraUpper6, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraUpper7, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASingleDuoUltraUpper8, Alrano.IO.Properties.Resources.DuoSingleUltraScan },
                    { FlashPatternId.CASF75ZZ1, Alrano.IO.Properties.Resources.CA_ZZ },
                    { FlashPatternId.CASF75ZZ2, Alrano.IO.Properties.Resources.CA_ZZ },
                    { FlashPatternId.CASF75ZZ3, Alrano.IO.Properties.Resources.CA_ZZ },
                    { FlashPatternId.CASF75ZZ4, Alrano.IO.Properties.Resources.CA_ZZ },
                    { FlashPatternId.CASF75ZZ5, Alrano.IO.Properties.Resources.CA_ZZ },
                    { FlashPatternId.CASF75ZZ6, Alrano.IO.Properties.Resources.CA_ZZ },
                    { FlashPatternId.CASF75ZZ7, Alrano.IO.Properties.Resources.CA_ZZ },
                    { FlashPatternId.CASF75ZZ8, Alrano.IO.Properties.Resources.CA_ZZ },
                    { FlashPatternId.CF75ZZ1, Alrano.IO.Properties.Resources.ZZ },
                    { FlashPatternId.CF75ZZ2, Alrano.IO.Properties.Resources.ZZ },
                    { FlashPatternId.CF75ZZ3, Alrano.IO.Properties.Resources.ZZ },
                    { FlashPatternId.CF75ZZ4, Alrano.IO.Properties.Resources.ZZ },
                    { FlashPatternId.CF75ZZ5, Alrano.IO.Properties.Resources.ZZ },
                    { FlashPatternId.CF75ZZ6, Alrano.IO.Properties.Resources.ZZ },
                    { FlashPatternId.CF75ZZ7, Alrano.IO.Properties.Resources.ZZ },
                    { FlashPatternId.CF75ZZ8, Alrano.IO.Properties.Resources.ZZ },
                    { FlashPatternId.SA75CF75C1_1, Alrano.IO.Properties.Resources.C1 },
                    { FlashPatternId.SA75CF75C1_2, Alrano.IO.Properties.Resources.C1 },
                    { FlashPatternId.SA75CF75C1_3, Alrano.IO.Properties.Resources.C1 },
                    { FlashPatternId.SA75CF75C1_4, Alrano.IO.Properties.Resources.C1 },
                    { FlashPatternId.SA75CF75C1_5, Alrano.IO.Properties.Resources.C1 },
                    { FlashPatternId.SA75CF75C1_6, Alrano.IO.Properties.Resources.C1 },
                    { FlashPatternId.SA75CF75C1_7, Alrano.IO.Properties.Resources.C1 },
                    { FlashPatternId.SA75CF75C1_8, Alrano.IO.Properties.Resources.C1},
                    { FlashPatternId.SA75CF75C2_1, Alrano.IO.Properties.Resources.C2},
                    { FlashPatternId.SA75CF75C2_2, Alrano.IO.Properties.Resources.C2 },
                    { FlashPatternId.SA75CF75C2_3, Alrano.IO.Properties.Resources.C2 },
                    { FlashPatternId.SA75CF75C2_4, Alrano.IO.Properties.Resources.C2 },
                    { FlashPatternId.SA75CF75C2_5, Alrano.IO.Properties.Resources.C2 },
                    { FlashPatternId.SA75CF75C2_6, Alrano.IO.Properties.Resources.C2 },
                    { FlashPatternId.SA75CF75C2_7, Alrano.IO.Properties.Resources.C2 },
                    { FlashPatternId.SA75CF75C2_8, Alrano.IO.Properties.Resources.C2 }
                };
        }

        /// <summary>
        /// Assigns the given id to Id; it does not change Index.
        /// </summary>
        public void SetFirmwareIndex(FlashPatternId id)
        {
            Id = id;
        }

        /// <summary>
        /// Lets outside callers replace FirmwareName, whose setter is otherwise protected.
        /// </summary>
        public void SetFirmwareName(string firmwareName)
        {
            FirmwareName = firmwareName;
        }

        /// <summary>
        /// Raised with On or Off on every tick, and with Off when playback is stopped. Subscribers
        /// run on the timer's dispatcher thread.
        /// </summary>
        public event EventHandler<PatternStateEventArgs> PatternStateEvent;

        /// <summary>
        /// Invokes PatternStateEvent with this object as sender. Returns true when there was at
        /// least one subscriber, and false when there were none and nothing was raised.
        /// </summary>
        public bool FirePatternStateEvent(PatternStateEventArgs e)
        {
            if (PatternStateEvent != null)
            {
               PatternStateEvent(this, e);
               return true;
            }

            return false;
        }

        /// <summary>
        /// Turns a phase value into a Mask slot, counting from the end of the Phase enum's distinct
        /// values. Enum.GetValues lists them in ascending order, so the highest value maps to slot
        /// 0.
        /// </summary>
        private int GetPhaseIndex(byte phaseValue)
        {
            // Cast<byte> unboxes each enum value as byte, and Distinct drops any values that are
            // repeated under several names.
            List<byte> phases = Enum.GetValues(typeof(Phase)).Cast<byte>().Distinct().ToList();

            foreach (byte phase in phases)
            {
                if (phaseValue == phase)
                {
                    // The result is the position reversed. If the enum held the values 1, 2 and 3,
                    // then Count is 3, the value 1 is at position 0, and the method returns 3 - 1
                    // - 0 = 2; the value 3 returns 0.
                    return (phases.Count - 1) - phases.IndexOf(phase);
                }
            }

            // A value that matches no member of Phase also selects slot 0, the same slot as the
            // highest enum value.
            return 0;
        }

        /// <summary>
        /// Plays one step. It stops the timer, moves past a finished root pattern, reports the
        /// element's lamp state, then re-arms with that element's Period and advances
        /// _patternElement. For example, with one root pattern whose periods are 50, 100 and 0, a
        /// Delay of 10 and a LoopbackIndex of 0, the ticks come at 60, 60 and 100 ms. The 0 element
        /// then wraps playback back to element 0.
        /// </summary>
        private void patternTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first lets the next interval be set and counted from the end of this step,
            // instead of the timer repeating its old interval.
            _patternTimer.Stop();

            // A zero Period marks the end of a root pattern. The element itself is never shown:
            // playback jumps to element 0 of the next root pattern.
            if (RootPatterns[_patternIndex].Elements[_patternElement].Period == 0)
            {
                _patternElement = 0;
                _patternIndex++;

                // When the last root pattern ends, playback wraps to LoopbackIndex instead of 0,
                // so root patterns before that index play only once.
                if (_patternIndex >= RootPatterns.Count)
                {
                    // LoopbackIndex is a byte, so it widens to int without a cast.
                    _patternIndex = LoopbackIndex;
                }
            }
            // The element's Mask is indexed with the slot for the current Phase: true raises On
            // and false raises Off.
            FirePatternStateEvent(
                (RootPatterns[_patternIndex].Elements[_patternElement].Mask[GetPhaseIndex(Phase)] ?
                new PatternStateEventArgs(PatternLampState.On) : new PatternStateEventArgs(PatternLampState.Off)));

            // Delay is added only on element 0 of root pattern 0. It is not added when
            // LoopbackIndex is nonzero and playback loops back to a later root pattern.
            if (_patternIndex == 0 && _patternElement == 0)
            {
                _patternTimer.Interval = new TimeSpan(0, 0, 0, 0, RootPatterns[_patternIndex].Elements[_patternElement].Period + Delay);
            }
            else
            {
                // The interval set here is how long this element's state lasts before the next
                // tick.
                _patternTimer.Interval = new TimeSpan(0, 0, 0, 0, RootPatterns[_patternIndex].Elements[_patternElement].Period);
            }

            // Advances only after the interval is set, so the next tick reads the following
            // element. The next tick relies on a zero-Period element ending each root pattern's
            // Elements, and on the Period check, to avoid reading past the end.
            _patternElement++;
            _patternTimer.Start();
        }

        /// <summary>
        /// Copies the descriptive fields but not timer state; the clone starts stopped at the first
        /// step. The clone gets its own RootPattern list holding the same RootPattern objects.
        /// </summary>
        public virtual object Clone()
        {
            // Subscribers to PatternStateEvent are not copied, so the clone raises its events to
            // no one until a handler is added.
            return new CoreFlashPattern
            {
                Delay = this.Delay,
                FirmwareName = this.FirmwareName,
                Icon = this.Icon,
                Id = this.Id,
                Index = this.Index,
                LoopbackIndex = this.LoopbackIndex,
                Name = this.Name,
                Phase = this.Phase,
                RootPatterns = new Collection<RootPattern>(new List<RootPattern>(this.RootPatterns)),
                Version = this.Version
            };
        }

        /// <summary>
        /// Returns Name when it is not null or empty, and the runtime type's full name otherwise. A
        /// subclass with no Name therefore shows its own type name.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }

            return GetType().ToString();
        }
    }
}
