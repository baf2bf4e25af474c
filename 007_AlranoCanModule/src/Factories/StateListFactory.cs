/*
 * Builds a StateList from an XML node, taking its name attribute and adding one StateItem per
 * state child in document order, each carrying only its desc attribute, which defaults to an empty
 * string.
 */
namespace Alrano.CanModule.Factories
{
  using System;
  using System.Xml;
  using Alrano.IO.Input;

  public static class StateListFactory
  {
    public static StateList Build(XmlNode root)
    {
      if (root == null)
        throw new ArgumentNullException("root");

      var stateList = new StateList()
      {
        Name = root.Attributes?.GetNamedItem("name")?.InnerText ?? String.Empty,
        StateItems = new System.Collections.ObjectModel.Collection<StateItem>(),
      };

      var stateNodes = root.SelectNodes("state");
      if (stateNodes == null)
        return stateList;

      foreach (XmlNode stateNode in stateNodes)
      {
        stateList.StateItems.Add(new StateItem()
        {
          Desc = stateNode.Attributes?.GetNamedItem("desc")?.InnerText ?? String.Empty,
        });
      }

      return stateList;
    }
  }
}
