/*
 * Contract for a form that holds recompletion case view models in Recompletions and shows them
 * through a filterable collection view driven by FilterText. Commands cover dropping, deleting,
 * moving left and right, and toggling expansion of all entries. A select-all check sits beside one
 * column check for each data category. Data rows come in through AddCases, and a read-only DataRow
 * list and a pending-changes label are exposed alongside them. The members match the incremental
 * form contract, but its item type is IRecompletionCreationViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Windows.Input;

namespace PRIVARA.ViewModels.IncRec
{
    public interface IRecompletionCreationFormVM : IDisposable, INotifyPropertyChanged
    {
        ICommand DropCommand { get; }
        ICommand DeleteCaseCommand { get; }
        ICommand MoveLeftCommand { get; }
        ICommand MoveRightCommand { get; }
        ICommand ToggleAllExpandedCommand { get; }
        ObservableCollection<IRecompletionCreationViewModel> Recompletions { get; }
        ICollectionView RecompletionsDataView { get; }

        string FilterText { get; set; }
        ObservableCollection<object> ExpandedItems { get; set; }
        object[] SelectedCases { get; set; }

        bool IsInitialized { get; set; }
        bool AllExpanded { get; set; }
        /// <summary>
        /// This value is nullable, so it can hold a third state beside true and false; it is kept
        /// separate from AllExpanded.
        /// </summary>
        bool? ExpansionState { get; set; }

        bool SelectAllColumnCheck { get; set; }
        bool DailyColumnCheck { get; set; }
        bool EcoOptionsColumnCheck { get; set; }
        bool FiscalModelsColumnCheck { get; set; }
        bool GeneralInfoColumnCheck { get; set; }
        bool InvestmentsColumnCheck { get; set; }
        bool MonthlyProductionColumnCheck { get; set; }
        bool OwnershipColumnCheck { get; set; }
        bool ProductionTestsColumnCheck { get; set; }
        bool ExpenseColumnCheck { get; set; }
        bool RevenueColumnCheck { get; set; }
        bool ShrinkageColumnCheck { get; set; }

        string PendingChangesLabel { get; }
        IList<DataRow> CasesToAdd { get; }

        bool IsEditable { get; }


        void InitializeViewModel();
        void AddCases(IList<DataRow> Cases);
    }
}
