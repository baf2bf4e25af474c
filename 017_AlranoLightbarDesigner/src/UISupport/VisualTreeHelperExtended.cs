using System;
using System.Windows;
using System.Windows.Media;

namespace Alrano.LightbarDesigner.UISupport
{
    /// <summary>
    /// Allows you to navigate the visual tree
    /// </summary>
    /// <example>
    ///             var presenter = VisualTreeHelperExtended.SearchVisualTree(source, typeof(ScrollContentPresenter)) as ScrollContentPresenter;
    ///
    ///             return presenter != null ? AdornerLayer.GetAdornerLayer((Visual)VisualTreeHelper.GetParent(presenter)) : AdornerLayer.GetAdornerLayer(source);
    /// </example>
    public static class VisualTreeHelperExtended
    {
        /// <summary>
        /// Search up the tree for a parent of the specifed type
        /// </summary>
        /// <param name="childObject">Child Object to search from</param>
        /// <param name="parentType"> </param>
        /// <returns> </returns>
        public static DependencyObject SearchVisualTree(DependencyObject childObject, Type parentType)
        {
            // The start object itself is never tested, only its ancestors; the first match nearest
            // the child wins.
            for (DependencyObject parent = VisualTreeHelper.GetParent(childObject);
                 parent != null;
                 parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent.GetType() == parentType)
                {
                    return parent;
                }

                // Also matches direct subclasses of the type, one level only, so a search for
                // Button finds types deriving straight from Button.
                if (parent.GetType().BaseType == parentType)
                {
                    return parent;
                }
            }
            return null;
        }

        /// <summary>
        /// Searchs up the visual tree looking for the parent.
        /// </summary>
        /// <param name="childObject">The child object.</param>
        /// <param name="parent">The parent.</param>
        /// <returns>whether or not the parent is in the child object's visual tree</returns>
        public static bool ContainedInParentTree(DependencyObject childObject, object parent)
        {
            // A Window has no visual parent, so it is reported as not contained without walking
            // the tree.
            if (childObject is Window)
            {
                return false;
            }

            bool contains = false;
            DependencyObject parentDependencyObject = VisualTreeHelper.GetParent(childObject);

            while (parentDependencyObject != null)
            {
                // Compared by reference; the loop ends at the first match or at the root.
                if (parentDependencyObject == parent)
                {
                    contains = true;
                    parentDependencyObject = null;
                }
                else
                {
                    parentDependencyObject = VisualTreeHelper.GetParent(parentDependencyObject);
                }
            }

            return contains;
        }
    }
}
