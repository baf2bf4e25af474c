/*
 * Carries an icon and a message as read-only event data. The Obsolete attribute has its error flag
 * set to true, so any code that references this class fails to compile. The attribute's message
 * points to GlobalFunctions.DisplayInfo instead.
 */
using System;
using System.Drawing;

namespace Alrano.Utilities.Classes
{
    [Obsolete("Use GlobalFunctions.DisplayInfo() to send messages to a main form status bar.",true)]
    public class StatusBarEventArgs : EventArgs
    {
        #region public functions

        public StatusBarEventArgs(Icon icon, string message)
        {
            _icon = icon;
            _message = message;
        }

        public Icon Image
        {
            get
            {
                return _icon;
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
        }
        #endregion

        #region private variables
        private Icon _icon;
        private string _message;
        #endregion
    }
}
