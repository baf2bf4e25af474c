/*
 * Picks the XAML data template for a single output or a collection of outputs by testing the
 * item's runtime type in a fixed order, then looks the template up by key in the container's
 * resources.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Alrano.CanCom.Output;

namespace Alrano.CanCom.IO.TemplateSelector
{
    /// <summary>
    /// Allows pick of a specific data template depending on the inherited type of the item child.
    /// </summary>
    public class OutputDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;

            // This check runs before the CoreOutput check, so an item that matches both types gets
            // the light template.
            if (element != null && item != null && item is ImportLightbarOutput)
            {
                return element.TryFindResource("LightOutputDataTemplate") as DataTemplate;
            }

            if (element != null && item != null && item is CoreOutput)
            {
                return element.TryFindResource("OutputDataTemplate") as DataTemplate;
            }

            // Generic type tests are exact, so a collection of one element type never matches the
            // other collection check.
            if (element != null && item != null && item is ObservableCollection<ImportLightbarOutput>)
            {
                return element.TryFindResource("LightbarOutputDataTemplate") as DataTemplate;
            }

            if (element != null && item != null && item is ObservableCollection<CoreOutput>)
            {
                return element.TryFindResource("TAOutputDataTemplate") as DataTemplate;
            }

            // Reached for a null item, a container that is not a FrameworkElement, or an unmatched
            // type.
            return null;
        }
    }
}
