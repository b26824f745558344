/*
 * Edits one year row of a custom depreciation table: Factor writes straight into the stored row
 * and flags it, while Cumulative lives only in this view model for display.
 */
using System;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Tbm;

namespace PRIVARA.ViewModels.Depreciation
{
    /// <summary>
    /// One year of a custom depreciation table: its factor and the running total up to it.
    /// </summary>
    public class DepreciationModelSegmentViewModel : PhdBaseViewModel
    {
        private double _cumulative;

        public DepreciationModelSegmentViewModel(ModelDepreciationSegmentStruc model, DepreciationModelViewModel parent)
        {
            Model = model;
            Parent = parent;
        }

        public ModelDepreciationSegmentStruc Model { get; private set; }

        public DepreciationModelViewModel Parent { get; private set; }

        public int Year => Model.Year;

        public double Factor
        {
            get { return Model.Value; }
            set
            {
                // Equal values return early, so re-entering the same factor neither notifies nor
                // marks anything dirty.
                if (Math.Abs(Model.Value - value) < double.Epsilon) { return; }
                Model.Value = value;
                // Only a clean row becomes Change; a row still marked Insert stays Insert.
                if (Model.Status == RecordStatus.Clean) { Model.Status = RecordStatus.Change; }
                OnPropertyChanged("Factor");
                IsDirty = true;
            }
        }

        public double Cumulative
        {
            get { return _cumulative; }
            // Cumulative only notifies; it leaves the row and IsDirty alone.
            set
            {
                _cumulative = value;
                OnPropertyChanged("Cumulative");
            }
        }
    }
}
