/*
 * Event data that captures a PatternTimerState and a TimeSpan period at construction. Both
 * properties are getter-only, so handlers see exactly the values the event was raised with.
 */
using System;
using System.Windows.Threading;

namespace Alrano.CanCom.FlashPattern
{
    public class PatternTimerEventArgs : EventArgs
    {
        private PatternTimerState _state;
        private TimeSpan _period;

        public PatternTimerEventArgs(PatternTimerState state, TimeSpan period)
        {
            _state = state;
            _period = period;
        }

        public PatternTimerState State
        {
            get { return _state; }
        }

        public TimeSpan Period
        {
            get { return _period; }
        }
    }
}
