/*
 * Holds the application-wide list of qualifiers for grid editing. The single instance is built
 * lazily by Instance under a double-checked lock and filled through WorkStruct.LoadList before
 * anyone else can reach it. Clear drops it, so the next access to Instance builds and loads a
 * fresh one. The add command creates a qualifier with a label not already in WorkList, saves it as
 * an insert, puts it at the top of the list and fires an event. The indexer finds or replaces list
 * entries by CorpQualifierId.
 */
namespace PRIVARA.ViewModels
{
    #region Usings

    using System;
    using System.Linq;
    using System.Windows.Input;
    using Infragistics.Windows.DataPresenter;
    using PRIVARA.Common;
    using PRIVARA.Constants;
    using PRIVARA.Core;
    using PRIVARA.EventManager;
    using PRIVARA.Utilities.Extensions;

    #endregion

    public class CorpQualifierViewModel : PhdBaseViewModel<CorpQualifierCl>
    {
        #region Static Properties

        private static volatile CorpQualifierViewModel _csVm;
        private static readonly object StopLock = new object();

        /// <summary>
        /// Gets Singleton Instance of the viewModel for this object.
        /// </summary>
        public static CorpQualifierViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csVm == null)
                        {
                            var csVm = new CorpQualifierViewModel();
                            // Load runs on the local before it is published to the field, so a
                            // thread that reads the field outside the lock never gets an instance
                            // whose list is still empty.
                            csVm.Load();
                            _csVm = csVm;
                        }
                    }
                }

                return _csVm;
            }
        }

        public static void Clear()
        {
            // After this, the next read of Instance builds and loads a new view model.
            _csVm?.Dispose(true);
            _csVm = null;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets or sets AddQualifierCommand.
        /// </summary>
        public ICommand AddQualifierCommand { get; set; }

        /// <summary>
        /// All `Add` events create a blank new object, add it to the list and then fire an event to the current grid to
        /// start editing it.
        /// </summary>
        /// <param name="grid">A reference to the grid that was active at the time the Add button was pressed.</param>
        private void AddQualifierExecuted(XamDataGrid grid)
        {
            // The creation and save happen while the shared loading counter for CorpQualifierCl is
            // raised, and it is lowered before the item is added to the list.
            PhdBaseCl<CorpQualifierCl>.IncrementLoading();
            var workqual = new CorpQualifierCl
            {
                Label          = GetUniquelabel("New Qual"),
                Dirty          = RecordStatus.Insert
            };

            workqual.SetParent(this);
            workqual.Save(RecordStatus.Insert);
            PhdBaseCl<CorpQualifierCl>.DecrementLoading();

            // Index 0 puts the new row first in the grid.
            WorkList.Insert(0, workqual);

            var crnt = new PhdEventArgs<string>(@"Qual Added", workqual);
            // The event fires after the insert, so listeners can already find the item in
            // WorkList.
            EventMgr.Fire(@"QualifierAdded", this, crnt);
        }

        private bool AddQualifierCanExecute(XamDataGrid grid)
        {
            return true;
        }

        private string GetUniquelabel(string newLabel)
        {
            try
            {
                var refibn = WorkList.Select(q => q.Label);
                // The existing labels are passed in so the returned text differs from all of them;
                // if this throws, the error is logged and the base text comes back unchanged.
                newLabel = newLabel.GetUniqueLabel(refibn, " {0}", 60);
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }

            return newLabel;
        }

        #endregion

        public CorpQualifierViewModel()
        {
            WorkStruct = new CorpQualifierCl();
            ViewModelName = @"CorpQualifier";

            AddQualifierCommand = new DelegateCommand<XamDataGrid>(AddQualifierExecuted, AddQualifierCanExecute);
        }

        #region Overrides of PhdBaseViewModel<CorpQualifierCl>

        public override void Load()
        {
            WorkStruct.LoadList(_workList, this);
        }

        public override CorpQualifierCl this[CorpQualifierCl index]
        {
            get
            {
                // When no id matches, a new blank qualifier is returned, not null.
                var outc = new CorpQualifierCl();
                for (var i = 0; i < _workList.Count; i++)
                {
                    if (_workList[i].CorpQualifierId != index.CorpQualifierId)
                    {
                        continue;
                    }

                    outc = _workList[i];
                    break;
                }

                return outc;
            }
            set
            {
                // With no match, FirstOrDefault gives null, IndexOf returns -1 and nothing is
                // replaced.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpQualifierId == index.CorpQualifierId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        #endregion
    }
}
