/*
 * Caches the sum/max aggregation rules of one table at a time, read through a stored procedure, as
 * a static list sorted for binary search. fillList reloads only when asked for a table other than
 * the last one loaded; otherwise it returns the same list instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.ReportOutTables
{
    public static class productTypeList
    {
        public static List<sumMaxByType> list;
        public static List<sumMaxByType> fillList(string tableName)
        {
            // recentTableName is cleared before loading, so if the load throws, the next call
            // reloads instead of returning a partial list as though it were complete.
            if (recentTableName != tableName)
            {
                recentTableName = null;
            PhdSqlConnStrCl phdConn = phdSqlDalCl.GetDefaultConnStr();
                var ado = phdSqlDalCl.CreatePhdSqlDal("rptProducts", phdConn);
            list = new List<sumMaxByType>();
            ado.clearParameters();
            ado.AddInputParameter<string>("inTableName", tableName);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "corp.readSumAndMaxCols";
            ado.openConnection();
            ado.ExecuteReader();

            // this is the while loop to go through the codes
            while (ado.Read())
            {
                addElement(ado);
            }
            // this is the while loop to go through the fields
            if (ado.NextResultSet())
            {
                while (ado.Read())
                {
                    addElement(ado);
                }
            }

            ado.closeConnection();
            // Sorting by label is what the BinarySearch calls in multiScenRptQueries rely on.
            list.Sort();
            recentTableName = tableName;
                phdSqlDalCl.DestroyPhdSqlDal("rptProducts");
            }
            return list;
        }
        static string recentTableName = "";

        /// <summary>
        /// Ordinals: 0 is the label, 1 the type, 2 the aggregate name and 3 the multiplier flag.
        /// The label and aggregate name are trimmed.
        /// </summary>
        private static void addElement(Framework.Dal.IPhdAdo ado)
        {
            sumMaxByType itm = new sumMaxByType();
            itm.Label = ado.GetString(0).Trim();
            itm.typeOf = ado.GetInt32(1);
            itm.columnAgg = ado.GetString(2).Trim();
            itm.ApplyMultiplier = ado.GetInt32(3);
            list.Add(itm);
        }
    }
}
