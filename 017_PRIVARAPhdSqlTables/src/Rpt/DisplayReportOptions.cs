using System;

using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.Rpt
{
    public class DisplayReportOptions
    {
        public Int32 ReportOptionId { get; set; }
        public string Label { get; set; }

        /// <summary>
        /// Gets the connection string that is used for the defaults data base, and 
        /// sets the id and label of the option.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="label"></param>
        public DisplayReportOptions(Int32 id, string label) 
        {
            // The connection string is read here but not used.
            PhdSqlConnStrCl connStr = phdSqlDalCl.GetDefaultConnStr();

            ReportOptionId = id;
            Label = label;
        }
    }
}
