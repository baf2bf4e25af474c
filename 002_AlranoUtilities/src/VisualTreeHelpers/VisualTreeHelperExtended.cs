using System;
using System.Windows;
using System.Windows.Media;

namespace Alrano.Utilities.VisualTreeHelpers
{
	/// <summary>
	/// Extended Version of the VisualTreeHelper
	/// </summary>
	public class VisualTreeHelperExtended
	{
		/// <summary>
		/// Function to search up the visual tree starting at the childObject
		/// and comparing the type of each item with the parentType
		/// until a match is found otherwise return null
		/// </summary>
		public static System.Windows.DependencyObject SearchVisualTree(System.Windows.DependencyObject childObject, Type parentType)
		{
			// The search starts at the parent, so the child itself is never returned. The type
			// match is exact, so subclasses of parentType are passed over.
			DependencyObject parentObject = VisualTreeHelper.GetParent(childObject);
			while (parentObject != null)
			{
				if (parentObject.GetType() == parentType)
				{
					return parentObject;
				}

				parentObject = VisualTreeHelper.GetParent(parentObject);
			}
			return null;
		}
	}
}
