/*
 * Chooses whether a docked content pane shows its own header, based on the tab group that holds
 * it. Convert takes the pane from the first bound value and looks up its location. For the four
 * docked locations, the header is collapsed when the parent group's tab area is visible and forced
 * visible otherwise. For document panes, it is also collapsed when the group holds more than one
 * real pane. Any other location, or a pane without a tab group, falls back to the pane's own
 * HeaderVisibility.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Windows.DockManager;

namespace PRIVARA.Controls.Assets
{
	public class XamContentPaneHeaderVisibilityConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Validate the inputs
			if (values == null || values.Length == 0 || !(values[0] is ContentPane))
			{
				return Visibility.Collapsed;
			}

			var contentPane = (ContentPane)values[0];

			var paneLocation = XamDockManager.GetPaneLocation(contentPane);

			switch (paneLocation)
			{
				case PaneLocation.DockedLeft:
				case PaneLocation.DockedTop:
				case PaneLocation.DockedRight:
				case PaneLocation.DockedBottom:
				{
					var tabGroup = UiCore.DockManagerUtilities.GetParentTabGroupPane(contentPane);
					if (tabGroup != null)
					{
						return tabGroup.IsTabItemAreaVisible ? Visibility.Collapsed : Visibility.Visible;
					}
					break;
				}
				case PaneLocation.Document:
				{
					var tabGroup = UiCore.DockManagerUtilities.GetParentTabGroupPane(contentPane);
					if (tabGroup != null)
					{
						// Example: two document panes plus a placeholder count as 2, so the header
						// is collapsed even while the tab area is hidden.
						if (tabGroup.IsTabItemAreaVisible || GetPaneCount(tabGroup) > 1)
						{
							return Visibility.Collapsed;
						}
					}
					break;
				}
			}

			return contentPane.HeaderVisibility;
		}

		/// <summary>
		/// Counts the group's items, skipping ContentPanePlaceholder entries.
		/// </summary>
		private int GetPaneCount(TabGroupPane pane)
		{
			var i = 0;
			foreach (var item in pane.Items)
			{
				if (item is ContentPanePlaceholder)
				{
					continue;
				}

				++i;
			}

			return i;
		}

		object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			// One-way only; any attempt to convert back throws.
			throw new NotSupportedException();
		}
	}
}
