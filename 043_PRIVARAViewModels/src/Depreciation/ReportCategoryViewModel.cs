using System;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels.Depreciation
{
    /// <summary>
    /// The view model for a single <see cref="ReportCategoryStruc"/>
    /// </summary>
    public class ReportCategoryViewModel : PhdBaseViewModel
    {
        /// <summary>
        /// A new report category, marked for insertion.
        /// </summary>
        public ReportCategoryViewModel() : this(null)
        {
        }

        public ReportCategoryViewModel(ReportCategoryStruc model)
        {
            Model = model ?? new ReportCategoryStruc { Status = RecordStatus.Insert, Label = string.Empty };
        }

        /// <summary>
        /// The underlying report category
        /// </summary>
        public ReportCategoryStruc Model { get; private set; }

        public int ReportCategoryId => Model.ReportCategoryId;

        /// <summary>
        /// Whether or not this report category is in use
        /// </summary>
        public bool IsInUse => Model.InUse;

        /// <summary>
        /// The label for the report category
        /// </summary>
        public string Label
        {
            get { return Model.Label; }
            set
            {
                if (Model.Label == value) { return; }
                Model.Label = value;
                OnPropertyChanged("Label");
                if (Model.Status == RecordStatus.Clean) Model.Status = RecordStatus.Change;
                IsDirty = true;
            }
        }
    }
}
