/*
 * Keeps one loaded CorpInvestmentCatViewModel for all callers of Instance, built on first use and
 * discarded by Clear. Load fills _workList through an empty CorpInvestmentCatCl kept as
 * WorkStruct. The indexer finds or replaces rows by InvestmentCatId.
 */
using System.Linq;
using JetBrains.Annotations;
using Caliburn.Micro;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Constants;
using System.Data;
using System.Windows;
using System.Data.SqlClient;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.CaseList;

namespace PRIVARA.ViewModels
{
    public class CorpInvestmentCatViewModel : PhdBaseViewModel<CorpInvestmentCatCl>
    {
        /// <summary>
        /// Volatile, so the unlocked check in Instance sees a reference only once it has been
        /// assigned.
        /// </summary>
        private static volatile CorpInvestmentCatViewModel _csVm;
        public CorpInvestmentCatViewModel()
        {
            WorkStruct = new CorpInvestmentCatCl();
            ViewModelName = "CorpInvestmentCat";
        }
        
        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }
        
        public override CorpInvestmentCatCl this[CorpInvestmentCatCl index]
        {
            get {
                var retVal = new CorpInvestmentCatCl();
                // The first row with a matching InvestmentCatId is returned; with no match it is
                // the fresh empty row, never null.
                foreach(var w in _workList.Where(t => t.InvestmentCatId == index.InvestmentCatId)) {
                    retVal = w; break; }
                return retVal;
            }
            set {
                // Only an existing matching slot is overwritten; the list never grows here.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.InvestmentCatId == index.InvestmentCatId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
        public static CorpInvestmentCatViewModel Instance {
            get
            {
                // Fast path without the lock once the instance exists.
                if(_csVm != null) { return _csVm; }
                lock (StopLock)
                {
                    // Checked again under the lock, so two threads arriving together build only
                    // one instance.
                    if (_csVm != null) { return _csVm; }
                    var vm = new CorpInvestmentCatViewModel();
                    vm.Load();
                    vm.WorkList.MoveCurrentToFirst();
                    // Published only after Load and MoveCurrentToFirst, so callers never receive
                    // an unloaded instance.
                    _csVm = vm;
                    return vm;
                }
            }
        }
        /// <summary>
        /// Disposes the shared instance and nulls it; it takes the same lock as Instance.
        /// </summary>
        public static void Clear()
        {
            lock (StopLock)
            {
                // After this, the next read of Instance builds and loads a fresh view model.
                _csVm?.Dispose(true);
                _csVm = null;
            }
        }
        /// <summary>
        /// The lock shared by Instance and Clear.
        /// </summary>
        private static object StopLock = new object();
    }
}
