using System;
using System.Collections;

using Alrano.Utilities.Enums;

namespace Alrano.Utilities.EventArguments
{
  /// <summary>
  /// Holds data about the <see cref=" Tool"/>s that should be loaded.
  /// </summary>
  public class LoadToolsEventArgs : EventArgs
  {
    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="LoadToolsEventArgs"/> class.
    /// </summary>
    /// <param name="tools">The tools.</param>
    public LoadToolsEventArgs(ArrayList tools)
      : this(tools, ToolPanelType.Empty)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LoadToolsEventArgs"/> class.
    /// </summary>
    /// <param name="tools">The tools.</param>
    /// <param name="toolPanelType">Type of the tool panel.</param>
    public LoadToolsEventArgs(ArrayList tools, ToolPanelType toolPanelType)
    {
      // The tool list is kept, not copied, so later changes by the raiser show through Tools;
      // ToolCaption stays null until set.
      this.Tools = tools;
      this.ToolType = toolPanelType;
    }

    #endregion

    #region Properties (3 total, 3 are public, 0 are documented)

    /// <summary>
    /// Gets or sets the tool caption.
    /// </summary>
    /// <value></value>
    public string ToolCaption { get; set; }

    /// <summary>
    /// Gets or sets the tool type.
    /// </summary>
    /// <value>The type of the tool panel.</value>
    public ToolPanelType ToolType { get; set; }

    /// <summary>
    /// Gets the tools.
    /// </summary>
    /// <value>The tools.</value>
    public ArrayList Tools { get; private set; }

    #endregion
  }
}
