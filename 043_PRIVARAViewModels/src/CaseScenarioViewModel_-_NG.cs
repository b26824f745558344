/*
 * Provides the shared CaseScenarioViewModel instance and reloads its list when the scenario
 * changes. Instance creates the view model once, with an empty WorkList, and registers
 * OnScenarioChanged for "Scenario_Changed" before publishing it. Load records the project and
 * scenario ids and hands the list to the row class's asynchronous loader. A second indexer selects
 * a row by CaseCaseId.
 */
using System;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.EventManager;

namespace PRIVARA.ViewModels
{
    public partial class CaseScenarioViewModel
    {
        #region Fields
        private int _projId;
        private int _scenId;
        /// <summary>
        /// volatile, so that the unlocked null check in Instance sees a fully published object.
        /// </summary>
        private static volatile CaseScenarioViewModel _csVm;
        private Func<object, PhdEventArgs<string>, bool> _onScenarioChanged;
        private static readonly object StopLock = new object();
        public bool IsSelection;
        #endregion

        #region Public Properties -- BackingStore
        public static CaseScenarioViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        // Checked a second time inside the lock so that two threads racing past
                        // the first check create only one instance.
                        if (_csVm == null)
                        {
                            var csVm = new CaseScenarioViewModel
                            {
                                WorkList = new SortableObservableCollection<CaseScenarioCl>()
                            };
                            csVm._onScenarioChanged = csVm.OnScenarioChanged;
                            csVm.LclEvent.addEventItem("Scenario_Changed", csVm._onScenarioChanged);
                            // Assigned last, after the handler is registered, so no caller gets an
                            // instance that is not yet listening.
                            _csVm = csVm;
                        }
                    }
                }
                return _csVm;
            }
        }

        /// <summary>
        /// Useful mainly during advanced testing, to clear the singleton between tests
        /// </summary>
        public static void Clear()
        {
            // Disposes and forgets the singleton, so the next Instance read builds a new one.
            _csVm?.Dispose(true);
            _csVm = null;
            
        }
        #endregion
        #region Save Command for WorkList Save
        private workListSaveCommand<CaseScenarioCl> _workListSaveCommand;
        public workListSaveCommand<CaseScenarioCl> WorkListSaveCommand
        {
            get { return _workListSaveCommand ?? (_workListSaveCommand = new workListSaveCommand<CaseScenarioCl>(this)); }
        }
        #endregion

        #region Load Methods
        public void Load(int pProjId, int pScenId)
        {
            // The ids are kept so that OnScenarioChanged can skip a reload for the same project
            // and scenario.
            _projId = pProjId;
            _scenId = pScenId;
            WorkStruct.Load(WorkList, pProjId, pScenId);
        }
        private bool OnScenarioChanged(object sender, PhdEventArgs<string> ea)
        {
            // Events that arrive while any load is in progress are ignored, so a load is never
            // cleared out from under itself.
            if (PhdBaseCl<CaseScenarioCl>.Loading != 0) return false;
            if (_scenId == (int) ea.Data && _projId == CurrentUserClass.Instance.ProjectId) return false;
            WorkList.Clear();
            // A scenario id of zero or less leaves the list empty without starting a load.
            if ((int) ea.Data > 0)
                Load(CurrentUserClass.Instance.ProjectId, (int) ea.Data);
            return false;
        }

        #endregion

        #region SelectionList returns
        public CaseScenarioCl this[CaseScenarioCl index, Boolean param]
        {
            get
            {
                CaseScenarioCl returnData = new CaseScenarioCl();
                // Matches on CaseCaseId, unlike the one-argument indexer, and returns the first
                // match or a new empty row.
                foreach (var caseScenarioCl in _workList.Where(t => t.CaseCaseId == index.CaseCaseId))
                {
                    returnData = caseScenarioCl;
                    break;
                }
                return returnData;
            }
            // The setter delegates to the one-argument indexer, so the row replaced is the one
            // matching index.CaseScenarioId, not its CaseCaseId.
            set { this[index] = value; }
        }

        #endregion
    }
}
