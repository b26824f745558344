/*
 * Wraps one FilterGroupStruc and shows its join type as a FilterGroupOperator. Any FilterType
 * other than All reads as Any.
 */
using System;
using PRIVARA.Common;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.ViewModels.SortFilter.Shared;

// ReSharper disable once CheckNamespace
namespace PRIVARA.ViewModels.SortFilter.Editing
{
    /// <summary>
    /// A group of filter conditions, joined with AND (All) or OR (Any).
    /// </summary>
    public class FilterGroupViewModel : FilterAttributeViewModel
    {
        public FilterGroupViewModel(FilterGroupStruc model)
        {
            if (ReferenceEquals(model, null))
                throw new ArgumentNullException(nameof(model));
            Model = model;
        }

        public FilterGroupStruc Model { get; }

        public FilterGroupOperator Operator
        {
            get { return Model.FilterType == FilterTypeEnum.All ? FilterGroupOperator.All : FilterGroupOperator.Any; }
            set
            {
                var filterType = value == FilterGroupOperator.All ? FilterTypeEnum.All : FilterTypeEnum.Any;
                if (Model.FilterType == filterType) return;
                Model.FilterType = filterType;
                // The group's own record is marked changed as well as the view model being made
                // dirty.
                Model.Status = RecordStatus.Change;
                SetDirty();
                OnPropertyChanged(nameof(Operator));
            }
        }
    }
}
