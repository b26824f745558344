/*
 * Selected-records behavior specialised for a collection of RecompletionViewModel rows.
 */
using System.Collections.ObjectModel;
using PRIVARA.ViewModels.IncRec;

namespace PRIVARA.Behaviors.IncRec
{
    public class SelectedRecompletionsBehavior : IGGrid.SelectedRecordsBehavior<ObservableCollection<RecompletionViewModel>>
    {
    }
}
