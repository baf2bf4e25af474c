using System.Windows.Input;
using Alrano.CanCom.Properties;

namespace Alrano.CanCom.Input
{
    /// <summary>
    /// Holds the routed command raised when an input is selected; the private constructor keeps it
    /// from being created.
    /// </summary>
    public sealed class InputCommands
    {
        private InputCommands()
        { }

        /// <summary>select change was just menu change</summary>
        public static RoutedUICommand InputSelectedCommand { get; set; }

        /// <summary>
        /// The static constructor that initializes the commands and also the command bindings.
        /// Command bindings create the relationship between the command, the method to invoke
        /// when a command is being executed, and a method to determine whether the command can be 
        /// executed or not.
        /// </summary>
        static InputCommands()
        {
            InputGestureCollection inputSelected = new InputGestureCollection();
            inputSelected.Add(new KeyGesture(Key.I, ModifierKeys.Windows));
            InputSelectedCommand = new RoutedUICommand(Resources.inputSelected, "InputSelected", typeof(InputCommands), inputSelected);
        }  
    }

}
