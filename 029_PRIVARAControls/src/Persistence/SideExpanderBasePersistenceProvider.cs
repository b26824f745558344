/*
 * Saves and restores the expanded state and side-pane width of a HeaderedControlWithSideExpander
 * as two settings, "IsExpanded" and "SidePaneWidth". Both are written with the invariant culture
 * and tagged with ProviderId. For a HeaderedControlWithTwoExpanders, IsSecondExpanded is read and
 * set in place of IsExpanded. Derived providers still supply ElementType.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Infragistics.Windows.Controls;
using PRIVARA.PhdSql.Tables.Users;
using static PRIVARA.Utilities.PHDWinWPFHelper;
using PRIVARA.Controls.Custom_Controls;

namespace PRIVARA.Controls.Persistence
{
	public abstract class SideExpanderBasePersistenceProvider : ElementPersistenceProvider
	{
		#region Overrides of ElementPersistenceProvider
		
		public override void ApplySettingsToControl(DependencyObject element, IEnumerable<PersistenceSettingsStruc> settings)
		{
			// Settings are applied only once the control is loaded; an earlier call does nothing.
			if (!(element is HeaderedControlWithSideExpander headeredControl) || !headeredControl.IsLoaded)
			{
				return;
			}

			bool? isExpanded = null;
			// A missing or unparsable value leaves the nullable null, so that property is left
			// unchanged.
			PersistenceSettingsStruc setting = settings.FirstOrDefault(p => p.ProviderType == ProviderId && p.PropertyInfo == "IsExpanded");

			if (setting != null)
			{
				if (bool.TryParse(setting.Value, out bool boolValue))
				{
					isExpanded = boolValue;
				}
			}

			double? sidePaneWidth = null;
			setting = settings.FirstOrDefault(p => p.ProviderType == ProviderId && p.PropertyInfo == "SidePaneWidth");

			if (setting != null)
			{
				if (double.TryParse(setting.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleValue))
				{
					sidePaneWidth = doubleValue;
				}
			}

			bool currentIsExpanded = headeredControl is HeaderedControlWithTwoExpanders twoExpanders ? twoExpanders.IsSecondExpanded : headeredControl.IsExpanded;

			if (isExpanded.HasValue && currentIsExpanded != isExpanded.Value)
			{
				// When expanding, the width is set before the pane opens; when collapsing, it is
				// set after the pane closes.
				if (sidePaneWidth.HasValue && isExpanded.Value)
				{
					headeredControl.SidePaneWidth = sidePaneWidth.Value;
				}

				if (headeredControl is HeaderedControlWithTwoExpanders)
				{
					((HeaderedControlWithTwoExpanders)headeredControl).IsSecondExpanded = isExpanded.Value;
				}
				else
				{
					headeredControl.IsExpanded = isExpanded.Value;
				}

				if (sidePaneWidth.HasValue && !isExpanded.Value)
				{
					headeredControl.SidePaneWidth = sidePaneWidth.Value;
				}
			}
			else if (sidePaneWidth.HasValue)
			{
				// Reached when the stored state matches the current one or is absent, so only the
				// width is applied.
				headeredControl.SidePaneWidth = sidePaneWidth.Value;
			}
		}


		public override List<PersistenceSettingsStruc> ReadSettingsFromControl(DependencyObject element)
		{
			if (!(element is HeaderedControlWithSideExpander headeredControl))
			{
				// Other element types yield null rather than an empty list.
				return null;
			}

			var settings = new List<PersistenceSettingsStruc>();

			bool currentIsExpanded = headeredControl is HeaderedControlWithTwoExpanders twoExpanders ? twoExpanders.IsSecondExpanded : headeredControl.IsExpanded;

			// For example, an expanded pane 250.5 wide is stored as "True" and "250.5", which
			// ApplySettingsToControl parses back with the same culture.
			settings.Add(DataService.CreateSettingsStruc("IsExpanded", currentIsExpanded.ToString(CultureInfo.InvariantCulture), ProviderId));
			settings.Add(DataService.CreateSettingsStruc("SidePaneWidth", headeredControl.SidePaneWidth.ToString(CultureInfo.InvariantCulture), ProviderId));

			return settings;
		}

		#endregion
	}
}
