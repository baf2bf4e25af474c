/*
 * Event data carrying a list of inputs; the parameterless constructor leaves Inputs null.
 */
using System;
using System.Collections.Generic;

namespace Alrano.CanCom.Input.Events
{
    public class InputsEventArgs : EventArgs
    {
        public InputsEventArgs()
        {
        }

        public InputsEventArgs(IList<CoreInput> inputs)
        {
            Inputs = inputs;
        }

        public IList<CoreInput> Inputs { get; private set; }
    }
}
