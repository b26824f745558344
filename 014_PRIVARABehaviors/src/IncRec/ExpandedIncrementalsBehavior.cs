/*
 * Closes the generic ExpandedRecordsBehavior over an ObservableCollection of
 * IncRecDataRowViewModel items and adds no members.
 */
using System.Collections.ObjectModel;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.ViewModels.IncRec;

namespace PRIVARA.Behaviors.IncRec;

public class ExpandedIncrementalsBehavior : ExpandedRecordsBehavior<ObservableCollection<IncRecDataRowViewModel>>
{
}
