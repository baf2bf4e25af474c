using System;

namespace Alrano.Utilities.EventArguments
{
    /// <summary>
    /// A property change of a T, named by a U.
    /// </summary>
    public class PropertyChangedEventArgs<T, U> : EventArgs
    {
    }
}
