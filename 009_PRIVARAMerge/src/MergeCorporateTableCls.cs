using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.Merge
{
    /// <summary>
    /// Works for any table type T using the DAO, comparer and match keys passed in.
    /// </summary>
    public class MergeCorporateTableCls<T>
    {
        private MergeCls _mergeCls;

        private IGetAll<T> _sourceTable;
        private IGetAll<T> _targetTable;
        private IComparer<T> _MatchComparer;
        private IMatchKeys<T> _matchKeys;
        private IListFilter<T> _sourceListFilter;

        /// <summary>
        /// Merge Comparer for any table
        /// </summary>
        /// <param name="mergeCls">Instance of MergeCls</param>
        /// <param name="sourceTable">Table Data Access Object for source table</param>
        /// <param name="targetTable">Table Data Access Object for target table</param>
        /// <param name="comparer">IComparer to compare the source and target records</param>
        /// <param name="matchKeys">Match keys that are saved to the case match table</param>
        /// <param name="sourceListFilter">Function defined is used to filter out source values.  This is optional and if false is returned the source value is ignored.</param>
        public MergeCorporateTableCls(MergeCls mergeCls, IGetAll<T> sourceTable, IGetAll<T> targetTable, IComparer<T> comparer, IMatchKeys<T> matchKeys, IListFilter<T> sourceListFilter = null)
        {
            _mergeCls = mergeCls;
            _sourceTable = sourceTable;
            _targetTable = targetTable;
            _MatchComparer = comparer;
            _matchKeys = matchKeys;
            _sourceListFilter = sourceListFilter;
        }

        /// <summary>
        /// Loads all match key pairs and bulk inserts them into dbo.MergeCaseMatch of the source
        /// database named in the source connection settings.
        /// </summary>
        public bool AddToCaseMatchTable()
        {
            bool returnValue = true;
            try
            {
                System.Data.DataTable mergeMatchKeyDT = new System.Data.DataTable("MergeMatchKeyDT");
                _matchKeys.LoadToDataTable(ref mergeMatchKeyDT);
                IPhdAdo sourceIPhdAdo = _mergeCls.MergeSourceIPhdAdo;
                // Rows.Count is never negative, so the insert runs even when only the marker row
                // was loaded.
                if (mergeMatchKeyDT.Rows.Count >= 0)
                {
                    string MasterMergeCaseMatchtable = "[" + _mergeCls.MergeSourcePhdSqlConnStrCl.DataBaseLabel + "].[dbo].MergeCaseMatch";
                    sourceIPhdAdo.bulkInsert(MasterMergeCaseMatchtable, mergeMatchKeyDT, false);
                }
            }
            catch (Exception Exc)
            {
                // Errors are logged and reported as false instead of being thrown to the caller.
                returnValue = false;
                MergeCls.MergeLogger("Error saving matching keys to disk.", Exc);
            }
            return returnValue;
        }





    }
}
