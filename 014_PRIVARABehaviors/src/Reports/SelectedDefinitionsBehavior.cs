/*
 * Closes the generic SelectedRecordsBehavior over an ObservableCollection of
 * ReportDefinitionViewModel items and adds no members.
 */
using System.Collections.ObjectModel;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.ViewModels.Reports;

namespace PRIVARA.Behaviors.Reports;

public class SelectedDefinitionsBehavior : SelectedRecordsBehavior<ObservableCollection<ReportDefinitionViewModel>>
{
}
