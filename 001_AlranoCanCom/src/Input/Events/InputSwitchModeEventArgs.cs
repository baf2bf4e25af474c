using System;
using Alrano.CanCom.Input.Enums;

namespace Alrano.CanCom.Input.Events
{
    /// <summary>
    /// Used to determine what input mode is being changed to and allow the result of canceling to be relayed to the invoker,
    /// </summary>
    public class InputSwitchModeEventArgs : EventArgs
    {
        public InputOperation PreviousInputMode { get; set; }
        public InputOperation NewInputMode { get; set; }

        /// <summary>
        /// The parameterless constructor leaves both modes at the default InputOperation value.
        /// </summary>
        public InputSwitchModeEventArgs()
        { }

        public InputSwitchModeEventArgs(InputOperation newInputMode, InputOperation previousInputMode)
        {
            NewInputMode = newInputMode;
            PreviousInputMode = previousInputMode;
        }
    }
}
