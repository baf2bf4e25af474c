/*
 * Scrolls a list box so that a given item sits near the middle of its viewport. It acts only when
 * the item's container has been generated and the list box scrolls by item; otherwise the call
 * does nothing.
 */
using Alrano.Cantrol.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Alrano.Cantrol.Model
{
	public static class ListBoxExtensions
	{
		public static void ScrollIntoViewCentered( this ListBox listBox, object item )
		{
			// Only the list box is checked; a null or unknown item just yields no container below.
			if( listBox == null )
				throw new ArgumentNullException( Strings.ListBoxParameter );

			FrameworkElement container = listBox.ItemContainerGenerator.ContainerFromItem( item ) as FrameworkElement;

			// With content scrolling on, offsets count items, not pixels.
			if( container!= null && ScrollViewer.GetCanContentScroll( listBox ) )
			{
				IScrollInfo scrollInfo = VisualTreeHelper.GetParent( container ) as IScrollInfo;

				if( scrollInfo != null )
				{
					StackPanel scrollInfoPanel = scrollInfo as StackPanel;
					VirtualizingStackPanel virtualScrollInfoPanel = scrollInfo as VirtualizingStackPanel;
					int index = listBox.ItemContainerGenerator.IndexFromContainer( container );

					// Only a horizontal StackPanel or VirtualizingStackPanel scrolls sideways; any
					// other IScrollInfo panel scrolls vertically.
					if( (scrollInfoPanel != null) && (scrollInfoPanel.Orientation == Orientation.Horizontal)
						|| (virtualScrollInfoPanel != null) && (virtualScrollInfoPanel.Orientation == Orientation.Horizontal) )
					{
						// Example: index 20 with room for 6 items gives 20 - 3 = 17, showing items
						// 17 to 22.
						scrollInfo.SetHorizontalOffset( index - Math.Floor( scrollInfo.ViewportWidth / 2 ) );
					}
					else
					{
						scrollInfo.SetVerticalOffset( index - Math.Floor( scrollInfo.ViewportHeight / 2 ) );
					}
				}
			}
		}
	}
}
