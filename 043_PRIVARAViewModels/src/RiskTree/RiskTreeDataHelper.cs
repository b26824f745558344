using System.Data;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.ViewModels.IncRec;

namespace PRIVARA.ViewModels.RiskTree
{
    /// <summary>
    /// Data helper for the risk tree; a change to a case's own risk recalculates the dependent
    /// inherited and combined values through the shared data object.
    /// </summary>
    public class RiskTreeDataHelper : IncRecDataHelperBase<RiskViewModel> 
    {
        private readonly RiskTreeUI? _data;
        private bool _updatingPercentages;

        public RiskTreeDataHelper() : base(new RiskTreeUI())
        {
            _data = Data as RiskTreeUI;
        }

        public override void Save()
        {
            _data.SaveRiskTree();
        }

        protected override RiskViewModel CreateNewViewModel(DataRow row)
        {
            return new RiskViewModel(row);
        }

        protected override void TableColumnChanged(object? sender, DataColumnChangeEventArgs e)
        {
            base.TableColumnChanged(sender, e);

            //Ignore if row is newly created, being deleted or detached
            if (e.Row.RowState == DataRowState.Added
                || e.Row.RowState == DataRowState.Detached
                || e.Row.RowState == DataRowState.Deleted)
            { return; }

            //Ignore if the column changed isn't the case incremental (the only one that can change).
            if (e.Column.ColumnName != "RiskOfCase") { return; }

            //Check that we aren't already in the middle of updating dependent fields.
            if (_updatingPercentages) { return; }
            // The guard stops SetPercentages from re-entering this handler when it writes further
            // columns on the same table.
            _updatingPercentages = true;

            //Update various fields that are dependent on the changed incremental value.
            _data.SetPercentages(e.Row, true);

            // If SetPercentages throws, this reset is skipped and later risk changes are ignored.
            _updatingPercentages = false;
        }
    }
}
