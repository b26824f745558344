using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Data context of the investment landscape editor; the editor tells its own context apart by
    /// this type. Its rows are the current case's investments (CaseInvestmentViewModel); a row
    /// added to or removed from them is added to or removed from the case's investment list, which
    /// the case save writes.
    /// </summary>
    public class InvestmentLandscapeEditorViewModel
    {
        private readonly Func<object, PhdEventArgs<string>, bool> _onCaseChanged;

        public InvestmentLandscapeEditorViewModel()
        {
            Investments = new CaseInvestmentViewModel(CurrentCaseCl.Instance.ListChanged);
            Load();
            _onCaseChanged = (sender, e) => { Load(); return false; };
            Investments.LclEvent.addEventItem("Case_Changed", _onCaseChanged);

            AddNewInvestmentCommand = new DelegateCommand(() => InsertInvestment(Investments.WorkList.Count));
            InsertCopiedCellsCommand = new DelegateCommand<DataPresenterBase>(grid => InsertCopiedCells(grid, Investments.WorkList.Count));
            InsertCopiedCellsAboveCommand = new DelegateCommand<DataPresenterBase>(grid => InsertCopiedCells(grid, Math.Max(0, ActiveIndex(grid))));
            InsertCopiedCellsBelowCommand = new DelegateCommand<DataPresenterBase>(grid => InsertCopiedCells(grid, ActiveIndex(grid) + 1));
        }

        public CaseInvestmentViewModel Investments { get; }

        public ICommand AddNewInvestmentCommand { get; }

        /// <summary>Insert copied cells (at the end, above or below the active row); the parameter is the grid.</summary>
        public ICommand InsertCopiedCellsCommand { get; }

        public ICommand InsertCopiedCellsAboveCommand { get; }

        public ICommand InsertCopiedCellsBelowCommand { get; }

        /// <summary>Reads the case's investments; the rows read are already in the case's list.</summary>
        private void Load()
        {
            Investments.WorkList.CollectionChanged -= OnInvestmentsChanged;
            Investments.Load();
            Investments.WorkList.CollectionChanged += OnInvestmentsChanged;
        }

        private void OnInvestmentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var caseList = CurrentCaseClass.CurrentCaseClassInstance.CaseInvestmentList;
            if (e.Action == NotifyCollectionChangedAction.Add)
                foreach (CaseInvestmentCl added in e.NewItems) caseList.Add((CaseInvestmentStruc)added);
            else if (e.Action == NotifyCollectionChangedAction.Remove)
                foreach (CaseInvestmentCl removed in e.OldItems) caseList.Remove((CaseInvestmentStruc)removed);
            else
                return;
            CurrentCaseCl.Instance.ListChanged(this, null);
        }

        private CaseInvestmentCl InsertInvestment(int index)
        {
            var investment = new CaseInvestmentCl { Dirty = RecordStatus.Insert, Label = "New Investment", CaseCaseId = CurrentCaseCl.Instance.CaseId, IsNewInvestment = true };
            // Reading LinkDate gives the new row its default link date, which the save writes with it.
            _ = investment.LinkDate;
            Investments.WorkList.Insert(index, investment);
            return investment;
        }

        private int ActiveIndex(DataPresenterBase grid) =>
            Investments.WorkList.IndexOf((grid?.ActiveRecord as DataRecord)?.DataItem as CaseInvestmentCl);

        /// <summary>Inserts a new row per copied line at <paramref name="index"/> and pastes the copied cells into them.</summary>
        private void InsertCopiedCells(DataPresenterBase grid, int index)
        {
            if (grid == null || !Clipboard.ContainsText()) return;
            int lines = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n').Length;
            CaseInvestmentCl first = InsertInvestment(index);
            for (int i = 1; i < lines; i++) InsertInvestment(index + i);
            DataRecord record = grid.GetRecordFromDataItem(first, true);
            if (record == null) return;
            grid.ActiveCell = record.Cells[0];
            grid.ExecuteCommand(DataPresenterCommands.Paste);
        }
    }
}
