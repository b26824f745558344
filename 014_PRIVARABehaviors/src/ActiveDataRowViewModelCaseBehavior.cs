/*
 * Reads the case id of a DataRowViewModel's row through DataGridHelper, returning -1 for a missing
 * or detached row or when the helper gives null.
 */
namespace PRIVARA.Behaviors
{
    using System.Data;
    using PRIVARA.ViewModels.Flyout;
    using PRIVARA.ViewModels.GridEditor;

    public class ActiveDataRowViewModelCaseBehavior : ActiveCaseBehavior<DataRowViewModel>
    {
        protected override int GetCaseId(DataRowViewModel dataItem)
        {
            if (dataItem.Row == null ||
                dataItem.Row.RowState == DataRowState.Detached)
            {
                return -1;
            }

            return DataGridHelper.GetCaseId(dataItem.Row) ?? -1;
        }
    }
}
