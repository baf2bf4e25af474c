/*
 * Event data carrying one PatternLampState. The only constructor always overwrites the field's
 * default of On with its argument.
 */
using System;
using Alrano.Utilities.Enums;

namespace Alrano.CanCom.FlashPattern
{
    public class PatternStateEventArgs : EventArgs
    {
        private PatternLampState _state = PatternLampState.On;
        public PatternStateEventArgs(PatternLampState state)
        {
            _state = state;
        }

        public PatternLampState State
        {
            get { return _state; }
            set { _state = value; }
        }
    }
}
