using System;
using System.Windows.Threading;

namespace Alrano.CanCom.FlashPattern
{
    /// <summary>
    /// One shared DispatcherTimer drives every pattern, so all patterns flash in step and ticks
    /// arrive on the UI thread.
    /// </summary>
    public class CorePatternTimer
    {
        private static DispatcherTimer patternTimer = new DispatcherTimer();

        public static event EventHandler<PatternTimerEventArgs> CorePatternTimerEvent;

        private static PatternTimerState _state;

        public static PatternTimerState State
        {
            get { return _state; }
            set
            {
                // The new state is stored before the switch, so a tick fired during the change
                // already sees it.
                _state = value;
                switch(_state)
                {
                    case PatternTimerState.Start:
                        // Start detaches any existing Tick handler before attaching one, so repeated
                        // Starts leave a single handler and each tick raises the event once.
                        patternTimer.Tick -= patternTimer_Tick;
                        patternTimer.Tick += new EventHandler(patternTimer_Tick);
                        patternTimer.Start();
                        break;
                    case PatternTimerState.Stop:
                        patternTimer.Stop();
                        patternTimer.Tick -= patternTimer_Tick;
                        break;
                    // Suspend halts ticking but keeps the handler attached; a later Start replaces
                    // it rather than adding a second one.
                    case PatternTimerState.Suspend:
                        patternTimer.Stop();
                        break;
                    // Reset only records the state; the timer keeps running or stays stopped as it
                    // was.
                    case PatternTimerState.Reset:
                        break;
                }
            }
        }

        public static TimeSpan Period
        {
            get { return patternTimer.Interval; }
            set { patternTimer.Interval = value; }
        }

        public static void patternTimer_Tick(object sender, EventArgs e)
        {
            // Throws if nothing has subscribed to CorePatternTimerEvent, because the event is
            // invoked without a null check.
            CorePatternTimerEvent(null, new PatternTimerEventArgs(State, patternTimer.Interval));
        }
    }
}
