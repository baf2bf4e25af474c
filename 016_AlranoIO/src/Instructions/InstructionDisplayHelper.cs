using System.Collections.ObjectModel;

namespace Alrano.IO.Instructions {
  /// <summary>
  /// Pairs an instruction with the text shown for it in a list view.
  /// </summary>
  public class InstructionDisplayHelper {
    /// <summary>
    /// Gets the DisplayText.
    /// </summary>
    public string DisplayText { get; private set; }
    /// <summary>
    /// Gets the InnerText.
    /// </summary>
    public Collection<string> InnerText { get; private set; }
    /// <summary>
    /// Gets the Instruction.
    /// </summary>
    public InstructionBase Instruction { get; private set; }
    /// <summary>
    /// Initializes a new instance of the <see cref="InstructionDisplayHelper"/> class.
    /// </summary>
    /// <param name="displayText">Display text for listview.</param>
    /// <param name="innerText">Inner text for listview.</param>
    /// <param name="instruction">Instruction for listview.</param>
    public InstructionDisplayHelper(string displayText, Collection<string> innerText, InstructionBase instruction) {
      DisplayText = displayText;
      InnerText = innerText;
      Instruction = instruction;
    }
  }
}
