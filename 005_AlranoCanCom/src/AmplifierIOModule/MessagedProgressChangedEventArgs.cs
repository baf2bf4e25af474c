/*
 * Progress event data that adds a text message to the percentage and user state; the message stays
 * null until it is set after construction.
 */
using System.ComponentModel;

namespace Alrano.CanCom.AmplifierIOModule
{
    public class MessagedProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public MessagedProgressChangedEventArgs(int percentage, object userState)
            : base(percentage, userState)
        {
        }

        public MessagedProgressChangedEventArgs(int percentage)
            : this(percentage, null)
        {
        }

        public string Message { get; protected internal set; }
    }
}
