/*
 * Models one flash pattern for a lamp output and plays it back on a WPF DispatcherTimer, raising
 * PatternStateEvent with On or Off as it steps through its definitions. Setting State to Start
 * attaches the tick handler and arms the timer from the first element's period plus Delay. Each
 * tick then walks a cursor made of patternIndex and patternElement, treats a zero-period element
 * as the end of a definition, wraps past the last definition to LoopBackIndex, and reads the lamp
 * bit for the current Phase. A static table maps each FlashPatternTellarelId to a display name and
 * an embedded bitmap, and the static helpers build WPF images and names from it, falling back to
 * the None entry. Property setters raise PropertyChanged through lock-free event accessors, while
 * Clone and CopyPropertiesNoConstraints copy settings but share the definitions collection.
 */
namespace Alrano.CanCom.FlashPattern
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    using Alrano.CanCom.Constraint;
    using Alrano.CanCom.FlashPattern.Enums;
    using Alrano.Utilities.Enums;

    /// <summary>
    /// Holds a pattern's display data and its playback cursor in one object, so each instance runs
    /// its own timer and can be constrained, cloned and bound to a WPF view.
    /// </summary>
    public class CoreFlashPattern : ICloneable, IConstrained, INotifyPropertyChanged
    {
        /// <summary>
        /// Created together with the instance, so its ticks run on the dispatcher of the thread
        /// that constructed the pattern; any handler of PatternStateEvent runs on that thread too.
        /// </summary>
        internal DispatcherTimer patternTimer = new DispatcherTimer();
        /// <summary>
        /// Position within the current definition's Elements. patternTimer_Tick increments it after
        /// each step, and a zero-period element resets it to 0 when the cursor moves on to the next
        /// definition.
        /// </summary>
        internal int patternElement;
        /// <summary>
        /// Position within PatternDefinitions. It moves forward only when a zero-period element is
        /// reached and falls back to LoopBackIndex once it runs past the last definition.
        /// </summary>
        internal int patternIndex;
        /// <summary>
        /// Extra milliseconds added to the interval whenever the cursor sits on the first element
        /// of the first definition. Because it is a byte, it adds at most 255 ms per cycle.
        /// </summary>
        private byte _delay;
        private string _displayName;
        private BitmapSource _icon;
        private PatternPhase _phase;
        private TargetOutputType _targetOutputType;
        /// <summary>
        /// Backing delegate for PatternStateEvent. The custom add and remove accessors swap it
        /// atomically, and FirePatternStateEvent invokes it.
        /// </summary>
        private EventHandler<PatternStateEventArgs> patternStateHandler;
        private PropertyChangedEventHandler propertyChangedHandler;
        /// <summary>
        /// Starts as Stop. Only the Start and Stop branches of the State setter change it, so Reset
        /// and Suspend leave it as it was.
        /// </summary>
        private PatternTimerState _state = PatternTimerState.Stop;
        private IConstraint _constraint;
        private string _parentLabel;

        /// <summary>
        /// Shared by every instance and filled once, when the type is first used. Both
        /// GetFlashPatternImage and GetFlashPatternName read from it.
        /// </summary>
        private static Dictionary<FlashPatternTellarelId, IconDescriptor> patternImageLookup = InitializePatternImageLookup();
        /// <summary>
        /// Each entry pairs an id with a name and, for every id except None, a resource bitmap.
        /// Some ids share one bitmap and differ only in name, such as the four UltraScan ids or the
        /// Zigzag lamp counts.
        /// </summary>
        private static Dictionary<FlashPatternTellarelId, IconDescriptor> InitializePatternImageLookup()
        {
            // The None entry has no Bitmap, so any lookup that falls back to None yields a null
            // image from GetFlashPatternImage but still yields a name.
            Dictionary<FlashPatternTellarelId, IconDescriptor> lookup = new Dictionary<FlashPatternTellarelId, IconDescriptor>
            {
                { FlashPatternTellarelId.None, new IconDescriptor {Name = "None"} },
                { FlashPatternTellarelId.ActionFlash, new IconDescriptor { Bitmap = Properties.Resources.ActionFlash, Name = "ActionFlash" } },
                { FlashPatternTellarelId.ActionScan, new IconDescriptor { Bitmap = Properties.Resources.ActionScan, Name = "ActionScan" } },
                { FlashPatternTellarelId.BrakeAlert, new IconDescriptor { Bitmap = Properties.Resources.BrakeAlert, Name = "BrakeAlert" } },
                { FlashPatternTellarelId.CAAction1, new IconDescriptor { Bitmap = Properties.Resources.CAActionScan1, Name = "CAActionScan1" } },
                { FlashPatternTellarelId.CAAction2, new IconDescriptor { Bitmap = Properties.Resources.CAActionScan2, Name = "CAActionScan2" } },
                { FlashPatternTellarelId.CAAction3, new IconDescriptor { Bitmap = Properties.Resources.CAActionScan3, Name = "CAActionScan3" } },
                { FlashPatternTellarelId.CAAction4, new IconDescriptor { Bitmap = Properties.Resources.CAActionScan4, Name = "CAActionScan4" } },
                { FlashPatternTellarelId.CABar1, new IconDescriptor { Bitmap = Properties.Resources.CAbar1, Name = "CABar1" } },
                { FlashPatternTellarelId.CABar2, new IconDescriptor { Bitmap = Properties.Resources.CAbar2, Name = "CABar2" } },
                { FlashPatternTellarelId.CABar3, new IconDescriptor { Bitmap = Properties.Resources.CAbar3, Name = "CABar3" } },
                { FlashPatternTellarelId.CABar4, new IconDescriptor { Bitmap = Properties.Resources.CAbar4, Name = "CABar4" } },
                { FlashPatternTellarelId.Cadf60Casf120, new IconDescriptor { Bitmap = Properties.Resources.CADF60SF120, Name = "CADF60SF120" } },
                { FlashPatternTellarelId.Cadf60Casf60, new IconDescriptor { Bitmap = Properties.Resources.CADF60SF60, Name = "CADF60SF60" } },
                { FlashPatternTellarelId.Cadf60Casf75, new IconDescriptor { Bitmap = Properties.Resources.CADF60SF75, Name = "CADF60SF75" } },
                { FlashPatternTellarelId.Cadf60Casf90, new IconDescriptor { Bitmap = Properties.Resources.CADF60SF90, Name = "CADF60SF90" } },
                { FlashPatternTellarelId.CADoubleFlash120, new IconDescriptor { Bitmap = Properties.Resources.CADoubleFlash120, Name = "CADoubleFlash120" } },
                { FlashPatternTellarelId.CADoubleFlash60, new IconDescriptor { Bitmap = Properties.Resources.CADoubleFlash60, Name = "CADoubleFlash60" } },
                { FlashPatternTellarelId.CADoubleFlash75, new IconDescriptor { Bitmap = Properties.Resources.CADoubleFlash75, Name = "CADoubleFlash75" } },
                { FlashPatternTellarelId.CADoubleFlash90, new IconDescriptor { Bitmap = Properties.Resources.CADoubleFlash90, Name = "CADoubleFlash90" } },
                { FlashPatternTellarelId.CASignalAlert120, new IconDescriptor { Bitmap = Properties.Resources.CASignalAlert120, Name = "CASignalAltert120" } },
                { FlashPatternTellarelId.CASignalAlert60, new IconDescriptor { Bitmap = Properties.Resources.CASignalAlert60, Name = "CASignalAlert60" } },
                { FlashPatternTellarelId.CASignalAlert75, new IconDescriptor { Bitmap = Properties.Resources.CASignalAlert75, Name = "CASignalAlert75" } },
                { FlashPatternTellarelId.CASignalAlert90, new IconDescriptor { Bitmap = Properties.Resources.CASignalAlert90, Name = "CASignalAlert90" } },
                { FlashPatternTellarelId.CASingleFlash120, new IconDescriptor { Bitmap = Properties.Resources.CASingleFlash120, Name = "CASingleFlash120" } },
                { FlashPatternTellarelId.CASingleFlash60, new IconDescriptor { Bitmap = Properties.Resources.CASingleFlash60, Name = "CASingleFlash60" } },
                { FlashPatternTellarelId.CASingleFlash75, new IconDescriptor { Bitmap = Properties.Resources.CASingleFlash75, Name = "CASingleFlash75" } },
                { FlashPatternTellarelId.CASingleFlash90, new IconDescriptor { Bitmap = Properties.Resources.CASingleFlash90, Name = "CASingleFlash90" } },
                { FlashPatternTellarelId.CASingleUltraScan1, new IconDescriptor { Bitmap = Properties.Resources.UltraScan, Name = "CASingleUltraScan11" } },
                { FlashPatternTellarelId.CASingleUltraScan2, new IconDescriptor { Bitmap = Properties.Resources.UltraScan, Name = "CASingleUltraScan12" } },
                { FlashPatternTellarelId.CASingleUltraScan3, new IconDescriptor { Bitmap = Properties.Resources.UltraScan, Name = "CASingleUltraScan13" } },
                { FlashPatternTellarelId.CASingleUltraScan4, new IconDescriptor { Bitmap = Properties.Resources.UltraScan, Name = "CASingleUltraScan14" } },
                { FlashPatternTellarelId.Catf60Casf120, new IconDescriptor { Bitmap = Properties.Resources.CATF60SF120, Name = "CATF60SF120" } },
                { FlashPatternTellarelId.Catf60Casf60, new IconDescriptor { Bitmap = Properties.Resources.CATF60SF60, Name = "CATF60SF60" } },
                { FlashPatternTellarelId.Catf60Casf75, new IconDescriptor { Bitmap = Properties.Resources.CATF60SF75, Name = "CATF60SF75" } },
                { FlashPatternTellarelId.Catf60Casf90, new IconDescriptor { Bitmap = Properties.Resources.CATF60SF90, Name = "CATF60SF90" } },
                { FlashPatternTellarelId.Catf90Casf120, new IconDescriptor { Bitmap = Properties.Resources.CATF90SF120, Name = "CATF90SF120" } },
                { FlashPatternTellarelId.Catf90Casf60, new IconDescriptor { Bitmap = Properties.Resources.CATF90SF60, Name = "CATF90SF60" } },
                { FlashPatternTellarelId.Catf90Casf75, new IconDescriptor { Bitmap = Properties.Resources.CATF90SF75, Name = "CATF90SF75" } },
                { FlashPatternTellarelId.Catf90Casf90, new IconDescriptor { Bitmap = Properties.Resources.CATF90SF90, Name = "CATF90SF90" } },
                { FlashPatternTellarelId.CATripleFlash120, new IconDescriptor { Bitmap = Properties.Resources.CATripleFlash120, Name = "CATripleFlash120" } },
                { FlashPatternTellarelId.CATripleFlash60, new IconDescriptor { Bitmap = Properties.Resources.CATripleFlash60, Name = "CATripleFlash60" } },
                { FlashPatternTellarelId.CATripleFlash75, new IconDescriptor { Bitmap = Properties.Resources.CATripleFlash75, Name = "CATripleFlash75" } },
                { FlashPatternTellarelId.CATripleFlash90, new IconDescriptor { Bitmap = Properties.Resources.CATripleFlash90, Name = "CATripleFlash90" } },
                { FlashPatternTellarelId.CometFlash60, new IconDescriptor { Bitmap = Properties.Resources.CometFlash60, Name = "CometFlash60" } },
                { FlashPatternTellarelId.CometFlash75, new IconDescriptor { Bitmap = Properties.Resources.CometFlash75, Name = "CometFlash75" } },
                { FlashPatternTellarelId.CometFlash90, new IconDescriptor { Bitmap = Properties.Resources.CometFlash90, Name = "CometFlash90" } },
                { FlashPatternTellarelId.DoubleFlash120, new IconDescriptor { Bitmap = Properties.Resources.DoubleFlash120, Name = "DoubleFlash120" } },
                { FlashPatternTellarelId.DoubleFlash150, new IconDescriptor { Bitmap = Properties.Resources.DoubleFlash150, Name = "DoubleFlash150" } },
                { FlashPatternTellarelId.DoubleFlash60, new IconDescriptor { Bitmap = Properties.Resources.DoubleFlash60, Name = "DoubleFlash60" } },
                { FlashPatternTellarelId.DoubleFlash75, new IconDescriptor { Bitmap = Properties.Resources.DoubleFlash75, Name = "DoubleFlash75" } },
                { FlashPatternTellarelId.DoubleFlash90, new IconDescriptor { Bitmap = Properties.Resources.DoubleFlash90, Name = "DoubleFlash90" } },
                { FlashPatternTellarelId.EceDoubleFlash125, new IconDescriptor { Bitmap = Properties.Resources.ECEDoubleFlash125, Name = "ECEDoubleFlash125" } },
                { FlashPatternTellarelId.EceSingleFlash125, new IconDescriptor { Bitmap = Properties.Resources.ECESingleFlash125, Name = "ECESingleFlash125" } },
                { FlashPatternTellarelId.EceSingleDoubleFlash125, new IconDescriptor { Bitmap = Properties.Resources.ECES125D125, Name = "ECESingleDoubleFlash125" } },
                { FlashPatternTellarelId.FlimFlam, new IconDescriptor { Bitmap = Properties.Resources.FlimFlam, Name = "FlimFlam" } },
                { FlashPatternTellarelId.LongFlash75, new IconDescriptor { Bitmap = Properties.Resources.LongFlash75, Name = "LongFlash75" } },
                { FlashPatternTellarelId.LongDoubleFlash75, new IconDescriptor { Bitmap = Properties.Resources.LongDoubleFlash75, Name = "LongDoubleFlash75" } },
                { FlashPatternTellarelId.MicroBurst, new IconDescriptor { Bitmap = Properties.Resources.MicroBurst, Name = "MicroBurst" } },
                { FlashPatternTellarelId.ModuFlash150, new IconDescriptor { Bitmap = Properties.Resources.ModuFlash150, Name = "ModuFlash150" } },
                { FlashPatternTellarelId.ModuFlash60F, new IconDescriptor { Bitmap = Properties.Resources.ModuFlash60, Name = "ModuFlash60" } },
                { FlashPatternTellarelId.ModuFlash75, new IconDescriptor { Bitmap = Properties.Resources.ModuFlash75, Name = "ModuFlash75" } },
                { FlashPatternTellarelId.Off, new IconDescriptor { Bitmap = Properties.Resources.Off1, Name = "Off" } },
                { FlashPatternTellarelId.On, new IconDescriptor { Bitmap = Properties.Resources.On, Name = "On" } },
                { FlashPatternTellarelId.PingPong, new IconDescriptor { Bitmap = Properties.Resources.PingPong, Name = "PingPong" } },
                { FlashPatternTellarelId.Random, new IconDescriptor { Bitmap = Properties.Resources.Random, Name = "Random" } },
                { FlashPatternTellarelId.RandomBlast, new IconDescriptor { Bitmap = Properties.Resources.RandomBlast, Name = "RandomBlast" } },
                { FlashPatternTellarelId.SignalAlert60, new IconDescriptor { Bitmap = Properties.Resources.SignalAlert60, Name = "SignalAlert60" } },
                { FlashPatternTellarelId.SignalAlert75, new IconDescriptor { Bitmap = Properties.Resources.SignalAlert75, Name = "SignalAlert75" } },
                { FlashPatternTellarelId.SignalAlert90, new IconDescriptor { Bitmap = Properties.Resources.SignalAlert90, Name = "SignalAlert90" } },
                { FlashPatternTellarelId.SingleFlash120, new IconDescriptor { Bitmap = Properties.Resources.SingleFlash120, Name = "SingleFlash120" } },
                { FlashPatternTellarelId.SingleFlash150, new IconDescriptor { Bitmap = Properties.Resources.SingleFlash150, Name = "SingleFlash150" } },
                { FlashPatternTellarelId.SingleFlash300, new IconDescriptor { Bitmap = Properties.Resources.SingleFlash300, Name = "SingleFlash300" } },
                { FlashPatternTellarelId.SingleFlash60, new IconDescriptor { Bitmap = Properties.Resources.SingleFlash60, Name = "SingleFlash60" } },
                { FlashPatternTellarelId.SingleFlash75, new IconDescriptor { Bitmap = Properties.Resources.SingleFlash75, Name = "SingleFlash75" } },
                { FlashPatternTellarelId.SingleFlash75150, new IconDescriptor { Bitmap = Properties.Resources.SingleFlash75150, Name = "SingleFlash75150" } },
                { FlashPatternTellarelId.SingleFlash90, new IconDescriptor { Bitmap = Properties.Resources.SingleFlash90, Name = "SingleFlash90" } },
                { FlashPatternTellarelId.UltraScan1, new IconDescriptor { Bitmap = Properties.Resources.Ultra, Name = "Ultra1" } },
                { FlashPatternTellarelId.UltraScan2, new IconDescriptor { Bitmap = Properties.Resources.Ultra, Name = "Ultra2" } },
                { FlashPatternTellarelId.UltraScan3, new IconDescriptor { Bitmap = Properties.Resources.Ultra, Name = "Ultra3" } },
                { FlashPatternTellarelId.UltraScan4, new IconDescriptor { Bitmap = Properties.Resources.Ultra, Name = "Ultra4" } },
                { FlashPatternTellarelId.Zigzag8, new IconDescriptor { Bitmap = Properties.Resources.ZigZag, Name = "Zigzag (8 Lamps)" } },
                { FlashPatternTellarelId.ZigzagBlast8, new IconDescriptor { Bitmap = Properties.Resources.ZigZagBlast, Name = "ZigzagBlast (8 Lamps)" } },
                { FlashPatternTellarelId.Zigzag7, new IconDescriptor { Bitmap = Properties.Resources.ZigZag, Name = "Zigzag (7 Lamps)" } },
                { FlashPatternTellarelId.ZigzagBlast7, new IconDescriptor { Bitmap = Properties.Resources.ZigZagBlast, Name = "ZigzagBlast (7 Lamps)" } },
                { FlashPatternTellarelId.Zigzag6, new IconDescriptor { Bitmap = Properties.Resources.ZigZag, Name = "Zigzag (6 Lamps)" } },
                { FlashPatternTellarelId.ZigzagBlast6, new IconDescriptor { Bitmap = Properties.Resources.ZigZagBlast, Name = "ZigzagBlast (6 Lamps)" } },
                { FlashPatternTellarelId.Zigzag5, new IconDescriptor { Bitmap = Properties.Resources.ZigZag, Name = "Zigzag (5 Lamps)" } },
                { FlashPatternTellarelId.ZigzagBlast5, new IconDescriptor { Bitmap = Properties.Resources.ZigZagBlast, Name = "ZigzagBlast (5 Lamps)" } },
                { FlashPatternTellarelId.Zigzag4, new IconDescriptor { Bitmap = Properties.Resources.ZigZag, Name = "Zigzag (4 Lamps)" } },
                { FlashPatternTellarelId.ZigzagBlast4, new IconDescriptor { Bitmap = Properties.Resources.ZigZagBlast, Name = "ZigzagBlast (4 Lamps)" } },
                { FlashPatternTellarelId.SteadyFlash, new IconDescriptor { Bitmap = Properties.Resources.SteadyFlash, Name = "Steady Flash" } }
            };
            // Adding a pattern id only needs a new entry here. An id without an entry resolves to
            // the None name and to no image.
            return lookup;
        }

        /// <summary>
        /// Defaults give a None pattern on Phase0 with no Delay and an empty definition list.
        /// Starting playback in this state throws until definitions are supplied.
        /// </summary>
        public CoreFlashPattern()
        {
            // Goes through the property setters, so PropertyChanged is raised, but nothing can be
            // subscribed yet during construction. Icon is left null.
            this.DisplayName = Properties.Resources.None;
            this.FlashPatternId = FlashPatternTellarelId.None;
            this.PatternDefinitions = new Collection<PatternDefinition>();
            this.TargetOutputType = TargetOutputType.LampMask32;

            this.Phase = PatternPhase.Phase0;

            this.Delay = 0;

            // Gives every new pattern its own constraint object; Clone later replaces it with a
            // copy of the source pattern's constraint.
            this.Constraint = new CoreConstraint();
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged. A new Delay is
        /// only picked up when an interval is next computed: on Start, on Reset, or on a tick at
        /// the start of the cycle.
        /// </summary>
        public byte Delay
        {
            get
            {
                return _delay;
            }
            set
            {
                _delay = value;
                this.OnPropertyChanged("Delay");
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Not included in property change notification, so bound views do not refresh when it
        /// changes.
        /// </summary>
        public string FirmwareName { get; set; }

        public FlashPatternTellarelId FlashPatternId { get; set; }

        [DebuggerDisplay("{DisplayName}")]
        public BitmapSource Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                this.OnPropertyChanged("Icon");
            }
        }

        /// <summary>
        /// Concatenates six properties with no separator, and enum values are appended as their
        /// names. A null DisplayName or FirmwareName appends nothing, because StringBuilder.Append
        /// ignores a null string.
        /// </summary>
        public string LinqExpressionHelper
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(this.DisplayName);
                sb.Append(this.FirmwareName);
                sb.Append(this.FlashPatternId);
                sb.Append(this.TargetOutputType);
                sb.Append(this.Phase);
                sb.Append(this.Delay);

                return sb.ToString();
            }
        }

        /// <summary>
        /// Index of the definition that playback resumes from after the last definition in
        /// PatternDefinitions. It must be a valid index into that collection, or the next tick
        /// fails.
        /// </summary>
        internal int LoopBackIndex { get; set; }

        /// <summary>
        /// Each definition's Elements must end with a zero-period element, because
        /// patternTimer_Tick only moves to the next definition when it meets a zero Period.
        /// Replacing the collection does not reset the playback cursor.
        /// </summary>
        public Collection<PatternDefinition> PatternDefinitions { get; set; }

        public PatternType PatternType { get; set; }

        /// <summary>
        /// Picks which bit of each element's Mask is read during playback. The value is mapped to a
        /// position by GetPhaseIndex on every tick, so changing it takes effect on the next tick.
        /// </summary>
        public PatternPhase Phase
        {
            get
            {
                return _phase;
            }
            set
            {
                _phase = value;
                this.OnPropertyChanged("Phase");
            }
        }

        /// <summary>
        /// Only stored and reported here. Playback in this class does not read it.
        /// </summary>
        public TargetOutputType TargetOutputType
        {
            get
            {
                return _targetOutputType;
            }
            set
            {
                _targetOutputType = value;
                this.OnPropertyChanged("TargetOutputType");
            }
        }

        #region Start/Stop Methods

        /// <summary>
        /// This is how to stop and start this pattern using a DispatchTimer
        /// </summary>
        public PatternTimerState State
        {
            // Reports the last Start or Stop request. After a Suspend it still returns Start.
            get
            {
                return _state;
            }
            set
            {
                // Each branch acts on the timer directly. Values not listed in the switch are
                // ignored.
                switch (value)
                {
                    // Restarts the cycle from the first element of the first definition, but only
                    // while the pattern is running (or suspended, since Suspend leaves the state
                    // as Start). No event is raised here; the next tick fires the first element's
                    // lamp state.
                    case PatternTimerState.Reset:
                        if (_state == PatternTimerState.Start)
                        {
                            patternTimer.Stop();
                            // Uses the same interval as Start, the first element's period plus
                            // Delay, so a reset cycle begins with the same timing as a fresh
                            // start. For example, a Period of 100 with a Delay of 20 gives 120 ms.
                            patternTimer.Interval =
                                new TimeSpan(0, 0, 0, 0,
                                                       this.PatternDefinitions[0].Elements[0].Period +
                                                       this.Delay);
                            this.patternElement = 0;
                            this.patternIndex = 0;
                            patternTimer.Start();
                        }
                        break;
                    // Does not reset the cursor. Setting Start after a Suspend therefore continues
                    // from the current element, but with the first element's interval for the
                    // first wait.
                    case PatternTimerState.Start:
                        // Removing before adding keeps exactly one tick subscription even when
                        // Start is set several times in a row. Delegates built from the same
                        // instance method compare equal, so the remove matches the earlier add.
                        patternTimer.Tick -= new EventHandler(patternTimer_Tick);
                        patternTimer.Tick += new EventHandler(patternTimer_Tick);
                        // Indexes the first element of the first definition, so at least one
                        // definition with at least one element must exist before playback starts.
                        patternTimer.Interval =
                            new TimeSpan(0, 0, 0, 0,
                                                   this.PatternDefinitions[0].Elements[0].Period +
                                                   this.Delay);
                        patternTimer.Start();
                        _state = value;
                        break;
                    // Stops the timer and rewinds the cursor to the first element, so the next
                    // Start replays the pattern from the beginning.
                    case PatternTimerState.Stop:
                        patternTimer.Stop();
                        _state = value;
                        this.patternElement = 0;
                        this.patternIndex = 0;
                        // Tells listeners to switch the lamp off, so a lamp is not left lit after
                        // playback stops. The return value, which only says whether anyone was
                        // listening, is ignored.
                        FirePatternStateEvent(new PatternStateEventArgs(PatternLampState.Off));
                        // Detaching the handler means a later Start must attach it again, which
                        // the Start branch does.
                        patternTimer.Tick -= new EventHandler(patternTimer_Tick);
                        break;
                    // Only stops the timer. The cursor and the stored state are kept, and no Off
                    // event is raised, so the lamp holds its last reported state.
                    case PatternTimerState.Suspend:
                        patternTimer.Stop();
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns a new WPF image for the id, built from the table entry or from the None entry
        /// when the id is not listed. It returns null when the entry has no bitmap, which is always
        /// the case for None.
        /// </summary>
        public static BitmapSource GetFlashPatternImage(FlashPatternTellarelId tellarelId)
        {
            IconDescriptor descriptor;
            BitmapSource source = null;
            // Falls back to the None entry so that an unknown id still resolves to a descriptor
            // instead of failing.
            if (!patternImageLookup.TryGetValue(tellarelId, out descriptor))
            {
                patternImageLookup.TryGetValue(FlashPatternTellarelId.None, out descriptor);
            }

            if (descriptor.Bitmap != null)
            {
                // GetHbitmap creates a GDI bitmap handle that the caller owns.
                // CreateBitmapSourceFromHBitmap copies its pixels into the WPF BitmapSource.
                var handle = descriptor.Bitmap.GetHbitmap();
                source = Imaging.CreateBitmapSourceFromHBitmap(
                    handle,
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

                // Once the pixels have been copied, the handle is released so that each call does
                // not leak a GDI object.
                DeleteObject(handle);
                return source;
            }

            return null;
        }

        /// <summary>
        /// Uses the same lookup and fallback as GetFlashPatternImage, so an unknown id returns the
        /// None entry's name.
        /// </summary>
        public static string GetFlashPatternName(FlashPatternTellarelId tellarelId)
        {
            IconDescriptor descriptor;

            if (!patternImageLookup.TryGetValue(tellarelId, out descriptor))
            {
                patternImageLookup.TryGetValue(FlashPatternTellarelId.None, out descriptor);
            }

            return descriptor.Name;
        }

        /// <summary>
        /// Builds a pattern for the None id. Its Icon ends up null because the None entry has no
        /// bitmap, and its PatternDefinitions collection is empty, so it cannot be started.
        /// </summary>
        public static CoreFlashPattern GetNoneFlashPattern()
        {
            return new CoreFlashPattern
            {
                DisplayName = Properties.Resources.None,
                FlashPatternId = FlashPatternTellarelId.None,
                Icon = GetFlashPatternImage(FlashPatternTellarelId.None),
                FirmwareName = Properties.Resources.None,
                LoopBackIndex = 0,
            };
        }

        /// <summary>
        /// Check off flash patters. Name is the only parameter we have from
        /// the drop-down so we need a non-xaml way to identify patterns.
        /// </summary>
        /// <param name="pattern">Flash pattern in check</param>
        /// <returns>True if a Traffic adviser pattern</returns>
        /// <seealso cref="CoreFlashPattern.IsTrafficAdvisorPattern(string)"/>
        public static bool IsTrafficAdvisorPattern(CoreFlashPattern pattern)
        {
            // Delegates to the overload that takes a name, so the result depends only on
            // DisplayName.
            return IsTrafficAdvisorPattern(pattern.DisplayName);
        }

        /// <summary>
        /// Check off flash patters. Name is the only parameter we have from
        /// the drop-down so we need a non-xaml way to identify patterns.
        /// </summary>
        /// <param name="displayName">Flash pattern display name.</param>
        /// <returns>True if a Traffic adviser pattern</returns>
        /// <seealso cref="CoreFlashPattern.IsTrafficAdvisorPattern(CoreFlashPattern)"/>
        public static bool IsTrafficAdvisorPattern(string displayName)
        {
            // Uses exact, case-sensitive string equality against six resource strings. Only a name
            // equal to one of them returns true.
            if (!displayName.Equals(Properties.Resources.OneLampSequence) &&
                !displayName.Equals(Properties.Resources.TwoLampSequence) &&
                !displayName.Equals(Properties.Resources.ThreeLampSequence) &&
                !displayName.Equals(Properties.Resources.CASequenceOnOff) &&
                !displayName.Equals(Properties.Resources.SequenceOnSequenceOff) &&
                !displayName.Equals(Properties.Resources.SequenceOnSolid))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies any properties that should be copied when a new StarFlex member
        /// is selected
        /// </summary>
        /// <param name="source">Source to equate to</param>
        public void CopyPropertiesNoConstraints(CoreFlashPattern source)
        {
            // Copies only the identity and playback data. Delay, Phase, TargetOutputType,
            // PatternType, Constraint and ParentLabel keep this instance's values.
            this.DisplayName = source.DisplayName;
            this.Icon = source.Icon;
            this.FirmwareName = source.FirmwareName;
            this.FlashPatternId = source.FlashPatternId;
            // Assigns the same collection reference, so both patterns share one set of
            // definitions, and changing it through one is seen by the other.
            this.PatternDefinitions = source.PatternDefinitions;
            this.LoopBackIndex = source.LoopBackIndex;
        }

        /// <summary>
        /// Invokes the subscribers synchronously and returns true only when at least one is
        /// attached. With no subscribers the event is dropped.
        /// </summary>
        public bool FirePatternStateEvent(PatternStateEventArgs e)
        {
            if (patternStateHandler != null)
            {
                patternStateHandler(this, e);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Custom accessors replace the compiler-generated ones but keep the same lock-free
        /// behaviour for concurrent add and remove.
        /// </summary>
        public event EventHandler<PatternStateEventArgs> PatternStateEvent
        {
            add
            {
                EventHandler<PatternStateEventArgs> handler = this.patternStateHandler;
                EventHandler<PatternStateEventArgs> comparand;
                // Builds the combined delegate from a snapshot, then publishes it only if the
                // field still holds that snapshot. If another thread changed the field in between,
                // CompareExchange returns the newer value and the loop retries with it.
                do
                {
                    comparand = handler;
                    EventHandler<PatternStateEventArgs> newValue =
                        (EventHandler<PatternStateEventArgs>)Delegate.Combine(comparand, value);
                    handler =
                        System.Threading.Interlocked.CompareExchange(ref this.patternStateHandler, newValue, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                EventHandler<PatternStateEventArgs> handler = this.patternStateHandler;
                EventHandler<PatternStateEventArgs> comparand;
                do
                {
                    comparand = handler;
                    EventHandler<PatternStateEventArgs> newValue =
                        (EventHandler<PatternStateEventArgs>)Delegate.Remove(comparand, value);
                    handler =
                        System.Threading.Interlocked.CompareExchange(ref this.patternStateHandler, newValue, comparand);
                }
                while (handler != comparand);
            }
        }

        #region delegate implementation

        // Occurs when the timer interval has elapsed.
        private void patternTimer_Tick(object sender, EventArgs e)
        {
            // Stops the timer while the cursor advances and the next interval is set, then
            // restarts it at the end, so the next wait is counted from the end of this tick.
            this.patternTimer.Stop();
            // A zero Period marks the end of the current definition. The cursor jumps to the next
            // definition's first element, and past the last definition it jumps to LoopBackIndex.
            // With one definition and LoopBackIndex 0, the cycle repeats the same definition.
            if (this.PatternDefinitions[this.patternIndex].Elements[this.patternElement].Period == 0)
            {
                this.patternElement = 0;
                this.patternIndex++;
                if (this.patternIndex >= this.PatternDefinitions.Count)
                {
                    this.patternIndex = this.LoopBackIndex;
                }
            }                   

            // Fires On or Off from the Mask bit chosen by the current Phase for the element the
            // cursor points to. That element's Period is also the next wait, so its lamp state
            // holds for that long.
            this.FirePatternStateEvent(this.PatternDefinitions[this.patternIndex].Elements[this.patternElement].Mask[this.GetPhaseIndex((byte)Phase)]
                                     ? new PatternStateEventArgs(PatternLampState.On)
                                     : new PatternStateEventArgs(PatternLampState.Off));

            // Adds Delay only at the first element of the first definition, so the pause is
            // inserted once per full cycle. A definition reached through a LoopBackIndex other
            // than 0 never gets it.
            if ((this.patternIndex == 0) && (this.patternElement == 0))
            {
                this.patternTimer.Interval =
                    new TimeSpan(0, 0, 0, 0,
                                           this.PatternDefinitions[this.patternIndex].Elements[
                                               this.patternElement].Period + this.Delay);
            }
            else
            {
                // For example, with elements of 100 ms, 50 ms and 0 in definition 0 and a Delay of
                // 20, successive waits are 120, 50, then 120 again after the end marker wraps the
                // cursor back to the start.
                this.patternTimer.Interval =
                    new TimeSpan(0, 0, 0, 0,
                                           this.PatternDefinitions[this.patternIndex].Elements[this.patternElement]
                                               .Period);
            }
            // Moves to the element that the next tick will use; the zero-period check on that tick
            // handles running off the end of a definition.
            this.patternElement++;
            this.patternTimer.Start();
        }

        /// <summary>
        /// Maps a phase value to a Mask position by reversing the order of the PatternPhase values.
        /// The first value maps to the highest index and the last to 0.
        /// </summary>
        private int GetPhaseIndex(byte phaseValue)
        {
            const int PhaseIndex = 0;
            // Enum.GetValues returns the values sorted, and Cast<byte> unboxes each one, which
            // works only when PatternPhase's underlying type is byte; otherwise it throws
            // InvalidCastException.
            var phases = new List<byte>(((IEnumerable)Enum.GetValues(typeof(PatternPhase))).Cast<byte>());

            foreach (var phase in phases)
            {
                if (phaseValue == phase)
                {
                    // With N values, the value at position p maps to N - 1 - p. With four phases
                    // valued 0 to 3, for example, phase 0 maps to 3 and phase 3 maps to 0.
                    return (phases.Count - 1) - phases.IndexOf(phase);
                }
            }
            // A value that matches no defined phase falls back to Mask position 0.
            return PhaseIndex;
        }

        #endregion

        #region IClonable Members

        /// <summary>
        /// The copy gets its own timer in the Stop state and no subscribers. PatternDefinitions is
        /// shared by reference, while Constraint is copied through its own Clone.
        /// </summary>
        public virtual object Clone()
        {
            // ParentLabel is not copied, so the clone keeps a null label until one is set, which
            // changes what ToString returns.
            return new CoreFlashPattern
                {
                    Delay = this.Delay,
                    DisplayName = this.DisplayName,
                    FirmwareName = this.FirmwareName,
                    FlashPatternId = this.FlashPatternId,
                    Icon = this.Icon,
                    LoopBackIndex = this.LoopBackIndex,
                    PatternDefinitions = this.PatternDefinitions,
                    PatternType = this.PatternType,
                    Phase = this.Phase,
                    TargetOutputType = this.TargetOutputType,
                    Constraint = this.Constraint.Clone() as IConstraint
                };
        }

        #endregion

        /// <summary>
        /// Win API call that deletes a specific object.
        /// </summary>
        /// <param name="hObject">Win object handle.</param>
        /// <returns>True if object is deleted.</returns>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObject(IntPtr hObject);

        #region IConstrained Members

        /// <summary>
        /// Raises PropertyChanged on every assignment. Clone sets it through `as IConstraint`, so a
        /// clone that is not an IConstraint is stored as null.
        /// </summary>
        public IConstraint Constraint
        {
            get
            {
                return _constraint;
            }
            set
            {
                _constraint = value;
                this.OnPropertyChanged("Constraint");
            }
        }

        /// <summary>
        /// Used as the prefix in ToString.
        /// </summary>
        public string ParentLabel
        {
            get
            {
                return _parentLabel;
            }
            set
            {
                _parentLabel = value;
                this.OnPropertyChanged("ParentLabel");
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Uses the same compare-and-swap accessors as PatternStateEvent, so bindings on different
        /// threads can subscribe without a lock.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        { 
            add
            {
                PropertyChangedEventHandler handler = this.propertyChangedHandler;
                PropertyChangedEventHandler comparand;

                // Retries until the swap succeeds against an unchanged snapshot, so no concurrent
                // subscription is lost.
                do
                {
                    comparand = handler;
                    PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);

                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, newValue, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                PropertyChangedEventHandler handler = this.propertyChangedHandler;
                PropertyChangedEventHandler comparand;

                do
                {
                    comparand = handler;
                    PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);

                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, newValue, comparand);
                }
                while (handler != comparand);
            }
        }

        #endregion

        #region Property change notification

        /// <summary>
        /// Raised from every notifying setter with the property's name as a literal, so renaming a
        /// property requires updating its string too.
        /// </summary>
        protected void OnPropertyChanged(string propName)
        {
            if (this.propertyChangedHandler != null)
            {
                propertyChangedHandler(this, new PropertyChangedEventArgs(propName));
            }
        }


        #endregion

        /// <summary>
        /// Produces "ParentLabel DisplayName" for display in lists. A null ParentLabel leaves a
        /// leading space.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(DisplayName.ToString()))
            {
                return this.ParentLabel + " " + this.DisplayName.ToString();
            }
            // With an empty DisplayName, falls back to the default type-name text.
            return base.ToString();
        }
    }
}
