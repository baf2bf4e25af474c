using System;

namespace Alrano.Core.Model
{
    /// <summary>
    /// A message for the status bar.
    /// </summary>
    public class StatusTextEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
