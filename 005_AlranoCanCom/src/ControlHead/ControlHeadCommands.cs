using System.Windows.Input;
using Alrano.CanCom.Properties;

namespace Alrano.CanCom.ControlHead
{
    public sealed class ControlHeadCommands
    {
        private ControlHeadCommands() { }

        public static RoutedUICommand CreateNewControlHeadCommand { get; set; }
        public static RoutedUICommand InputSelectedCommand { get; set; }

        static ControlHeadCommands()
        {
            var inputGestureCollection = new InputGestureCollection();
            inputGestureCollection.Add(new KeyGesture(Key.C,ModifierKeys.Windows));
            // The second argument is the command Name, separate from the display text taken from
            // Resources.
            CreateNewControlHeadCommand = new RoutedUICommand(Resources.createNewControlHead
                                                              , "CreateNewControlHead"
                                                              , typeof(ControlHeadCommands)
                                                              , inputGestureCollection
                                                            );

            var inputSelectedGestureCollection = new InputGestureCollection();
            inputSelectedGestureCollection.Add(new KeyGesture(Key.I, ModifierKeys.Windows));
            InputSelectedCommand = new RoutedUICommand(Resources.createNewControlHead
                                                              , "InputSelected"
                                                              , typeof(ControlHeadCommands)
                                                              , inputSelectedGestureCollection
                                                            );
        }
    }
}
