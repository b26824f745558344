/*
 * Fetches the id code values that graph title lines point to, grouped by graph. loadIdCodes
 * gathers a (case, graph, id code) row for each title line with a positive CorpIdCodeId and sends
 * the table to a stored procedure as a table-valued parameter. It then primes the result's column
 * positions into shared GraphPrintConst fields and folds consecutive rows with the same graphId
 * into one IdcodesForTitles. When no title line qualifies, no query runs and the result is an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.GraphPrint
{
    /// <summary>
    /// Summary description for clsGraphPrintIdCodes.
    /// </summary>
    internal class graphPrintIdCodes  
    {
        #region Declarations

        /// <summary>
        /// Data access object and case id, both supplied by the caller; the reader that loadIdCodes
        /// opens lives on this ado.
        /// </summary>
        internal IPhdAdo ado;
        internal int caseId;

        #endregion

        #region Constructor

        internal graphPrintIdCodes(IPhdAdo ado, int caseId)
        {
            this.ado = ado;
            this.caseId = caseId;
        }

        #endregion

        #region Builders

        /// <summary>
        /// Runs the calls in a fixed order: build the table, fill it, set up the command, execute,
        /// prime ordinals, read, close. Priming needs the open reader, and reading needs the primed
        /// positions.
        /// </summary>
        internal phdBaseListCl<IdcodesForTitles> loadIdCodes(phdBaseListCl<GraphTitleStruc> defaultTitles,phdBaseListCl<GraphTitleStruc> graphTitlesList, phdBaseListCl<GraphStruc> graphList)
        {
            var retVal = new phdBaseListCl<IdcodesForTitles>();

            var idCodeTable = buildIdCodeTable();
            addTitles(ref idCodeTable,defaultTitles,graphTitlesList,graphList);
            // An empty table would send a query with nothing to match, so the query is skipped.
            if (idCodeTable.Rows.Count > 0)
            {
                setupRead(ref idCodeTable);
                ado.ExecuteReader();
                PrimeOrdinals();

                retVal = readRows();

                ado.CloseReader();
            }
            else
                retVal = new phdBaseListCl<IdcodesForTitles>();
            return retVal;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Groups rows by comparing each graphId with the previous row's, so rows for one graph
        /// must arrive together. For example, graph ids 7, 7, 9, 7 produce three entries (7, 9, 7),
        /// not two.
        /// </summary>
        private phdBaseListCl<IdcodesForTitles> readRows()
        {
            int idCodeGraphId, compareIdCodeGraphId;
            // -1 differs from any real graphId, so the first row always opens a new group.
            compareIdCodeGraphId = -1;

            var retVal = new phdBaseListCl<IdcodesForTitles>();
            IdcodesForTitles struc = null;
            while (ado.Read())
            {
                idCodeGraphId = ado.GetInt32(GraphPrintConst.graphIdPos);
                if (idCodeGraphId != compareIdCodeGraphId)
                {
                    struc = new IdcodesForTitles();
                    struc.graphId = idCodeGraphId;
                    fillStructure(ref struc);
                    retVal.AddFromRead(struc);
                    compareIdCodeGraphId = idCodeGraphId;
                }
                else
                    fillStructure(ref struc);
            }
            return retVal;
        }

        private void setupRead(ref System.Data.DataTable dtIdCodes)
        {
            ado.clearParameters();
            // The DataTable's columns must match the server table type in count, order and type,
            // or the call fails.
            ado.AddTableParameterByType("inTable","phdGrpPrint.PrintIdCodesType", dtIdCodes);

            ado.CmdType		= CommandType.StoredProcedure;
            ado.CmdText	    = "phdGrpPrint.LoadCaseIdCodesForPrint";
        }

        private void addTitles(ref System.Data.DataTable dtIdCodes, phdBaseListCl<GraphTitleStruc> defaultTitles,phdBaseListCl<GraphTitleStruc> graphTitlesList, phdBaseListCl<GraphStruc> graphList) 
        {
            if (graphTitlesList.Count <= 0)
                addIdCodesToTable(ref dtIdCodes,graphList);
            else
                addIdCodesToTable(ref dtIdCodes, graphList);
           
        }
         #endregion

        #region Fillers
        /// <summary>
        /// Reads one id code from the current row into the group's list. The strings are trimmed,
        /// which drops any padding the server returns.
        /// </summary>
        private void fillStructure(ref IdcodesForTitles struc)
        {
            var idStruc = new CaseIdCodeEntryStruc();
            idStruc.CaseCaseId = ado.GetInt32(GraphPrintConst.CaseIdPos);
            idStruc.CorpIdCodeId = ado.GetInt32(GraphPrintConst.CorpIdCodeIdPos);
            idStruc.DateValue = ado.GetDateTime(GraphPrintConst.DateValuePos);
            idStruc.DoubleValue = ado.GetDouble(GraphPrintConst.DoubleValuePos);
            idStruc.StringValue = ado.GetString(GraphPrintConst.stringValuePos).Trim();
            idStruc.CorpIdCodeType = (PhdVariantType)ado.GetInt32(GraphPrintConst.TypeIdCodePos);
            idStruc.CorpIdCodeLabel = ado.GetString(GraphPrintConst.LabelPos).Trim();
            idStruc.GroupLabel = ado.GetString(GraphPrintConst.GroupLabelPos).Trim();
            struc.idCodes.AddFromRead(idStruc);
        }

        /// <summary>
        /// Stores the positions in static GraphPrintConst fields, which other readers sharing those
        /// fields can overwrite.
        /// </summary>
        private void PrimeOrdinals()
        {
            GraphPrintConst.CaseIdPos = ado.GetOrdinal("CaseId");
            GraphPrintConst.CorpIdCodeIdPos = ado.GetOrdinal("CorpIdCodeId");
            GraphPrintConst.DateValuePos = ado.GetOrdinal("DateValue");
            GraphPrintConst.DoubleValuePos = ado.GetOrdinal("DoubleValue");
            GraphPrintConst.stringValuePos = ado.GetOrdinal("StringValue");
            GraphPrintConst.TypeIdCodePos = ado.GetOrdinal("TypeIdCode");
            GraphPrintConst.LabelPos = ado.GetOrdinal("cid_label");
            GraphPrintConst.GroupLabelPos = ado.GetOrdinal("cid_grpLabel");
            GraphPrintConst.graphIdPos = ado.GetOrdinal("graphId");

        }
        #endregion

        #region Buildtable

        /// <summary>
        /// Column order matters: addIdCodesToTable writes by index 0, 1 and 2, matching caseId,
        /// graphId and idCodeId.
        /// </summary>
        private DataTable buildIdCodeTable()
        {
            var dataTable = new DataTable();
            var dc = new DataColumn("caseId", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add(dc);

            dc = new DataColumn("graphId", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add(dc);

            dc = new DataColumn("idCodeId", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add(dc);


            return dataTable;
        }

        /// <summary>
        /// Walks every graph, then each of its titles, then each title line. One row is added per
        /// line that names an id code, so a code used on two lines of a graph appears twice.
        /// </summary>
        private void addIdCodesToTable(ref System.Data.DataTable dt, phdBaseListCl<GraphStruc> graphList)
        {
            for (int graphIndex = 0; graphIndex < graphList.Count; graphIndex++)
            {
                for (int titleIndex = 0; titleIndex < graphList[graphIndex].graphTitles.Count; titleIndex++)
                    for (int lineIndex = 0; lineIndex < graphList[graphIndex].graphTitles[titleIndex].titleLines.Count; lineIndex++)
                        if (graphList[graphIndex].graphTitles[titleIndex].titleLines[lineIndex].CorpIdCodeId > 0)
                        {
                            DataRow dr = dt.NewRow();
                            dr[0] = graphList[graphIndex].CaseCaseId;
                            dr[1] = graphList[graphIndex].GraphId;
                            dr[2] = graphList[graphIndex].graphTitles[titleIndex].titleLines[lineIndex].CorpIdCodeId;
                            dt.Rows.Add(dr);
                        }
            }
        }

        #endregion
    }
    /// <summary>
    /// One graph's id codes. Compare orders entries by graphId only, so it can sort or search the
    /// list that loadIdCodes returns.
    /// </summary>
    public class IdcodesForTitles : IComparer<IdcodesForTitles>
    {
        public int graphId;
        public phdBaseListCl<CaseIdCodeEntryStruc> idCodes;

        public IdcodesForTitles()
        {
            idCodes = new phdBaseListCl<CaseIdCodeEntryStruc>();
        }

        public int Compare(IdcodesForTitles ls, IdcodesForTitles rs)
        {
            return ls.graphId.CompareTo(rs.graphId);
        }
    }
}
