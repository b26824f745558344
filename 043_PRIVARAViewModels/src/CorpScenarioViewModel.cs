/*
 * Keeps one shared CorpScenarioViewModel, created lazily. Instance uses double-checked locking on
 * StopLock over the volatile _csVm and runs Load before publishing the new instance. A thread that
 * sees a non-null _csVm therefore gets a model that has already been loaded. Clear disposes the
 * instance and drops it, so the next Instance access builds and loads a fresh one.
 */
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Constants;

namespace PRIVARA.ViewModels
{
    public class CorpScenarioViewModel : PhdBaseViewModel<CorpScenarioCl>
    {
        private static volatile CorpScenarioViewModel _csVm;
        private static object StopLock = new object();

        public static CorpScenarioViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csVm == null)
                        {
                            var vm = new CorpScenarioViewModel();
                            vm.Load();
                            _csVm = vm;
                        }
                    }
                }
                return _csVm;
            }
        }


        /// <summary>
        /// After Clear, the next read of Instance reloads every scenario from the table.
        /// </summary>
        public static void Clear()
        {
            _csVm?.Dispose(true);
            _csVm = null;

        }
        public CorpScenarioViewModel()
        {
            WorkStruct = new CorpScenarioCl();
            ViewModelName = "CorpScenario";

        }

        /// <summary>
        /// Builds a probe row carrying only the id and looks it up in the shared instance. This can
        /// trigger the first load. If no loaded scenario has that id, the result is a new blank row
        /// that is not in the list.
        /// </summary>
        public static CorpScenarioCl GetById(int pId)
        {
            CorpScenarioCl Test = new CorpScenarioCl() { CorpScenarioId = pId , Dirty = RecordStatus.Clean };
            return Instance[Test ];
        }

        public override void Load()  
        { 
            WorkStruct.LoadList(_workList); 
        }


        /// <summary>
        /// The getter does a linear search by CorpScenarioId and returns a new blank row when
        /// nothing matches. The setter replaces the matching row and does nothing for an unknown
        /// id.
        /// </summary>
        public override CorpScenarioCl this[CorpScenarioCl index]
        {
            get
            {
                CorpScenarioCl pItem = new CorpScenarioCl();
                for (int i = 0; i < _workList.Count; i++)
                {
                    if (_workList[i].CorpScenarioId == index.CorpScenarioId)
                    {
                        pItem = _workList[i];
                        break;
                    }
                }
                return pItem;
            }
            set
            {
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpScenarioId == index.CorpScenarioId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
    }
}
