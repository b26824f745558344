/*
 * Gives the UI a list of CorpIdCodeEntryCl rows. An empty row kept as WorkStruct fills _workList
 * from the table on Load, and the indexer finds or replaces a row in _workList by
 * CorpIdCodeEntryId.
 */
using JetBrains.Annotations;
using Caliburn.Micro;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Constants;
using System.Windows;
using System.Data.SqlClient;
using System.Linq;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.CaseList;

namespace PRIVARA.ViewModels
{
    public class CorpIdCodeEntryViewModel : PhdBaseViewModel<CorpIdCodeEntryCl>
    {
        public CorpIdCodeEntryViewModel()
        {
            WorkStruct = new CorpIdCodeEntryCl();
            ViewModelName = "CorpIdCodeEntry";
        }
        
        public override void Load()
        {
            // LoadList clears _workList before refilling it, so calling Load again does not
            // duplicate rows.
            WorkStruct.LoadList(_workList);
        }
        
        public override CorpIdCodeEntryCl this[CorpIdCodeEntryCl index]
        {
            get {
                // When no ID matches, the getter returns this fresh empty row, never null; if IDs
                // repeat, the first match wins.
                var retVal = new CorpIdCodeEntryCl();
                for(var iCnt=0;iCnt<_workList.Count;iCnt++) {
                    if(_workList[iCnt].CorpIdCodeEntryId == index.CorpIdCodeEntryId) {
                        retVal = _workList[iCnt];
                        break; }
                }
                return retVal;
            }
            set {
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpIdCodeEntryId == index.CorpIdCodeEntryId));
                // Only an existing matching slot is overwritten; the setter never adds to the
                // list.
                if (pos >= 0) _workList[pos] = value;
            }
        }
    }
}
