/*
 * Loops an embedded activity tone while the play radio button is checked and stops it when the
 * stop button is checked. When the tone checkbox gains focus, it also publishes the active input's
 * activity-tone setting as the constrained item. Two dependency properties carry the input being
 * edited and that constrained item, so bindings can supply and read them.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Media;
using Alrano.CanCom.Input;
using Alrano.CanCom.Constraint;

namespace Alrano.CanCom.ControlHead
{
    public partial class ActivityTonePage : UserControl

    {
        public static readonly DependencyProperty ActiveInputProperty = DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(ActivityTonePage));
        public static readonly DependencyProperty ActiveConstrainedItemProperty = DependencyProperty.Register("ActiveConstrainedItem", typeof(IConstrained), typeof(ActivityTonePage));

        /// <summary>
        /// One player serves the page for its lifetime, so each play reuses it rather than starting
        /// another alongside.
        /// </summary>
        private readonly SoundPlayer activityTone = new SoundPlayer();

        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        public IConstrained ActiveConstrainedItem
        {
            get { return (IConstrained)GetValue(ActiveConstrainedItemProperty); }
            set { SetValue(ActiveConstrainedItemProperty, value); }
        }

        public ActivityTonePage()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Serves both radio buttons; whichever is now checked decides whether the tone starts or
        /// stops.
        /// </summary>
        private void rbPlayOrStop_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (rbPlay.IsChecked == true && rbPlay.IsChecked != null)
            {
                // Halts any loop already running before the stream is swapped, so replaying does
                // not overlap the old playback.
                activityTone.Stop();
                activityTone.Stream = Properties.Resources.Activity_Tone;
                // Rewinds so the loop starts at the beginning of the stream, whatever position it
                // was left at.
                activityTone.Stream.Position = 0;
                activityTone.PlayLooping();
            }
            else if (rbStop.IsChecked == true && rbStop.IsChecked != null)
            {
                activityTone.Stop();
            }
        }

        private void chkbxPlayActivityTone_GotFocus(object sender, RoutedEventArgs e)
        {
            CheckBox cbx = sender as CheckBox;

            // A sender that is not a CheckBox changes nothing; a checked box exposes the
            // EnableActivityTone item of the input's active state, and an unchecked one clears the
            // constrained item.
            if (cbx != null)
                if (cbx.IsChecked.Value == true)
                    ActiveConstrainedItem = ActiveInput.ActiveState.EnableActivityTone;
                else
                   ActiveConstrainedItem = null;
        }


    }
}
