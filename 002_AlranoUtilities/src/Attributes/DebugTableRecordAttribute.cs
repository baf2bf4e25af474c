using System;

namespace Alrano.Utilities.Attributes
{
  /// <summary>
  /// Describes the <see cref="DebugTableRecord"/> class by listing the lengths of each member vairable found 
  /// in the <see cref="DebugTableRecord"/> class.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
  public sealed class DebugTableRecordAttribute : Attribute
  {
    #region Constructors and Destructors (1 total, 1 are public, 0 are documented)

    /// <summary>
    /// Initializes a new instance of the <see cref="DebugTableRecordAttribute"/> class.
    /// </summary>
    /// <param name="length">The length.</param>
    public DebugTableRecordAttribute(int length)
    {
      Length = length;
    }

    #endregion

    #region Properties (1 total, 1 are public, 0 are documented)

    /// <summary>
    /// Gets the length of a particular attribute. This attribute is typically found in the entry for a class
    /// and depicts the length in relation to other calibration entries in the file. Designed to look first
    /// at its object itself for properties instead of the config file. Ex. Modifying the 'length' 
    /// of a given DebugTableRecord instance does not affect that object in memory, while it may affect that 
    /// object in the config file (as it depends on the properties of the class).
    /// </summary>
    public int Length { get; private set; }

    #endregion
  }
}
