using System.Windows.Input;
using Alrano.CanCom.Properties;

namespace Alrano.CanCom.Output
{
    /// <summary>
    /// Holds the routed commands raised when output properties change; the private constructor
    /// keeps it from being created.
    /// </summary>
    public sealed class OutputCommands
    {
        private OutputCommands()
        { }

        /// <summary>output has changed</summary>
        public static RoutedUICommand OutputPropertiesChangedCommand { get; set; }

        /// <summary>
        /// The static constructor that initializes the commands and also the command bindings.
        /// Command bindings create the relationship between the command, the method to invoke
        /// when a command is being executed, and a method to determine whether the command can be 
        /// executed or not.
        /// </summary>
        static OutputCommands()
        {
            InputGestureCollection outputChanged = new InputGestureCollection();
            // Windows+C is the gesture bound to this command.
            outputChanged.Add(new KeyGesture(Key.C, ModifierKeys.Windows));
            OutputPropertiesChangedCommand = new RoutedUICommand(Resources.updateOutputProperties, "OutputChangedCommand", typeof(OutputCommands), outputChanged);
        }  
    }

}
