using System.Collections.ObjectModel;

namespace PRIVARA.Behaviors.IGGrid
{
    /// <summary>
    /// A behavior that extends the ExpandedRecordsBehavior to support ObservableCollections of generic objects.  
    /// </summary>

    public class ExpandedObjectsBehavior : ExpandedRecordsBehavior<ObservableCollection<object>>
    {

    }
}
