using System;
using System.Collections.ObjectModel;

namespace Alrano.IO.Interfaces {
  /// <summary>
  /// Contains the event arguements for Switch Events.
  /// </summary>
  public class InputEventArgs : EventArgs {
    /// <summary>
    /// Gets or sets the list of physical Ids.
    /// </summary>
    public Collection<byte> PhysicalIds { get; set; }
  }
}
