/*
 * Specializes ExpandedRecordsBehavior for an observable collection of DataRowView items.
 */
using System.Collections.ObjectModel;
using System.Data;

namespace PRIVARA.Behaviors.IGGrid
{
  public class ExpandedDataRowViewsBehavior : ExpandedRecordsBehavior<ObservableCollection<DataRowView>>
  {
  }
}
