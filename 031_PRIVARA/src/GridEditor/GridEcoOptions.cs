/*
 * Saves economic-option edits from the grid. SetData first reads two header markers, volumeBreak
 * and cutoffBreak, that identify runs of volume-multiplier and cutoff columns. WriteTheData then
 * copies the whole grid into a work table for this grid and extracts per-product multipliers and
 * cutoff values into two more work tables. It bulk-inserts all three and calls a stored procedure
 * that receives their names. The column finders locate the runs by header text, so they depend on
 * the markers being read first. Errors inside WriteTheData go to UpdateException, work tables are
 * dropped in finally, and UpdateComplete is raised afterwards.
 */
using System;
using System.ComponentModel;
using System.Data;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;
using PRIVARA.GlobalEditor;

namespace PRIVARA.GridEditor
{
    public class GridEcoOptions : GridEditSetCl
    {
        private WorkTableCl userTable;
        private int userId;
        private const int GridGuidPos = 0;
        private const int projectIdPos = 1;
        private const int scenIdPos = 2;
        private const int userIdPos = 3;
        private const int defaultCols = 4;
        private const int caseGuidPos = 6;
        /// <summary>
        /// Header marker texts read by readColumnBreakPoints; the column finders and
        /// parseProductLabel match and strip them.
        /// </summary>
        string cutoffBreak;
        string volumeBreak;
        int scenId;
        private SequenceGenerator sg = new SequenceGenerator(-1, -1);
        /// <summary>
        /// Created inside WriteTheData's try block, so its finally uses null-conditional drops in
        /// case an earlier step failed before they existed.
        /// </summary>
        WorkTableCl productMultiplierDt;
        WorkTableCl cutoffTable;

        public GridEcoOptions(Guid g) : base(g)
        {

        }

        /// <summary>
        /// Exceptions from base.SetData or readColumnBreakPoints are not caught here; only failures
        /// inside WriteTheData reach UpdateException.
        /// </summary>
        public override void SetData(int projectId, int scenId, int userId, DataTable gridTable)
        {
            DataForEdit = gridTable;
            this.userId = userId;
            this.scenId = scenId;
            base.SetData(projectId, scenId, userId, gridTable);
            readColumnBreakPoints();
            WriteTheData();
            RunWorkerCompletedEventArgs args = new RunWorkerCompletedEventArgs(null, new Exception(""), false);
            UpdateComplete(this, args);
        }

        protected override void WriteTheData()
        {
            CurrentUserClass user = CurrentUserClass.Instance;
            string gs = GridGuid.ToString().Replace("-", "");
            // The work tables are created before any rows are built, because the extraction
            // methods take their DataRows from the tables' own schemas through NewDtRow.
            try
            {
                CreateUserTable(gs);
                productMultiplierTable(gs);
                cutoffProductTable(gs);
                StringsToLinkDates(GridOptions.EcoOptions); 
                BulkInsertEdit(gs);
                MergeGridData(gs);
            }
            catch (Exception e)
            {
                UpdateException(e.ExceptionInfo(true));
            }
            finally
            {
                userTable.DropTable();
                productMultiplierDt?.DropTable();
                cutoffTable?.DropTable();
            }
        }

