/*
 * On double-click in a grid, reads the ScenarioViewModel behind the active record and looks for an
 * entry with the same Id in the active project's ScenariosList, matched by CorpScenarioId. If one
 * is found, it is made the active scenario through the ProjectPropertiesViewModel singleton. The
 * handler is subscribed on attach and removed on detach.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels;
using Infragistics.Windows.DataPresenter;
using PRIVARA.ViewModels.ScenarioManager;
using System.Windows.Input;
using System.Linq;
using PRIVARA.ViewModels.ViewModels;
using PRIVARA.PhdSql.Tables.Projects;

namespace PRIVARA.Behaviors.Scenarios
{
	public class ProjectDoubleClickBehavior : BehaviorBase<XamDataGrid>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			this.AssociatedObject.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(OnDoubleClick);
		}

		protected void OnDoubleClick(object sender, RoutedEventArgs e)
		{
			var grid = (XamDataGrid)e.Source;

			var record = grid.ActiveRecord as DataRecord;
			if (record == null)
				return;

			var scenario = record.DataItem as ScenarioViewModel;
			if (scenario == null)
				return;

			// Double-clicks on records without a scenario item, or on scenarios missing from the
			// active project's list, do nothing.
			var scenarioClass = ProjectPropertiesViewModel.Instance.ActiveProject.ScenariosList.FirstOrDefault(t => t.CorpScenarioId == scenario.Id);

			if (scenarioClass != null)
				ProjectPropertiesViewModel.Instance.SetActiveScenario(scenarioClass.CorpScenarioId, true, true);
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			this.AssociatedObject.MouseDoubleClick -= new System.Windows.Input.MouseButtonEventHandler(OnDoubleClick);
		}
	}
}
