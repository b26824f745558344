/*
 * Writes an ownership grid edit back to the database. SetData stores the edited DataTable, and
 * WriteTheData first calls StringsToLinkDates. It then removes every row of any case flagged with
 * an invalid link date. The remaining rows are copied into a work table named after the grid, and
 * the per-product columns are split into a second work table of adjustment rows. Both tables are
 * bulk inserted and passed to the gridEdit.processCaseOwnerShip stored procedure, then dropped in
 * a finally block. Column positions used for adjustments are held in static fields that each call
 * resets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

using PRIVARA.PhdSql.Tables.Base;

using PRIVARA.Common;
using PRIVARA.GlobalEditor;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.GridEditor {
  public class GridOwnershipData : GridEditSetCl {

    WorkTableCl userTable;
    WorkTableCl adjustmentTable;

    int scenId;
    int userId;

    List<int> deleteCases;
    
    /// <summary>
    /// Positions of key columns in DataForEdit, set in createAdjustmentTable and read in
    /// fillAdjustmentTable. Being static, they are shared by every instance.
    /// </summary>
    static int caseIdPos;
    static int qualifierIdPos;
    static int origOwnerIdPos;
    static int reversionPos;
    static int sequencePos;

    public GridOwnershipData(Guid g)
          : base(g) {
    }

    /// <summary>
    /// The write runs synchronously before UpdateComplete is raised. If WriteTheData throws, the
    /// exception propagates and UpdateComplete is not raised.
    /// </summary>
    public override void SetData(int projectId, int scenId, int userId, DataTable gridTable) {
      DataForEdit = gridTable;
      this.userId = userId;
      this.scenId = scenId;

      base.SetData(projectId, scenId, userId,gridTable);

      WriteTheData();

      // The completion arguments carry no result and, as their Error, a new Exception with an
      // empty message.
      RunWorkerCompletedEventArgs eventArgs = new RunWorkerCompletedEventArgs(null, new Exception(""), false);
      UpdateComplete(this, eventArgs);

    }

    protected override void WriteTheData() {

      // Names are made unique per grid by appending the Guid without dashes, so
      // glbEdit.CaseOwnership is followed by 32 hex digits.
      String gridOwnerTableSpec = "glbEdit.CaseOwnership" + base.GridGuid.ToString().Replace("-", "");
      String gridAdjTableSpec = "glbEdit.Adjustments" + base.GridGuid.ToString().Replace("-", "");
      
      try {
        StringsToLinkDates(GridOptions.Ownership);

        // When validation returns false, no work table is created and nothing is written.
        if (validateOwnersdhip()) {
          CreateUserTable(gridOwnerTableSpec);
          createAdjustmentTable(gridAdjTableSpec);

          BulkInsertEdit(gridOwnerTableSpec, gridAdjTableSpec);

          MergeGridData(gridOwnerTableSpec, gridAdjTableSpec);
          
        }

      } catch (Exception ex) {
        throw new Exception("Update Failed ", ex);
      } finally {
        // The null-conditional calls cover a failure that happened before a work table was
        // created.
        userTable?.DropTable();
        adjustmentTable?.DropTable();
      }
    }

    private void MergeGridData(String gridUserTableName, String gridAdjTableName) {
      ado.clearParameters();
      ado.AddInputParameter("inTableName", gridUserTableName);
      // An empty name is passed when there are no adjustment rows, matching BulkInsertEdit, which
      // then skips that table.
      if(adjustmentTable.workTable.Rows.Count > 0)
          ado.AddInputParameter("inAdjTableName", gridAdjTableName);
      else
          ado.AddInputParameter("inAdjTableName", "");
      ado.AddInputParameter("inScenId", scenId);
      // The qualifier and user ids come from the current user singleton, not from the userId given
      // to SetData.
      ado.AddInputParameter("currentQualifierId", CurrentUserClass.Instance.OwnershipQualifierId);
      ado.AddInputParameter("inuserId", CurrentUserClass.Instance.CurrentUserId);
      ado.AddInputParameter("inAppId", TableIdCl.AppId);

      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "gridEdit.processCaseOwnerShip";
      ado.openConnection();

      ado.ExecuteNonQuery();
      ado.closeConnection();
    }

    private void createAdjustmentTable(string gridAdjTableName) {
      // this code is based on the assumption that the DataTable is correct when it is called.
      int firstNum = DataForEdit.Columns.IndexOf("isLinked") + 1;
      int lastNum = DataForEdit.Columns.IndexOf("RecordStatus");

      adjustmentTable = new WorkTableCl(gridAdjTableName);
      // Product columns sit between isLinked and RecordStatus. If the two are adjacent, there are
      // none: the table is returned with no columns or rows, so it is neither inserted nor named
      // to the procedure.
      if (firstNum == lastNum) return;
      // Makes lastNum the last product column. For example, isLinked at 10 and RecordStatus at 19
      // give 11 to 18: eight columns, or two products.
      lastNum--;
      caseIdPos = DataForEdit.Columns.IndexOf("Case Id");
      qualifierIdPos = DataForEdit.Columns.IndexOf("Qualifier Id");
      origOwnerIdPos = DataForEdit.Columns.IndexOf("Ownership Id");
      reversionPos = DataForEdit.Columns.IndexOf("Reversion type");
      sequencePos = DataForEdit.Columns.IndexOf("sequence");

      adjustmentTable.AddColumn("CaseId", "int", false);
      adjustmentTable.AddColumn("QualifierId", "int", false);
      adjustmentTable.AddColumn("origOwnerId", "int", false);
      adjustmentTable.AddColumn("reversionType", "char", 60, false);
      adjustmentTable.AddColumn("sequence", "int", false);
      adjustmentTable.AddColumn("newOwnerId", "int", false);      
      adjustmentTable.AddColumn("product", "char", 60, false);
      adjustmentTable.AddColumn("wi", "float", false);
      adjustmentTable.AddColumn("ri", "float", false);
      adjustmentTable.AddColumn("nri", "float", false);
      adjustmentTable.AddColumn("orri", "float", false);
      adjustmentTable.AddColumn("AdjRecordStatus", "int", false);
      adjustmentTable.AddColumn("SysId", "int", true);

      // SysId is the primary key; fillAdjustmentTable never fills it, and it also leaves column 5,
      // newOwnerId, unset.
      adjustmentTable.AddPkColumn("SysId", "");
      adjustmentTable.CreateTable();

      fillAdjustmentTable(firstNum, lastNum);
    }

    private void fillAdjustmentTable(int firstProd, int lastProd) {

      // this is based on the assumption that fields will be a multiple of four - the number of detail fields.
      int statusPos = DataForEdit.Columns.IndexOf("AdjRecordStatus");
      DataRow workRow;
      string[] workCol;
      int prodIndx;
      // Integer division: columns 11 to 18 give (18 - 11 + 1) / 4 = 2 blocks. Columns beyond a
      // whole multiple of four are skipped.
      int blockSz = (lastProd - firstProd + 1) / 4;
      double wi, ri, nri, orri;

      // rows
      for (int rw = 0; rw < DataForEdit.Rows.Count; rw++) {
        prodIndx = firstProd;

        // products
        for (int ptr = 0; ptr < blockSz; ptr++) {
          wi = DataForEdit.Rows[rw].Field<double>(prodIndx);
          ri = DataForEdit.Rows[rw].Field<double>(prodIndx + 1);
          nri = DataForEdit.Rows[rw].Field<double>(prodIndx + 2);
          orri = DataForEdit.Rows[rw].Field<double>(prodIndx + 3);

          // An adjustment row is written only for a product with at least one nonzero value among
          // its four figures.
          if (wi != 0.0 || ri != 0.0 || nri != 0.0 || orri != 0.0) {
            workRow = adjustmentTable.NewDtRow();
            workRow[0] = DataForEdit.Rows[rw].Field<Int32>(caseIdPos);
            workRow[1] = DataForEdit.Rows[rw].Field<Int32>(qualifierIdPos);
            workRow[2] = DataForEdit.Rows[rw].Field<Int32>(origOwnerIdPos);
            workRow[3] = DataForEdit.Rows[rw].Field<String>(reversionPos);
            workRow[4] = DataForEdit.Rows[rw].Field<Int32>(sequencePos);
            // The product name is the first space-separated word of the block's first column name,
            // so a column named "Gas WI" gives "Gas".
            workCol = DataForEdit.Columns[prodIndx].ColumnName.Split(' ');
            workRow[6] = workCol[0];
            workRow[7] = wi;
            workRow[8] = ri;
            workRow[9] = nri;
            workRow[10] = orri;
            workRow[11] = DataForEdit.Rows[rw].Field<Int32>(statusPos);
            adjustmentTable.workTable.Rows.Add(workRow);
          }
          prodIndx = prodIndx + 4;
        }
      }
    }

    private void CreateUserTable(string gridUserTableName) {
      
      userTable = new WorkTableCl(ado, gridUserTableName);
      DataColumnCollection origTableColumns = DataForEdit.Columns;

      for (int cIdx = 0; cIdx < origTableColumns.Count; cIdx++) {
        // Each source column becomes a SQL column chosen by its .NET type, bracketed so names may
        // contain spaces. The DefaultValue set on DataForEdit applies only to rows added to it
        // later.
        switch (origTableColumns[cIdx].DataType.ToString()) {
          case ("System.Int32"):
            userTable.AddColumn("[" + origTableColumns[cIdx].ColumnName.Trim() + "]", "int", false);
            origTableColumns[cIdx].DefaultValue = 0;
            break;

          case ("System.Int16"):
            userTable.AddColumn("[" + origTableColumns[cIdx].ColumnName.Trim() + "]", "smallint", false);
            origTableColumns[cIdx].DefaultValue = 0;
            break;

          case ("System.String"):
            userTable.AddNullableColumn("[" + origTableColumns[cIdx].ColumnName.Trim() + "]", "nchar", 60);
            break;

          case ("System.Double"):
            userTable.AddNullableColumn("[" + origTableColumns[cIdx].ColumnName.Trim() + "]", "float");
            origTableColumns[cIdx].DefaultValue = 0.0;
            break;

          case ("System.Boolean"):
            // Booleans are stored as five-character text.
            userTable.AddColumn("[" + origTableColumns[cIdx].ColumnName.Trim() + "]", "nchar", 5, false);
            origTableColumns[cIdx].DefaultValue = false;
            break;

          default:
            // A column of any other type becomes one named "[no good]".
            userTable.AddColumn("[no good]", "nchar", 5, false);
            origTableColumns[cIdx].DefaultValue = false;
            break;
        }
      }

      // SysId is appended after all grid columns and made the primary key.
      userTable.AddColumn("SysId", "int", true);
      userTable.AddPkColumn("SysId", "");
      userTable.CreateTable();

    }

    private void BulkInsertEdit(string gridUserTableName, string gridAdjTableName) {

      // All of DataForEdit goes into the user work table, after rows of invalid cases were
      // removed.
      ado.bulkInsert(gridUserTableName, DataForEdit, false);

      if(adjustmentTable.workTable.Rows.Count > 0)
        ado.bulkInsert(gridAdjTableName, adjustmentTable.workTable, false);

    }

    private bool validateOwnersdhip() {
      bool validReversions = false;
      bool allGood = true;
      int caseId;
      int lastCase = -1;
      deleteCases = new List<int>();

      // outer loop takes a single case.
      for (int rw = 0; rw <  DataForEdit.Rows.Count; rw++) {
        
        // Column 0 is read as the case id. A case's rows are checked together whenever its id
        // differs from the previous row's.
        caseId = DataForEdit.Rows[rw].Field<Int32>(0);
        
        if (caseId != lastCase) {
          DataRow[] caseGrp = DataForEdit.Select("[Case ID] = " + caseId.ToString());
          // True once any case passes; a failing case is removed below and the others are still saved.
          validReversions |= checkLinkDates(caseGrp);
          lastCase = caseId;
        }
        
      }

      // Rows are deleted back to front, and AcceptChanges then removes them from DataForEdit so
      // they are not bulk inserted.
      if (deleteCases.Count > 0) {
        for (int rt = 0; rt < deleteCases.Count; rt++) {
          DataRow[] caseGrp = DataForEdit.Select("[Case ID] = " + deleteCases[rt].ToString());
          for (int rw = caseGrp.Length - 1; rw >= 0; rw--) {
            caseGrp[rw].Delete();
          }
        }
        DataForEdit.AcceptChanges();
      }

      // False only when no case passed. That includes an empty grid, where the loop never runs.
      if (!validReversions) {
        allGood = false;
      }

      return allGood;
    }

    void AddDeleteCase(int caseId) {
      // Keeps deleteCases sorted and free of duplicates. With [3, 7], adding 5 gets -2 from
      // BinarySearch; ~(-2) is 1, giving [3, 5, 7]. Adding 7 again finds it and does nothing.
      int idx = deleteCases.BinarySearch(caseId);
      if (idx < 0) {
        idx = ~idx;
        deleteCases.Insert(idx, caseId);
      }
    }

    private bool checkLinkDates(DataRow[] rows) {
      bool isValid = true;
      int initRevCount = 0;
      int ivPos = DataForEdit.Columns.IndexOf("ld_inValid");
      int linkPos = DataForEdit.Columns.IndexOf("LinkDateStr");

      for (int rw = 0; rw < rows.Length; rw++) {
        // One row with ld_inValid equal to 1 fails the whole case. Each such row logs its own
        // error, and the case id from the group's first row is queued for deletion.
        if (rows[rw].Field<int>(ivPos) == 1) {
          string linkDate = rows[rw].Field<string>(linkPos);
          AddErrorLog("The link date entered, " + linkDate.Trim() + ", for the case is not valid, edits for this case will be ignored.", rows[rw].Field<int>(0));
          AddDeleteCase(rows[0].Field<int>(0));
          isValid = false;
        }
      }

      if (initRevCount > 1) {
        AddErrorLog("A Case may have only one initial Reversion, edits for this case will be ignored.", rows[0].Field<int>(0));
        AddDeleteCase(rows[0].Field<int>(0));
        isValid = false;
      }

      return isValid;
    }
  }
}
