/*
 * Fixes the generic expanded-records behavior to StringHierarchyViewModel collections and adds no
 * members.
 */
using System.Collections.ObjectModel;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors.Reports;

public class ExpandedDefinitionsBehavior : ExpandedRecordsBehavior<ObservableCollection<StringHierarchyViewModel>>
{
}
