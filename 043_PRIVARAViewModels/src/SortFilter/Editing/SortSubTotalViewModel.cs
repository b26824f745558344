/*
 * Read-only view model over one subtotal record: the constructor rejects a null model, and Id,
 * ColumnId and Label read straight from it.
 */
using System;

using PRIVARA.Core;
using PRIVARA.PhdSql.CaseList;

// ReSharper disable once CheckNamespace
namespace PRIVARA.ViewModels.SortFilter.Editing
{
    public class SortSubTotalViewModel : PhdBaseViewModel
    {
        #region INSTANTIATION

        public SortSubTotalViewModel(SubTotalStruc model)
        {
            // ReferenceEquals bypasses any overloaded equality on the model type.
            if (ReferenceEquals(model, null))
                throw new ArgumentNullException("model");
            Model = model;
        }

        #endregion

        #region PROPERTIES

        public SubTotalStruc Model { get; private set; }

        public int Id => Model.C_ListSubTotalId;

        public int ColumnId => Model.C_ListColumnsId;

        public string Label => Model.Label;

        #endregion
    }
}
