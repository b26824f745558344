/*
 * Shows the status bar's qualifiers from the shared AppStatusBarViewModel instance. The grid is
 * rebuilt whenever a QualifiersChanged event arrives through a localEventCl that is registered in
 * the constructor and disposed in the finalizer. Each rebuild also resets the view model's
 * DisplayedQualifier.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.Converters;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.ScenarioManager;

namespace PRIVARA.Controls.StatusBar
{
	/// <summary>
	/// Shows the qualifiers of the current status bar, one section per qualifier
	/// </summary>

	public partial class QualifierStatusBarSection
	{
		private localEventCl _lclEvent;
		/// <summary>
		/// Kept in a field so the delegate registered for QualifiersChanged stays referenced for as
		/// long as the control exists.
		/// </summary>
		private Func<object, PhdEventArgs<string>, bool> _onQualifiersChanged;

		public QualifierStatusBarSection()
		{
			InitializeComponent();
			_lclEvent = new localEventCl();
			_onQualifiersChanged = OnQualifiersChanged;
			_lclEvent.addEventItem("QualifiersChanged", _onQualifiersChanged);
		}

		~QualifierStatusBarSection()
		{
			_lclEvent.Dispose();
		}
		private bool OnQualifiersChanged(object sender, PhdEventArgs<string> ea)
		{
			BuildGrid();
			return false;
		}
		public void BuildGrid()
		{
			// Clearing the columns and children first means repeated rebuilds replace the layout
			// rather than add to it.
			QualifiersGrid.ColumnDefinitions.Clear();
			QualifiersGrid.Children.Clear();
            
			if (AppStatusBarViewModel.AppStatusBarViewModelInstance.Qualifiers.Count>0)
			{
				QualifiersGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
				// Column 0 holds the heading, with underscores in the qualifier type description
				// turned into spaces, so A_B becomes A B Qualifiers:.
				QualifiersGrid.Children.Add(new TextBlock() { Text = $"{AppStatusBarViewModel.AppStatusBarViewModelInstance.SelectedQualifierType.GetDescription().Replace("_", " ")} Qualifiers:", Margin = new Thickness(5, 5, 10, 0) });
				for (int index = 0; index < AppStatusBarViewModel.AppStatusBarViewModelInstance.Qualifiers.Count; index++)
				{
					QualifierStatusBarCl qualifier = AppStatusBarViewModel.AppStatusBarViewModelInstance.Qualifiers[index];
					QualifiersGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
					var qualifierSection = new QualifierSection { DataContext = qualifier };
					// Qualifier i goes in column i + 1, after the heading, so three qualifiers
					// give four auto-width columns.
					Grid.SetColumn(qualifierSection, index + 1);
					// Group is resolved from the qualifier's UserSettings.Groups through the
					// converter, with Qualifiers as the parameter.
					qualifierSection.SetBinding(StatusBarGroupControlBase.GroupProperty, new Binding("UserSettings.Groups")
					{
						Converter = new StatusBarGroupFromMapConverter(),
						ConverterParameter = "Qualifiers"
					});
					QualifiersGrid.Children.Add(qualifierSection);
				}
			}
			//make the displayed qualifier the first one.
			AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier =AppStatusBarViewModel.AppStatusBarViewModelInstance.Qualifiers.Count>0? AppStatusBarViewModel.AppStatusBarViewModelInstance.Qualifiers.First():null;
		}
	}
}
