/*
 * Fixes the generic selected-records behavior to RiskViewModel collections and adds no members.
 */
using System.Collections.ObjectModel;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.ViewModels.RiskTree;

namespace PRIVARA.Behaviors.RiskTree;

public class SelectedRisksBehavior : SelectedRecordsBehavior<ObservableCollection<RiskViewModel>>
{
}
