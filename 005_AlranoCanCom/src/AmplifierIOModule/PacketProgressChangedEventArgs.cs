/*
 * Progress event data carrying a message plus the USB packet mode, which only code in this
 * assembly can set.
 */
using Alrano.Utilities.USB;

namespace Alrano.CanCom.AmplifierIOModule
{
    public class PacketProgressChangedEventArgs : MessagedProgressChangedEventArgs
    {
        public PacketProgressChangedEventArgs(int percentage, object userState)
            : base(percentage, userState)
        {
        }

        public PacketMode Mode { get; internal set; }
    }
}
