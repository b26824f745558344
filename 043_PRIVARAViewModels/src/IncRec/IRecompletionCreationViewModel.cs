/*
 * Declares the contract for one row in a tree of recompletion cases. A row carries ids, link
 * placement, classification fields and state flags, and nests through a ChildRows collection of
 * the same type. Implementers raise property-change notifications for binding and must be
 * disposed. CaseId, CaseType, IsBaseCase, IsCurrentCase and IsEditable are read-only here.
 * InParentBranch takes a list of rows and returns a Boolean.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIVARA.PhdSql.Tables.IRR;

namespace PRIVARA.ViewModels.IncRec
{
    public interface IRecompletionCreationViewModel : INotifyPropertyChanged, IDisposable
    {
        RecompletionStruct BaseStruct { get; }
        Int32 CaseId { get; }
        Int32 ParentCaseId { get; set; }
        String Casename { get; set; }
        String LinkNode { get; set; }
        Int16 LinkLevel { get; set; }
        String Classification { get; set; }
        String Category { get; set; }
        String Subcategory { get; set; }
        String Abbr { get; set; }
        Int32 CaseType { get; }
        Boolean IsFromSelectAll { get; set; }
        Boolean IsBaseCase { get; }
        Boolean IsLoading { get; set; }
        Boolean IsCurrentCase { get; }
        Boolean IsEditable { get; }
        ObservableCollection<IRecompletionCreationViewModel> ChildRows { get; set; }
        Boolean InParentBranch(List<IRecompletionCreationViewModel> pModels);
    }
}
