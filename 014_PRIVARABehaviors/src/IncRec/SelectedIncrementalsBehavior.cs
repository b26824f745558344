/*
 * Selected-records behavior specialised for a collection of IncRecDataRowViewModel rows.
 */
using System.Collections.ObjectModel;
using PRIVARA.ViewModels.IncRec;

namespace PRIVARA.Behaviors.IncRec
{
    public class SelectedIncrementalsBehavior : IGGrid.SelectedRecordsBehavior<ObservableCollection<IncRecDataRowViewModel>>
    {
    }
}
