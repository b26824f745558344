/*
 * Holds a table name together with a list of column names; data only.
 */
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables.ReportOutTables
{
    public class VolumeExcludeTable
    {
        
        public string tableName;
        public List<string> colNames;
    }
}
