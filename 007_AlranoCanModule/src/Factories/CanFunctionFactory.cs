/*
 * Builds a CanFunction from one XML node, defaulting the name and encoding attributes to empty
 * strings and decoding the node text as Base64. Carriage returns, line feeds and spaces are
 * stripped first, so text wrapped or indented across lines in the XML still decodes.
 */
namespace Alrano.CanModule.Factories
{
  using System;
  using System.CodeDom;
  using System.Text;
  using System.Xml;
  using Alrano.CanModule.Models;
  using Alrano.Utilities.Helpers;

  public static class CanFunctionFactory
  {
    #region Methods

    public static CanFunction Build(XmlNode root)
    {
      if (root == null)
        throw new ArgumentNullException("root");

      var canFunction = new CanFunction()
      {
        Name = root.Attributes?.GetNamedItem("name")?.InnerText ?? String.Empty,
        Encoding = root.Attributes?.GetNamedItem("encoding")?.InnerText ?? String.Empty,
        FunctionCode = Convert.FromBase64String(root.InnerText.Replace("\r", "").Replace("\n", "").Replace(" ", "")),
      };

      return canFunction;
    }

    #endregion
  }
}
