using System.Windows;

namespace Alrano.CanCom.Splash
{
    /// <summary>
    /// Carries start-up messages to the splash screen, which binds to Message.
    /// </summary>
    public class MessageListener : DependencyObject
    {
        private static MessageListener mInstance;

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(MessageListener), new UIPropertyMetadata(null));

        private MessageListener()
        {
        }

        public static MessageListener Instance
        {
            get
            {
                if (mInstance == null)
                    mInstance = new MessageListener();
                return mInstance;
            }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Shows the message and lets the splash screen draw it before start-up goes on.
        /// </summary>
        public void ReceiveMessage(string message)
        {
            Message = message;
            DispatcherHelper.DoEvents();
        }
    }
}