        /// <summary>
        /// Cutoff columns come in pairs: a decimal value at j and its Enabled flag as text at j+1,
        /// so the loop steps by two. Only values other than 1.0 produce a row. A start index of 0
        /// means no cutoff run was found, and the table stays empty.
        /// </summary>
        private void cutoffProductTable(string s)
        {
            const int EnabledPosition = 1;
            const int propOffset = 2;
            cutoffTable = createVmCutoffTable("glbEdit.EcoOptionsCutoffProd" + s);
            DataRow dr;

            int cutoffNdx = findCutoffStartIndex();
            if (cutoffNdx > 0)
            {
                int dtEnd = findCutoffEndIndex(cutoffNdx);
                for (int i = 0; i < DataForEdit.Rows.Count; i++)
                {
                    for (int j = cutoffNdx; j <= dtEnd; j += propOffset)
                    {
                        if (DataForEdit.Rows[i].Field<decimal>(j).CompareTo(1.0m) != 0)
                        {
                            dr = cutoffTable.NewDtRow();
                            dr.SetField<int>(0, scenId);
                            dr.SetField<int>(1, DataForEdit.Rows[i].Field<int>(0));
                            dr.SetField<string>(2,
                                parseProductLabel(i, j, cutoffBreak));
                            // The flag is compared with the exact string "True"; any other text,
                            // including "true", stores false.
                            if (DataForEdit.Rows[i].Field<string>(j + EnabledPosition) == "True")
                            {
                                dr.SetField<bool>(3, true);
                            }
                            else
                            {
                                dr.SetField<bool>(3, false);
                            }
                            dr.SetField<decimal>(4, DataForEdit.Rows[i].Field<decimal>(j));
                            cutoffTable.workTable.Rows.Add(dr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each column from the first after "Case &lt;volumeBreak&gt;" up to, but not including,
        /// the first header without volumeBreak is a product multiplier. A row is written for each
        /// case and product whose value differs from 1.0, with Enabled always false.
        /// </summary>
        private void productMultiplierTable(string s)
        {
            productMultiplierDt = createVmCutoffTable("glbEdit.EcoOptionsVolProd" + s);
            DataRow dr;
            int dtStart = findProductMultiStart(); 
            if (dtStart > 0)
            {
                int dtEnd = findProductMultiEnd(dtStart);
                for (int i = 0; i < DataForEdit.Rows.Count; i++)
                {
                    for (int j = dtStart; j < dtEnd; j++)
                    {
                        if (DataForEdit.Rows[i].Field<decimal>(j).CompareTo(1.0m) != 0)
                        {
                            dr = productMultiplierDt.NewDtRow();
                            dr.SetField<int>(0, scenId);
                            dr.SetField<int>(1, DataForEdit.Rows[i].Field<int>(0));
                            dr.SetField<string>(2,
                                parseProductLabel(i, j, volumeBreak));
                            dr.SetField<bool>(3, false);
                            dr.SetField<decimal>(4, DataForEdit.Rows[i].Field<decimal>(j));
                            productMultiplierDt.workTable.Rows.Add(dr);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Removes the marker text from the header and trims the result, so header "Oil X" with
        /// marker "X" gives "Oil". rowIndex is not used.
        /// </summary>
        private string parseProductLabel(int rowIndex, int colIndex, string colType)
        {
            return DataForEdit.Columns[colIndex].ColumnName.Replace(colType, "").Trim().Trim();
        }

        /// <summary>
        /// IndexOf returns -1 when the header is absent, so the result is 0, which callers treat as
        /// not found.
        /// </summary>
        private int findProductMultiStart()
        {
            return DataForEdit.Columns.IndexOf("Case " + volumeBreak) + 1;
        }

        private int findProductMultiEnd(int startNdx)
        {
            int i = startNdx;
            while (DataForEdit.Columns[i].ColumnName.Contains(volumeBreak))
                i++;

            return i;
        }

        /// <summary>
        /// Takes the first column after the multiplier run and returns it only if the column after
        /// that contains cutoffBreak, otherwise 0. Example: with the Case header at 5 and
        /// multipliers at 6 and 7, the run ends at 8; if column 9 contains cutoffBreak, the result
        /// is 8.
        /// </summary>
        private int findCutoffStartIndex()
        {
            int r = findProductMultiStart();
            r = findProductMultiEnd(r);
            r++;
            if (DataForEdit.Columns[r].ColumnName.Contains(cutoffBreak) == false)
            {
                r = 0;
            }
            else
            {
                r--;
            }
            return r;
        }

        /// <summary>
        /// Returns the last index of the unbroken run of headers containing cutoffBreak that starts
        /// at startNdx. If startNdx itself does not match, the result is startNdx - 1, and the
        /// caller's loop does not run.
        /// </summary>
        private int findCutoffEndIndex(int startNdx)
        {
            int i;
            for (i = startNdx; DataForEdit.Columns[i].ColumnName.Contains(cutoffBreak); i++) ;
            return i - 1;
        }


        /// <summary>
        /// The primary key on ScenId, CaseId and product allows one row per scenario, case and
        /// product in each table.
        /// </summary>
        private WorkTableCl createVmCutoffTable(string tName)
        {
            WorkTableCl wt = new WorkTableCl(tName);
            wt.AddColumn("ScenId", "int", false);
            wt.AddColumn("CaseId", "int", false);
            wt.AddColumn("product", "nchar", 60, false);
            wt.AddColumn("Enabled", "bit", false);
            wt.AddColumn("value", "float", false);
            wt.AddPkColumn("ScenId", "");
            wt.AddPkColumn("caseId", "");
            wt.AddPkColumn("product", "");
            wt.CreateTable();
            return wt;
        }

        /// <summary>
        /// The two product table names are passed only when rows were extracted; otherwise an empty
        /// string is sent in their place. The main grid table name is always passed.
        /// </summary>
        private void MergeGridData(string s)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", scenId);
            ado.AddInputParameter<string>("inTableName", "glbEdit.EcoOptions" + s);
            ado.AddInputParameter<Guid>("inAppId", TableIdCl.AppId);
            ado.AddInputParameter<int>("inUserId", userId);
 
            if (productMultiplierDt.workTable.Rows.Count > 0)
            {
                ado.AddInputParameter<string>("inEcoOptionsProdTable", "glbEdit.EcoOptionsVolProd" + s);
            }
            else
            {
                ado.AddInputParameter<string>("inEcoOptionsProdTable", "");
            }
            if (cutoffTable.workTable.Rows.Count > 0)
            {
                ado.AddInputParameter<string>("inEcoOptionsCutoffTable", "glbEdit.EcoOptionsCutoffProd" + s);
            }
            else
            {
                ado.AddInputParameter<string>("inEcoOptionsCutoffTable", "");
            }
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "GridEdit.ProcessEcoOptions";
            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw new Exception("Unable to update Eco Options from Grid Editor.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }

        private void CreateUserTable(string s)
        {
            userTable = new WorkTableCl(ado, "glbEdit.EcoOptions" + s);
            // Each grid column becomes a bracketed work-table column typed from its .NET type.
            // Decimal maps to float, Boolean to five-character text, and any other type is left
            // out. The DefaultValue set on the grid column affects only rows added later.
            DataColumnCollection dcc = DataForEdit.Columns;
            for (int i = 0; i < dcc.Count; i++)
            {
                switch (dcc[i].DataType.ToString())
                {
                    case "System.Int32":
                        userTable.AddColumn("[" + dcc[i].ColumnName.Trim() + "]", "int", false);
                        dcc[i].DefaultValue = 0;
                        break;
                    case "System.String":
                        userTable.AddNullableColumn("[" + dcc[i].ColumnName.Trim() + "]", "nchar", 60);
                        dcc[i].DefaultValue = "";
                        break;
                    case "System.Double":
                        userTable.AddNullableColumn("[" + dcc[i].ColumnName.Trim() + "]", "float");
                        dcc[i].DefaultValue = 0.0;
                        break;
                    case "System.Decimal":
                        userTable.AddNullableColumn("[" + dcc[i].ColumnName.Trim() + "]", "float");
                        dcc[i].DefaultValue = 0.0;
                        break;
                    case "System.Boolean":
                        userTable.AddColumn("[" + dcc[i].ColumnName.Trim() + "]", "nchar", 5, false);
                        dcc[i].DefaultValue = false;
                        break;
                    case "System.DateTime":
                        userTable.AddNullableColumn("[" + dcc[i].ColumnName.Trim() + "]", "Date");
                        break;
                    default:
                        break;
                }
            }
            // SysId is appended after all grid columns and made the primary key.
            userTable.AddColumn("SysId", "int", true);
            userTable.AddPkColumn("SysId", "");
            userTable.CreateTable();
        }

        private void BulkInsertEdit(string s)
        {
            // Each bulk insert is skipped when its source has no rows.
            if (DataForEdit.Rows.Count > 0)
            {
                ado.bulkInsert("glbEdit.EcoOptions" + s, DataForEdit, false);
            }
            if (productMultiplierDt.workTable.Rows.Count > 0)
            {
                ado.bulkInsert("glbEdit.EcoOptionsVolProd" + s, productMultiplierDt.workTable, false);
            }
            if (cutoffTable.workTable.Rows.Count > 0)
            {
                ado.bulkInsert("glbEdit.EcoOptionsCutoffProd" + s, cutoffTable.workTable, false);
            }
        }

        /// <summary>
        /// Takes the first row of the prefix defaults, ordered by both columns. If the query
        /// returns no rows, the markers keep their previous values.
        /// </summary>
        private void readColumnBreakPoints()
        {
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = @"select top(1) eop.VolMultiplier, eop.Cutoff
          from PhdDefaults.defaults.ecoOptionPrefix eop 
          order by eop.VolMultiplier, eop.Cutoff;";

            ado.openConnection();
            ado.ExecuteReader();
            if (ado.Read())
            {
                volumeBreak = ado.GetString(0).Trim();
                cutoffBreak = ado.GetString(1).Trim();
            }
            ado.closeConnection();
        }

    }
}
