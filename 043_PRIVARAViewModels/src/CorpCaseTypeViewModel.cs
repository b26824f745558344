using System.Windows;
using System.Windows.Threading;
using JetBrains.Annotations;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;


namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Handles operations against the CorpCaseTypes database table
    /// </summary>

    [UsedImplicitly]
    public class CorpCaseTypeViewModel : PhdBaseViewModel<CorpCaseTypeCl>
    {
        /// <summary>
        /// Volatile so a thread that skips the lock still sees the fully assigned instance, not a
        /// stale null.
        /// </summary>
        private static volatile CorpCaseTypeViewModel _csVm;

        private static readonly object StopLock = new object();

        public static CorpCaseTypeViewModel Instance
        {
            get
            {
                // Double-checked locking: the outer test avoids taking the lock once the instance
                // exists; the inner test stops two threads that both saw null from building two
                // instances.
                if (_csVm == null)
                    lock (StopLock)
                        if (_csVm == null)
                        {
                            var vm = new CorpCaseTypeViewModel();

                            // This needs to be loaded here because it needs to be loaded before
                            // the initial user control Loaded event fires for those controls that
                            // need it.
                            vm.Load();
                            // The list is positioned on its first item before any caller can bind
                            // to it, so views open with a current selection.
                            vm.WorkList.MoveCurrentToFirst();
                            _csVm = vm;
                        }
                return _csVm;
            }
        }

        /// <summary>
        /// After Clear the next read of Instance builds and loads a fresh view model from scratch.
        /// </summary>
        public static void Clear()
        {
            _csVm?.Dispose(true);
            // This runs outside StopLock, so a concurrent Instance read can still return the
            // disposed object.
            _csVm = null;
        }


        #region Constructor

        public CorpCaseTypeViewModel()
        {
            /* Load the _workClass & set the Model Name */
            WorkStruct = new CorpCaseTypeCl();
            ViewModelName = "CorpCaseType";
        }
        #endregion

        #region Create / Update Database Operations

        /// <summary>
        /// Loads the corporate case sub types. These were labelled as CorpCaseType
        /// when first written and then changed to CorpCaseSubType to avoid confusion.
        /// Since CorpCaseType already existed, the CorpCaseType got renamed to CorpCaseSubType
        /// </summary>
        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        public override CorpCaseTypeCl this[CorpCaseTypeCl index]
        {
            get
            {
                var retVal = new CorpCaseTypeCl();
                // Matches on CorpCaseTypeId only; a miss returns a new empty CorpCaseTypeCl rather
                // than null, so callers never get null back.
                for (int i = 0; i < _workList.Count; i++)
                {
                    if (_workList[i].CorpCaseTypeId == index.CorpCaseTypeId)
                    {
                        retVal = _workList[i];
                        break;
                    }
                }
                return retVal;
            }
            set
            {
                // Replaces only the first item with the same CorpCaseTypeId; if none matches, the
                // list is left unchanged and nothing is added.
                for (int i = 0; i < _workList.Count; i++)
                {
                    if (_workList[i].CorpCaseTypeId == index.CorpCaseTypeId)
                    {
                        _workList[i] = value;
                        break;
                    }
                }
            }
        }
        #endregion
    }
}
