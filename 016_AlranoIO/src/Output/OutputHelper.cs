using Alrano.IO.Enums;

namespace Alrano.IO.Output {
  /// <summary>
  /// Helper class to create ordered lightheads.
  /// </summary>
  public class OutputHelper {
    /// <summary>
    /// Gets or sets the BitmapIndex.
    /// </summary>
    public byte BitmapIndex { get; set; }
    /// <summary>
    /// Gets or sets the Corner flag.
    /// </summary>
    public bool Corner { get; set; }
    /// <summary>
    /// Gets or sets the Delay.
    /// </summary>
    public Delay Delay { get; set; }
    /// <summary>
    /// Gets or sets the Phase.
    /// </summary>
    public Phase Phase { get; set; }
  }
}
