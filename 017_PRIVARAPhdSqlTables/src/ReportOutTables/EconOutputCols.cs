/*
 * Loads the output tables and their columns for one report from report metadata and returns them
 * as a list of tables, each holding its columns in order. ReadEconOutputTables runs one joined
 * query through the injected data-access object. It walks the rows in table-then-column order and
 * gathers EconOutputCols rows into EconOutTables groups. The merge builders then read each table's
 * tableName and each column's ColLabel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.ReportOutTables
{
    /// <summary>
    /// One output column as stored in metadata. The merge builders put ColLabel verbatim into the
    /// SQL text as a column name, so it must be a valid column of both the source and target
    /// tables.
    /// </summary>
    public class EconOutputCols
    {
        public int OutputTablesId { get; set; }
        public int ColumnOrder { get; set; }
        public string ColLabel { get; set; }
        public bool RunningTotal { get; set; }
        public Stream_InterestEnum InterestType { get; set; }
        public string productLabel { get; set; }
        public string columnAgg { get; set; }

        public EconOutputCols(int tblId, int ord, string cLabel, bool runningTotal, Stream_InterestEnum intType, string plabel )
        {
            OutputTablesId = tblId;
            ColumnOrder = ord;
            ColLabel = cLabel;
            RunningTotal = runningTotal;
            InterestType = intType;
            productLabel = plabel;

            
        }
    }
    public class EconOutTables
    {
        
        public string tableName   { get; set; }
        /// <summary>
        /// Filled in column order. The source, insert and values lists are all built from this one
        /// list, which keeps them aligned by position.
        /// </summary>
        public List<EconOutputCols> columns;
        public EconOutTables()
        {
            
        }
    }


    public class ReadEconOutputTables
    {
        /// <summary>
        /// Data-access object shared by every call; each call clears its parameters and replaces
        /// its command and reader.
        /// </summary>
        Framework.Dal.IPhdAdo ado;

        
        public ReadEconOutputTables(Framework.Dal.IPhdAdo ado)
        {
            this.ado = ado;
        }

        /// <summary>
        /// Returns an empty list when the report has no columns. Grouping relies on the order by
        /// clause: a new table starts whenever the trimmed table label differs from the previous
        /// row's. Rows must therefore arrive grouped by table, and two consecutive tables with the
        /// same trimmed label end up in one entry.
        /// </summary>
        public virtual List<EconOutTables> getEconOutTables( int reportNamesId )
        {
            bool closeConnection = false;
            List<EconOutTables> outTables = null;
            EconOutputCols outputCol;
            EconOutTables outTable = null;
            bool nextRow;
            string rptLabel;
            string prevRptLabel = string.Empty;

            ado.clearParameters();
            ado.AddInputParameter<int>("inReportNamesId", reportNamesId);
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = "select ot.OutputTablesId, oc.ColumnOrder, oc.Label, ot.Label, oc.runningTotal,\r\n"
                +  "                 oc.InterestType, oc.productLabel  \r\n"
                +   "          from RptMeta.OutputCols oc \r\n"
                    +   "          inner join PhdReports.RptMeta.MM_RptNameToRptTable mm on \r\n"
                    +   "            mm.ReportNamesId = @inReportNamesId\r\n"
                    +   "          inner join PhdReports.RptMeta.OutputTables ot on \r\n"
                    +   "            ot.OutputTablesId = mm.OutputTabelsId\r\n"
                    + "          where oc.OutputTablesId = ot.OutputTablesId \r\n"
                    + "          order by oc.OutputTablesId, oc.ColumnOrder;";

            // Opens the connection only if the caller has not, and records that, so only a
            // connection opened here is closed at the end.
            if (ado.State != System.Data.ConnectionState.Open)
            {
                ado.openConnection();
                closeConnection = true;
            }

            outTables = new List<EconOutTables>();
            ado.ExecuteReader();
            nextRow = ado.Read();
            while (nextRow)
            {
                // Ordinals follow the select list, so ordinal 3 is ot.Label, the table label,
                // while ordinal 2 is the column label.
                rptLabel = ado.GetString(3).Trim();
                if (rptLabel != prevRptLabel)
                {
                    outTable = new EconOutTables();
                    outTable.tableName = rptLabel;
                    outTable.columns = new List<EconOutputCols>();
                    outTables.Add(outTable);
                    prevRptLabel = rptLabel;
                }
                // Ordinal 5 is cast straight to the enum, so a stored number with no matching
                // member still gives a value instead of an error.
                outputCol = new EconOutputCols(ado.GetInt32(0), ado.GetInt32(1),ado.GetString(2).Trim(),ado.GetBoolean(4),
                    (Stream_InterestEnum)ado.GetInt32(5), ado.GetString(6).Trim());
                outTable.columns.Add(outputCol);
                nextRow = ado.Read();
            }
            if (closeConnection && ado.State != System.Data.ConnectionState.Closed)
            {
                ado.closeConnection();
            }
            return outTables;
        }
    }

}
