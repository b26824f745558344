/*
 * One incremental case entry of the kind held in the form's Incrementals collection. It wraps an
 * IncrementalStruct and carries the case id, parent id, name, link node and level, and
 * classification fields. It also holds one flag for each data category, plus select-all and
 * loading flags. It is disposable and raises property changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIVARA.PhdSql.Tables.IRR;

namespace PRIVARA.ViewModels.IncRec
{
    public interface IIncrementalCreationViewModel : INotifyPropertyChanged, System.IDisposable
    {
        IncrementalStruct BaseStruct { get; }
        int CaseId { get; }
        int ParentCaseId { get; set; }
        string Casename { get; set; }
        string LinkNode { get; set; }
        short LinkLevel { get; set; }
        string Classification { get; set; }
        string Category { get; set; }
        string Subcategory { get; set; }
        bool FiscalModels { get; set; }
        bool DailyData { get; set; }
        bool Investments { get; set; }
        bool Monthlyhistory { get; set; }
        bool Ownership { get; set; }
        bool Forecasts { get; set; }
        bool EcoOptions { get; set; }
        bool GeneralInfo { get; set; }
        bool TestData { get; set; }
        bool Revenue { get; set; }
        bool Expenses { get; set; }
        bool Shrinkage { get; set; }
        bool SelectAllOptions { get; set; }
        bool IsFromSelectAll { get; set; }
        bool IsBaseCase { get; }
        bool IsLoading { get; set; }

        bool IsCurrentCase { get; }
        bool IsEditable { get; }
        /// <summary>
        /// ChildRows uses this same interface, so entries nest into a tree of any depth.
        /// </summary>
        ObservableCollection<IIncrementalCreationViewModel> ChildRows { get; set; }

        bool InParentBranch(List<IIncrementalCreationViewModel> pModels);
    }
}
