/*
 * Lists the cases of one scenario as ScenarioCase rows built from a DataTable, with a HashSet of
 * case ids kept beside the list. Assigning ScenarioCases turns each row into a ScenarioCase.
 * Handlers for ParentScenarioCaseRemoved and ParentScenarioCaseAdded let a linked child scenario
 * mirror its parent's case changes and CaseCount. Deleting a case calls Data.RemoveCase, then
 * ScenarioMembership.DeleteCases, whose exceptions are logged instead of thrown. Cases of the
 * default scenario and of linked child scenarios cannot be deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.PhdSql.ScenarioManager;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// One case row. Column1 repeats Label, Column2 and Column3 hold optional extra columns, and
    /// Parent points to the owning list, which CaseDeleteCanExecute reads.
    /// </summary>
    public class ScenarioCase: INotifyPropertyChanged
    {
        public int Id { get; set; }
        public string Label { get; set; }
        public int Scenario { get; set; }
        public string Column1 { get => _column1; set { _column1 = value; } }
        public string Column2 { get => _column2; set { _column2 = value; } }
        public string Column3 { get => _column3; set { _column3 = value; } }
        string _column1 = string.Empty;
        string _column2 = string.Empty;
        string _column3 = string.Empty;
        public long BlindId { get; set; }
        public ScenarioListViewModel Parent { get; set; }
        public DataRow Row { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    public class ScenarioListViewModel : ScenarioManagerContentViewModel
    {
        DataTable _scenarioCases;
        int _caseCount;
        SortableObservableCollection<ScenarioCase> _cases;
        ScenarioViewModel _scenario;
        /// <summary>
        /// Created by the Cases getter when null and rebuilt when Cases is assigned.
        /// </summary>
        public HashSet<int> CaseIds;

        readonly Action<object, PhdEventArgs<Tuple<int, int>>> _parentCaseRemoved;
        readonly Action<object, PhdEventArgs<Tuple<int, List<ScenarioCase>>>> _parentCaseAdded;

        public ScenarioViewModel Scenario
        {
            get => _scenario;
            set
            {
                _scenario = value;
                OnPropertyChanged("Scenario");
                OnPropertyChanged("Label");
            }
        }
        public ICommand DeleteScenarioCaseCommand { get; private set; }
        public ScenarioListViewModel()
        {
            DeleteScenarioCaseCommand = new DelegateCommand<object>(CaseDelete, CaseDeleteCanExecute);

            _parentCaseRemoved = ParentCaseRemoved;
            EventMgr.addEventListner("ParentScenarioCaseRemoved", _parentCaseRemoved);

            _parentCaseAdded = ParentCaseAdded;
            EventMgr.addEventListner("ParentScenarioCaseAdded", _parentCaseAdded);
        }

        /// <summary>
        /// Only a scenario that is a linked child reacts. The tuple is (parent scenario id, case
        /// id). Example: with ParentId 12, the event (12, 405) removes case 405 and decrements
        /// CaseCount.
        /// </summary>
        void ParentCaseRemoved(object arg1, PhdEventArgs<Tuple<int, int>> arg2)
        {
            if (!Scenario.IsInLinks || Scenario.IsParentLink)
            {
                return;
            }
            object tupleObject = arg2.Data;
            if (tupleObject is Tuple<int, int> removedItem)
            {
                if (removedItem.Item1 == Scenario.ParentId)
                {
                    Cases.Remove(Cases.FirstOrDefault(c => c.Id == removedItem.Item2));
                    CaseIds.Remove(removedItem.Item2);
                    CaseCount--;
                }
            }
        }

        /// <summary>
        /// Only for a linked child whose ParentId matches Item1. Each received case is re-pointed
        /// to this scenario and this list before it is added, so the same objects are changed.
        /// </summary>
        void ParentCaseAdded(object arg1, PhdEventArgs<Tuple<int, List<ScenarioCase>>> arg2)
        {
            if (!Scenario.IsInLinks || Scenario.IsParentLink)
            {
                return;
            }
            if (!(arg2.Data is Tuple<int, List<ScenarioCase>> addedItems) || addedItems.Item1 != Scenario.ParentId) return;

            foreach (ScenarioCase scenarioCase in addedItems.Item2)
            {
                scenarioCase.Scenario = Scenario.Id;
                scenarioCase.Parent = this;
                Cases.Add(scenarioCase);
                CaseIds.Add(scenarioCase.Id);
                CaseCount++;
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so deletion is refused for the default scenario, or
        /// for a scenario in links that is not a parent link.
        /// </summary>
        bool CaseDeleteCanExecute(object arg)
        {
            ScenarioCase sc = (ScenarioCase)arg;
            if (sc.Parent.Scenario.IsDefault || sc.Parent.Scenario.IsInLinks && !sc.Parent.Scenario.IsParentLink)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds a DataRow from CasesTable with column 0 set to the case id, without adding it to
        /// the table, to pass a one-case array to DeleteCases.
        /// </summary>
        public void CaseDelete(object Case)
        {
            Data.RemoveCase(this, (ScenarioCase)Case);

            ScenarioMembership scenarioCases = CorpScenarioUIClass.CorpScenarioUIClassInstance.scenarioCases;
            try
            {
                DataRow _row = scenarioCases.CasesTable.NewRow();
                _row[0] = ((ScenarioCase)Case).Id;
                DataRow[] _rows = new DataRow[] { _row };
                scenarioCases.DeleteCases(_rows, 0, Scenario.Id, Scenario.Label);
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.EcoEngine, LogLevelEnum.Info, 0, 0, "CaseDelete");
            }
        }

        /// <summary>
        /// Getter creates both the list and CaseIds on first use. The setter rebuilds CaseIds from
        /// the new list.
        /// </summary>
        public SortableObservableCollection<ScenarioCase> Cases
        {
            get
            {
                if (CaseIds == null)
                {
                    CaseIds = new HashSet<int>();
                }
                return _cases ?? (_cases = new SortableObservableCollection<ScenarioCase>());
            }
            set
            {
                _cases = value;
                CaseIds = new HashSet<int>(_cases.Select(x => x.Id).ToList());
            }
        }
        /// <summary>
        /// Row layout read here: 0 scenario id, 1 case id, 2 label (also Column1), 3 and 4
        /// optional. Rows are appended to the existing Cases without clearing it, and CaseCount is
        /// not changed.
        /// </summary>
        public DataTable ScenarioCases
        {
            get { return _scenarioCases; }
            set
            {
                _scenarioCases = value;
                OnPropertyChanged("ScenarioCases");

                foreach (DataRow _row in _scenarioCases.Rows)
                {
                    ScenarioCase itm = new ScenarioCase()
                    {
                        Scenario = (int)_row.ItemArray[0],
                        Row = _row,
                        Id = (int)_row.ItemArray[1],
                        Label = _row.ItemArray[2].ToString(),
                        Column1 = _row.ItemArray[2].ToString(),
                        Column2 = _row.ItemArray.Length > 3 ? _row.ItemArray[3].ToString() : string.Empty,
                        Column3 = _row.ItemArray.Length > 4 ? _row.ItemArray[4].ToString() : string.Empty,
                        Parent = this
                    };
                    Cases.Add(itm);
                    CaseIds.Add(itm.Id);
                }


                OnPropertyChanged("Cases");
            }
        }
        public string Label
        {
            get => Scenario?.Label ?? string.Empty;
        }
        /// <summary>
        /// Kept apart from Cases.Count and adjusted by the parent case events.
        /// </summary>
        public int CaseCount
        {
            get => _caseCount;
            set { _caseCount = value; OnPropertyChanged("CaseCount"); }
        }
        public bool AllCases { get; set; }

        /// <summary>
        /// Throws on null. Otherwise it creates a fresh list view model and copies AllCases from
        /// the scenario.
        /// </summary>
        public static explicit operator ScenarioListViewModel(ScenarioViewModel x)
        {
            if (x == null) throw new InvalidOperationException();
            return new ScenarioListViewModel() { Scenario = x, AllCases = x.AllCases };
        }

        /// <summary>
        /// Needed because AllCases is an auto-property that raises no change itself.
        /// </summary>
        public void CountUpdated()
        {
            OnPropertyChanged("AllCases");
            OnPropertyChanged("CaseCount");
        }
    }
}
