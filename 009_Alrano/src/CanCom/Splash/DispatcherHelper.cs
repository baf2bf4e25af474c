using System;
using System.Windows.Threading;

namespace Alrano.CanCom.Splash
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// Runs every queued message with a priority above Background, then returns once ExitFrames
        /// runs. An InvalidOperationException from PushFrame, for example while dispatcher
        /// processing is suspended, is ignored.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            // Create new nested message pump.
            DispatcherFrame frame = new DispatcherFrame();

            // Dispatch a callback to the current message queue, when getting called,
            // this callback will end the nested message loop.
            // note that the priority of this callback should be lower than the that of UI event messages.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
            try
            {
                // pump the nested message loop, the nested message loop will immediately
                // process the messages left inside the message queue.
                Dispatcher.PushFrame(frame);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Setting Continue to false makes the PushFrame call return. The return value is unused.
        /// </summary>
        private static object ExitFrames(object frame)
        {
            // Exit the nested message loop
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }
    }
}
