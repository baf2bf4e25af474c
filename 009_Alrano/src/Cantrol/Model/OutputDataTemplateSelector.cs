/*
 * Chooses a WPF DataTemplate for an output item by its runtime type, looking templates up by
 * resource key from the container element. Single outputs and lightheads get simple templates,
 * whole collections get lightbar or TA templates, and container view models are routed by their
 * ContainerType. Anything unmatched, a null item or a container that is not a FrameworkElement
 * yields null.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Alrano.Cantrol.Enums;
using Alrano.Cantrol.ViewModel;

namespace Alrano.Cantrol.Model
{
    public class OutputDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            var outputModelContainer = item as OutputCollectionContainerViewModel;

            // TryFindResource needs a FrameworkElement, so any other container gives no template.
            if (null == element)
            {
                return null;
            }

            if (item == null)
            {
                return null;
            }

            // Checks run in this order and the first match wins, so an item that would pass
            // several tests gets the earlier template.
            if (item is LightheadViewModel)
            {
                return element.TryFindResource("SimpleLightheadViewTemplate") as DataTemplate;
            }

            if (item is OutputViewModel)
            {
                return element.TryFindResource("SimpleOutputDataTemplate") as DataTemplate;
            }

            if (item is ObservableCollection<LightheadViewModel>)
            {
                return element.TryFindResource("LightbarOutputDataTemplate") as DataTemplate;
            }

            if (item is ObservableCollection<OutputViewModel>)
            {
                return element.TryFindResource("TAOutputDataTemplate") as DataTemplate;

            }

            if (outputModelContainer != null)
            {
                if (outputModelContainer.ContainerType == PositionedItemType.Lightbar)
                {
                    return element.TryFindResource("LightbarOutputDataTemplate") as DataTemplate;
                }
                
                if (outputModelContainer.ContainerType == PositionedItemType.InnerEdge)
                {
                    return element.TryFindResource("InnerEdgeOutputDataTemplate") as DataTemplate;
                }

                // Any ContainerType other than Lightbar or InnerEdge falls back to the TA
                // template.
                return element.TryFindResource("TAOutputDataTemplate") as DataTemplate;
   
            }

            return null;

        }
    }
}
