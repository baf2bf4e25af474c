/*
 * Event data that pairs an untyped source button with a CoreFlashPattern. Both values stay
 * writable after construction, so handlers can replace them.
 */
using System;

namespace Alrano.CanCom.FlashPattern
{
    public class PatternDelayChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Held as object, so any control can be passed and readers must cast it themselves.
        /// </summary>
        private object _sourceButton;
        private CoreFlashPattern _pattern;
        public PatternDelayChangeEventArgs(object button, CoreFlashPattern pattern)
        {
            _sourceButton = button;
            _pattern = pattern;
        }

        public object SourceButton
        {
            get { return _sourceButton; }
            set { _sourceButton = value; }
        }

        public CoreFlashPattern Pattern
        {
            get { return _pattern; }
            set { _pattern = value; }
        }
    }
}
