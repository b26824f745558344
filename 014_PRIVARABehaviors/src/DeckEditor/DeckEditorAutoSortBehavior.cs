/*
 * Narrows the inherited auto-sort so a refresh is allowed only when the record is a GroupByRecord;
 * a null record or any other record type returns false.
 */
using Infragistics.Windows.DataPresenter;
using System.Windows.Interactivity;
using PRIVARA.Utilities;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.ViewModels.DeckEditor;

namespace PRIVARA.Behaviors.DeckEditor
{
    public class DeckEditorAutoSortBehavior : AutoSortBehavior
    {
        protected override bool AllowRefresh(Record record)
        {
            if (record == null)
            {
                return false;
            }

            // Perform Refresh for the entire grid when group by records
            return record as GroupByRecord != null;
        }
    }
}
