/*
 * Specializes SelectedRecordsBehavior to an ObservableCollection of object; adds no members.
 */
using System.Collections.ObjectModel;

namespace PRIVARA.Behaviors.IGGrid
{
    public class SelectedObjectsBehavior : SelectedRecordsBehavior<ObservableCollection<object>>
    {
    }
}
