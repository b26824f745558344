/*
 * Reads and writes a case's reference lines through stored procedures. readReferenceLines looks up
 * column ordinals by name into the shared ReferenceLinesConst and then adds one line to RefLines
 * per row. writeCaseReferenceLines first sends deletions through refTable and clears it. It then
 * refills refTable, plus an x-value table and a y-value table, from every non-Clean line, and
 * sends all three in one upsert. The three DataTables are built once and reused with their rows
 * cleared, and each method closes only a connection it opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public class CaseReferenceLines
    {
        /// <summary>
        /// Column indexes into refTable, matching makeRefTable's order; reader ordinals live
        /// separately in ReferenceLinesConst.
        /// </summary>
        private static int caseIdPos = 0;
        private static int LineTypePos = 1;
        private static int XAxisTypePos = 2;
        private static int DrawLineIndicatorPos = 3;
        private static int IsVisiblePos = 4;

        /// <summary>
        /// Shared by the delete call and the upsert call, which is why DeleteLines clears its rows
        /// after use.
        /// </summary>
        private DataTable refTable;
        private DataTable xValueTable;
        private DataTable yValueTable;
        public phdBaseListCl<CaseReferenceLine> RefLines;
        private IPhdAdo ado;

        public CaseReferenceLines(IPhdAdo ado)
        {
            this.ado = ado;
            this.RefLines = new phdBaseListCl<CaseReferenceLine>();
        }
        public void Clear()
        {
            this.RefLines.Clear();
        }
        /// <summary>
        /// Passing 0 makes the overload below use the current user's current case.
        /// </summary>
        public void readReferenceLines()
        {
            readReferenceLines(0);
        }

        /// <summary>
        /// Reads the reference lines of the given case, or of the current case when caseId is 0.
        /// </summary>
        public void readReferenceLines(int caseId)
        {
            Boolean weOpened = false;
            CaseReferenceLine struc;

            ado.clearParameters();
            // Any caseId of 0 or below, such as -1, falls back to the current user's current case.
            ado.AddInputParameter<int>("inCaseId", caseId > 0 ? caseId : PRIVARA.Common.CurrentUserClass.Instance.CurrentCaseId);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "cases.loadRefLines";

            try
            {
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    weOpened = true;
                }
                ado.ExecuteReader();
                // Must run after ExecuteReader and before Read, since ordinals come from the open
                // result; they are stored statically, so all instances share the last values read.
                PrimeOrdinals();
               
                // Nothing here clears RefLines before reading; call Clear first to reload rather
                // than add.
                while (ado.Read())
                {
                    struc = FillStructure();
                    RefLines.AddFromRead(struc);
                }
            }
            catch (Exception ex)
            {
                // Only the original message text is kept; the original exception is not attached
                // as inner exception.
                throw new Exception("Unable to load Case Reference Lines.  Server Error -> " + ex.Message);
            }
            finally
            {
                // Closes only a connection this call opened, and skips the close if it is already
                // closed.
                if (weOpened && ado.State != ConnectionState.Closed) { ado.closeConnection(); }
            }           
        }

        /// <summary>
        /// Builds a line from the current reader row using ordinals primed by PrimeOrdinals; the
        /// integer columns are cast straight to the enums.
        /// </summary>
        private CaseReferenceLine FillStructure()
        {
            CaseReferenceLine struc = new CaseReferenceLine();

            struc.caseId = ado.GetInt32(ReferenceLinesConst.CaseIdPos);
            struc.LineType = (PRIVARA.Common.ReferenceLineType)( ado.GetInt32(ReferenceLinesConst.LineTypePos)); 
            struc.XAxisType = (PRIVARA.Common.RTXAxisStyleEnum)(ado.GetInt32(ReferenceLinesConst.XAxisTypePos)); 
            struc.DrawLineIndicator = ado.GetBoolean(ReferenceLinesConst.DrawLineIndicatorPos);
            struc.IsVisible = ado.GetBoolean(ReferenceLinesConst.IsVisiablePos);
            fillXVValues(struc);
            return struc;
        }

        /// <summary>
        /// Each line read gets exactly two values per list: XValues holds left then right, and
        /// YValues holds bottom then top.
        /// </summary>
        private void fillXVValues(CaseReferenceLine struc)
        {
            struc.XValues.Add(ado.GetDouble(ReferenceLinesConst.leftValuePos));
            struc.XValues.Add(ado.GetDouble(ReferenceLinesConst.rightValuePos));
            struc.YValues.Add(ado.GetDouble(ReferenceLinesConst.bottomValuePos));
            struc.YValues.Add(ado.GetDouble(ReferenceLinesConst.topValuePos));        
        }

        private void PrimeOrdinals()
        {
            ReferenceLinesConst.CaseIdPos = ado.GetOrdinal("CaseId");
            ReferenceLinesConst.LineTypePos = ado.GetOrdinal("LineType");
            ReferenceLinesConst.XAxisTypePos = ado.GetOrdinal("XAxisType");
            ReferenceLinesConst.DrawLineIndicatorPos = ado.GetOrdinal("DrawLineIndicator");
            ReferenceLinesConst.IsVisiablePos = ado.GetOrdinal("IsVisiable");
            ReferenceLinesConst.leftValuePos = ado.GetOrdinal("leftValue");
            ReferenceLinesConst.rightValuePos = ado.GetOrdinal("rightValue");
            ReferenceLinesConst.bottomValuePos = ado.GetOrdinal("bottomValue");
            ReferenceLinesConst.topValuePos = ado.GetOrdinal("topValue");

        }
        /// <summary>
        /// CreateDataTables must come first because both DeleteLines and fillDataTables write into
        /// refTable. Deletions are sent before the upsert. If no line is non-Clean, the method
        /// returns after the deletions without any upsert call.
        /// </summary>
        public void writeCaseReferenceLines()
        {
            Boolean weOpened = false;

            CreateDataTables();
            DeleteLines(); // delete the list of deleted reference lines
            if (fillDataTables() == false) { return; }
                        
            setupUpdate();
            try
            {
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    weOpened = true;
                }
                // No transaction wraps the delete and upsert calls, so deletions already sent stay
                // done if this call fails.
                ado.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to update Case Reference lines.",ex);
            }
            finally
            {
                if (weOpened && ado.State != ConnectionState.Closed) { ado.closeConnection(); }
            }            
        }

        /// <summary>
        /// The x and y tables share one table type and differ only by parameter name.
        /// </summary>
        private void setupUpdate()
        {
            ado.clearParameters();
            ado.AddTableParameterByType("@inTable", "Cases.ReferenceLineType", refTable);
            ado.AddTableParameterByType("@inXvalTable", "Cases.ReferenceLineValuesType", xValueTable);
            ado.AddTableParameterByType("@inYvalTable", "Cases.ReferenceLineValuesType", yValueTable);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "Cases.upsert_refLine";
        }

        /// <summary>
        /// Makes no call when there is nothing to delete. Clearing refTable after success leaves it
        /// empty for fillDataTables.
        /// </summary>
        private void DeleteLines()
        {
            Boolean weOpened = false;

            if (FillDeleteLines() == false) { return; }
          
            ado.clearParameters();
            ado.AddTableParameterByType("@inTable", "Cases.ReferenceLineType", refTable);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "cases.deleteReferenceLines";

            try
            {
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    weOpened = true;
                }
                ado.ExecuteNonQuery();
                refTable.Rows.Clear();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to delete Case Reference Lines.",ex);
            }
            finally
            {
                if (weOpened && ado.State != ConnectionState.Closed) { ado.closeConnection(); }
            }           
        }
        /// <summary>
        /// Collects deletions from two places. Entries in RefLines.DeletedList are sent with both
        /// flags zeroed, and entries in RefLines marked Delete are sent and removed from RefLines.
        /// DeletedList is emptied here, before the delete call runs. Returns true only when at
        /// least one row was queued.
        /// </summary>
        private Boolean FillDeleteLines()
        {
            Boolean wiBch = false;            
            
            for (int i = 0; i < this.RefLines.DeletedList.Count; i++)
            {
                AddDataRow(this.RefLines.DeletedList[i], true);
            }                 
            // Walks backwards so RemoveAt does not skip the entry that moves into a removed slot.
            for (int i = this.RefLines.Count - 1; i >= 0; i--)
            {                
                if (this.RefLines[i].Status == PRIVARA.Common.RecordStatus.Delete)
                {                    
                    AddDataRow(this.RefLines[i]);
                    this.RefLines.RemoveAt(i);
                }
            }
            RefLines.DeletedList.Clear();

            if (refTable.Rows.Count > 0) { wiBch = true; }
            return wiBch;
        }
        /// <summary>
        /// Each non-Clean line adds one refTable row and up to one row in each value table. Nothing
        /// in this class sets statuses back to Clean after the write.
        /// </summary>
        private Boolean fillDataTables()
        {
            Boolean wiBch = false;

            for (int i = 0; i < this.RefLines.Count; i++)
            {
                if (this.RefLines[i].Status != PRIVARA.Common.RecordStatus.Clean)
                {                    
                    AddDataRow(this.RefLines[i]);
                    fillValueTable(xValueTable, this.RefLines[i], this.RefLines[i].XValues);
                    fillValueTable(yValueTable, this.RefLines[i], this.RefLines[i].YValues);                   
                }
            }
            if (refTable.Rows.Count > 0) { wiBch = true; }
            return wiBch;
        }

        /// <summary>
        /// Fills refTable columns by the position fields; with deleteList set, both flags are
        /// written as 0 instead of the line's values.
        /// </summary>
        private void AddDataRow(CaseReferenceLine struc, Boolean deleteList = false)    // struc is CaseReferenceLine  Uses class scope  refTable
        {
            DataRow dr = this.refTable.NewRow();
            dr[CaseReferenceLines.caseIdPos] = struc.caseId;
            dr[CaseReferenceLines.LineTypePos] = struc.LineType;
            dr[CaseReferenceLines.XAxisTypePos] = struc.XAxisType;
            if (deleteList == true)
            {
                dr[CaseReferenceLines.DrawLineIndicatorPos] = 0;
                dr[CaseReferenceLines.IsVisiblePos] = 0;
            }
            else
            {
                dr[CaseReferenceLines.DrawLineIndicatorPos] = struc.DrawLineIndicator;
                dr[CaseReferenceLines.IsVisiblePos] = struc.IsVisible;
            }

            this.refTable.Rows.Add(dr);
        }
        /// <summary>
        /// An empty list adds no row. Otherwise the first two items fill the two value columns, so
        /// a list with one item fails at values[1], and items past the second are not sent.
        /// </summary>
        private void fillValueTable(DataTable dt, CaseReferenceLine struc, List<double> values)
        {
            if (values.Count <= 0) { return; }

            DataRow dr = dt.NewRow();
            dr[0] = struc.caseId;
            dr[1] = struc.LineType;
            dr[2] = struc.XAxisType;
            dr[3] = values[0];
            dr[4] = values[1];     
            dt.Rows.Add(dr);
        }
        
        /// <summary>
        /// Creates each table on first use, otherwise only clears its rows, so the schemas are
        /// built once per instance.
        /// </summary>
        private void CreateDataTables()
        {
            if (refTable == null)
            {
                refTable = makeRefTable();
            }else { refTable.Rows.Clear(); }

            if (xValueTable == null)
            {
                xValueTable = makeValueTable();
            }
            else { xValueTable.Rows.Clear(); }

            if (yValueTable == null)
            {
                yValueTable = makeValueTable(); 
            }
            else { yValueTable.Rows.Clear(); }
        }

        /// <summary>
        /// Column order must match caseIdPos through IsVisiblePos.
        /// </summary>
        private DataTable makeRefTable()
        {
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);

            dc = new DataColumn("LineType", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);

            dc = new DataColumn("xAxisType", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);

            dc = new DataColumn("DrawLineIndicator", System.Type.GetType("System.Boolean"));
            dt.Columns.Add(dc);

            dc = new DataColumn("IsVisible", System.Type.GetType("System.Boolean"));
            dt.Columns.Add(dc);

            return dt;
        }
        /// <summary>
        /// Used for both x and y values; for y rows, leftValue holds bottom and RightValue holds
        /// top.
        /// </summary>
        private DataTable makeValueTable()  // x,y
        {
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);

            dc = new DataColumn("LineType", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);

            dc = new DataColumn("xAxisType", System.Type.GetType("System.Int32"));
            dt.Columns.Add(dc);

            dc = new DataColumn("leftValue", System.Type.GetType("System.Double"));
            dt.Columns.Add(dc);

            dc = new DataColumn("RightValue", System.Type.GetType("System.Double"));
            dt.Columns.Add(dc);

            return dt;
        }
    }
    
}
