/*
 * Shared view model over MmCaseCashTemplateCl rows, created lazily under a lock and reloaded from
 * the current case on every access to Instance. Its indexer finds rows by ModelCashtemplateId.
 */
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.ViewModels
{
    public class MmCaseCashTemplateViewModel : PhdBaseViewModel<MmCaseCashTemplateCl>
    {
        private static volatile MmCaseCashTemplateViewModel _csVm;
        private static readonly object StopLock = new object();

        /// <summary>
        /// Until the current user is initialized, each read returns a new unshared instance that
        /// has not been loaded. After that, one instance is created once and Load runs on every
        /// read, all inside the lock.
        /// </summary>
        public static MmCaseCashTemplateViewModel Instance
        {
            get
            {
                lock (StopLock)
                {
                    if (_csVm == null)
                    {
                        if (!CurrentUserClass.Instance.Initialized)
                        {
                            return new MmCaseCashTemplateViewModel();
                        }
                        _csVm = new MmCaseCashTemplateViewModel();
                    }

                    _csVm.Load();
                }
                return _csVm;
            }
        }
        /// <summary>
        /// Disposes and drops the shared instance without taking the lock, so the next read of
        /// Instance builds a new one.
        /// </summary>
        public static void Clear()
        {
            _csVm?.Dispose(true);
            _csVm = null;
        }

        #region Constructors

        /// <summary>
        /// Parameterless constructor,  constructs the _workStruct and assigns values to hardwired fields
        /// </summary>
        public MmCaseCashTemplateViewModel()
        {
            // Creates the list that Load fills; Load clears it each time before adding rows.
            WorkStruct = new MmCaseCashTemplateCl();
            _workList = new SortableObservableCollection<MmCaseCashTemplateCl>();
            ViewModelName = "MmCaseCashTemplate";
        }

        #endregion
        #region Methods
        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        #endregion

        #region overrides
        /// <summary>
        /// indexer by workstruct
        /// </summary>
        public override MmCaseCashTemplateCl this[MmCaseCashTemplateCl index]
        {
            get
            {
                // Returns the first row whose ModelCashtemplateId matches, or a new blank row when
                // none does.
                var nWorkStruct = new MmCaseCashTemplateCl();
                foreach (var x in _workList.Where(t => t.ModelCashtemplateId == index.ModelCashtemplateId))
                {
                    nWorkStruct = x;
                    break;
                }

                return nWorkStruct;
            }
            set
            {
                // When nothing matches, FirstOrDefault gives null and IndexOf gives -1, so nothing
                // is replaced unless the list holds a null entry.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelCashtemplateId == index.ModelCashtemplateId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
        #endregion
    }
}
