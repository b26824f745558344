/*
 * Specializes SelectedRecordsBehavior to an ObservableCollection of DataRowView; adds no members.
 */
using System.Collections.ObjectModel;
using System.Data;

namespace PRIVARA.Behaviors.IGGrid
{
    public class SelectedDataRowViewsBehavior : SelectedRecordsBehavior<ObservableCollection<DataRowView>>
    {
    }
}
