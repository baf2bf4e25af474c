using System;

namespace InputBoxSample {
    /// <summary>
    /// Provides data for the input box's Validating event.
    /// </summary>
    public class InputBoxValidatingEventArgs : EventArgs {
    }
}
