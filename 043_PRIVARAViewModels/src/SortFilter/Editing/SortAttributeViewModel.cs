using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.ViewModels.SortFilter.Misc;

// ReSharper disable once CheckNamespace
namespace PRIVARA.ViewModels.SortFilter.Editing
{
    /// <summary>
    /// One field of a sort order, with the subtotal fields under it.
    /// </summary>
    public class SortAttributeViewModel : PhdBaseViewModel
    {
        private bool _groupEnabled;

        public SortAttributeViewModel(SortFieldsStruc model)
        {
            if (ReferenceEquals(model, null))
                throw new ArgumentNullException(nameof(model));
            Model = model;
            SubTotals = new ObservableCollection<SortSubTotalViewModel>(
                (model.SubTotalFields ?? Enumerable.Empty<SubTotalStruc>()).Select(subTotal => new SortSubTotalViewModel(subTotal)));
            SubTotals.CollectionChanged += (sender, e) => OnPropertyChanged(nameof(HasSubTotals));
        }

        public SortFieldsStruc Model { get; }

        public ObservableCollection<SortSubTotalViewModel> SubTotals { get; }

        public int SortFieldId => Model.C_ListSortFieldsId;

        public int ColumnId => Model.C_ListColumnsId;

        public string Label => Model.ColumnLabel;

        public bool CanGroup => Model.CanGroup;

        /// <summary>
        /// The field may be a subtotal under another one.
        /// </summary>
        public bool SubTotalColumn => Model.SubTotalColumn;

        public bool HasSubTotals => SubTotals.Count > 0;

        /// <summary>
        /// The grand total row of a sort.
        /// </summary>
        public bool IsGrandTotal => ColumnId == SortFilterConstants.SortGrandTotalColumnId;

        /// <summary>
        /// The cases are grouped, and subtotalled, on this field.
        /// </summary>
        public bool IsGrouped
        {
            get { return Model.GroupField; }
            set
            {
                if (Model.GroupField == value) return;
                Model.GroupField = value;
                SetDirty();
                OnPropertyChanged(nameof(IsGrouped));
            }
        }

        /// <summary>
        /// Grouping may be switched on: the field groups and the field above it is grouped.
        /// </summary>
        public bool GroupEnabled
        {
            get { return _groupEnabled; }
            set
            {
                if (_groupEnabled == value) return;
                _groupEnabled = value;
                OnPropertyChanged(nameof(GroupEnabled));
            }
        }
    }
}
