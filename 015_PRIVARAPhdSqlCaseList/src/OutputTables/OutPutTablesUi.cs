/*
 * Keeps an editable in-memory copy of report output tables and their columns in two DataTables,
 * Blinds and Columns, and writes changes back through stored procedures. LoadOutputTables fills
 * Blinds first with the procedure named in select slot 0, then fills Columns after SetupLoadCases
 * switches the command. AddHeaderTable and AddColumn stamp new rows Insert, and the Mark methods
 * restamp existing rows. setAll then sends each non-clean Blinds row to Upsert_OutputTables with
 * its status as the row action, and passes the whole Columns table in one call. Both tables are
 * read through hard-coded column positions held in fields that are set while the tables are built.
 */
using System;
using System.Data;
using System.Text;
using System.Globalization;

using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.PhdSql.CaseList.OutputTables {
  public class OutPutTablesUi : GroupHeadersCl {
    private const int NumberGroupSelects = 1; 
    /// <summary>
    /// Index of outAutoId among the parameters SetupParameters adds: inOutputTablesId 0, inLabel 1,
    /// inProtection 2, inUserId 3, outAutoId 4. A parameter inserted before outAutoId must move
    /// this value.
    /// </summary>
    private const int OutAutoIdPos = 4;
    
    /// <summary>
    /// These column positions are set in MakeTables and MakeCaseTable and must match the order in
    /// which columns are added there.
    /// </summary>
    private int OutputTablesIdPos;
    private int OutputTableLabelPos;
    private int BlindStatusPos;
    private int UserIdPos;
    private int ProtectionPos;
    private int CaseOutputTablesIdPos;
    private int CaseStatusPos;
    /// <summary>
    /// Serializes LoadOutputTables on one instance, since loads share phdAdo's parameters and both
    /// tables.
    /// </summary>
    private object lockObj;
    /// <summary>
    /// Returns the table itself, not a copy, so row edits made through these properties are what
    /// setAll later writes.
    /// </summary>
    public DataTable RptGroupBlindTable { get { return this.BlindDt; } }
    public DataTable RptColumnsTable { get { return this.CasesDt; } }

    public OutPutTablesUi () {
      this.FillGroupSelects (NumberGroupSelects);
      this.MakeTables ();
      this.lockObj = new object ();
    }

    private int AddGroupRow(DataRow dr) {
      int outTablesId;
      try {
        // SetupParameters sends id -1 and places outAutoId at index 4, the position OutAutoIdPos
        // gives for reading back the new key.
        this.SetupParameters(dr);
        outTablesId = this.UpdateReportGroupTable("PhdReports.rptMeta.Upsert_OutputTables", CommandType.StoredProcedure, OutAutoIdPos);
        // A key of 0 or less means no row was created, so the local row is deleted rather than
        // left holding its temporary id.
        if (outTablesId > 0) {
          dr.SetField<int>(this.OutputTablesIdPos, outTablesId);
        }
        else { 
          dr.Delete(); 
        }
      }
      catch (Exception e) {
        throw new Exception(e.Message);
      }

      return outTablesId;
    }


    private void EditGroupRow(DataRow dr) {
      this.SetupParameters(dr);
      this.UpdateReportGroupTable("phdReports.rptMeta.Upsert_OutputTables", CommandType.StoredProcedure, -1);
    }

    private void DeleteGroupRow(DataRow dr) {
      // New rows count down -1, -2, …, so an id of 0 or below marks a row that was never saved and
      // has no database row to remove.
      if (dr.Field<int>(0) <= 0) { return; }
      phdAdo.clearParameters();
      phdAdo.AddInputParameter("inOutputTablesId", dr.Field<int>(0));
      string sqlStr = "delete from phdReports.rptMeta.OutputTables " +
                      "where (OutputTablesId = @inOutputTablesId);";
      this.UpdateReportGroupTable(sqlStr, CommandType.Text, -1);
    }

    private void SetupParameters(DataRow dr) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter("inOutputTablesId", -1);
      phdAdo.AddInputParameter("inLabel", dr.Field<string>(this.OutputTableLabelPos));
      int protection = dr.Field<int>(this.ProtectionPos);
      phdAdo.AddInputParameter("inProtection", protection);
      // Protection All sends user id 0; any other level ties the row to the current user.
      if (protection == (int)ProtectionLevels.All) {
        phdAdo.AddInputParameter("inUserId", 0);
      }
      else {
        phdAdo.AddInputParameter("inUserId", currentUser.CurrentUserId);
      }

      phdAdo.AddOutputParameter<int>("outAutoId");

    }

    private int UpdateReportGroupTable(string spName, CommandType cmdType, int outPos) {
      int keyId = 0;

      try {

        this.phdAdo.openConnection();
        // With an output position the call returns the key read from that parameter. With -1 the
        // text runs as plain command text and 0 is returned.
        if (outPos > -1) {
          keyId = this.phdAdo.ExecuteNonQueryOut(spName, cmdType, outPos);
        } else {
          this.phdAdo.CmdType = CommandType.Text;
          this.phdAdo.CmdText = spName;
          phdAdo.ExecuteNonQuery();

        }
      } catch (Exception e) {
        throw new Exception("Unable to update Report Groups.", e);
      } finally {
          if (this.phdAdo.State != ConnectionState.Closed) 
            this.phdAdo.closeConnection();
      }
      return keyId;
    }


    public void LoadOutputTables() { 
      lock (this.lockObj) {
        this.LoadHeaders ();
      }
    }

    public override void SetupLoadCases() {
      // Parameters are not cleared here, so when called from LoadHeaders the command carries both
      // inUserId and inDbLabel.
      string dbLabel = phdSqlDalCl.GetDefaultConnStr().DataBaseLabel;
      this.phdAdo.CmdType = CommandType.StoredProcedure;
      this.phdAdo.AddInputParameter("inDbLabel", dbLabel);
      this.phdAdo.CmdText = "PhdReports.rptMeta.LoadOutputCols";
    }
    
    protected override void MakeTables() {
      this.BlindDt = new DataTable("Blinds");

      // Counting down from -1 gives unsaved rows ids -1, -2, … that stay apart from the positive
      // keys the save paths accept.
      DataColumn dc = new DataColumn("OutputTablesId", System.Type.GetType("System.Int32"));
      dc.AutoIncrement = true;
      dc.AutoIncrementSeed = -1;
      dc.AutoIncrementStep = -1;
      
      this.BlindDt.Columns.Add(dc);
      // Positions follow the Add order: OutputTablesId 0, Label 1, DoNotDelete 2 (no field),
      // UserId 3, Protection 4, Status 5.
      this.OutputTablesIdPos = 0;

      dc = new DataColumn("Label", System.Type.GetType("System.String"));
      this.BlindDt.Columns.Add(dc);
      this.OutputTableLabelPos = 1;

      dc = new DataColumn("DoNotDelete", System.Type.GetType("System.Boolean"));
      dc.DefaultValue = false;
      this.BlindDt.Columns.Add(dc);

      dc = new DataColumn("UserId", System.Type.GetType("System.Int32"));
      dc.DefaultValue = 0;
      this.BlindDt.Columns.Add(dc);
      this.UserIdPos = 3;

      dc = new DataColumn("Protection", System.Type.GetType("System.Int32"));
      dc.DefaultValue = (int)ProtectionLevels.Private;
      this.BlindDt.Columns.Add(dc);
      this.ProtectionPos = 4;

      dc = new DataColumn("Status", System.Type.GetType("System.Int32"));
      dc.DefaultValue = (int)RecordStatus.Clean;
      this.BlindDt.Columns.Add(dc);
      this.BlindStatusPos = 5;

      this.MakeCaseTable();

      this.BuildDataSet();
    }

    private void MakeCaseTable() {
      // Add order: OutputTablesId 0, OutputColsId 1, StreamLabel 2, ProductLabel 3, ColumnOrder 4,
      // ColumnLabel 5, InterestType 6, Protection 7, RunningTotal 8, Status 9, Interest Type 10.
      // CaseOutputTablesIdPos and CaseStatusPos depend on this order.
      this.CasesDt = new DataTable("Columns");

      DataColumn dc = new DataColumn("OutputTablesId", System.Type.GetType("System.Int32"));
      dc.AutoIncrement = true;
      dc.AutoIncrementSeed = -1;
      dc.AutoIncrementStep = -1;
      this.CasesDt.Columns.Add(dc);

      dc = new DataColumn("OutputColsId", System.Type.GetType("System.Int32"));
      dc.AutoIncrement = true;
      dc.AutoIncrementSeed = -1;
      dc.AutoIncrementStep = -1;
      this.CasesDt.Columns.Add(dc);

      dc = new DataColumn("StreamLabel", System.Type.GetType("System.String"));
      dc.MaxLength = 60; 
      dc.DefaultValue = "Missing";
      this.CasesDt.Columns.Add(dc);

      dc = new DataColumn("ProductLabel", System.Type.GetType("System.String"));
      dc.MaxLength = 60;
      dc.DefaultValue = "Missing";
      this.CasesDt.Columns.Add(dc);

      dc = new DataColumn("ColumnOrder", System.Type.GetType("System.Int32"));
      dc.DefaultValue = 0;
      this.CasesDt.Columns.Add(dc);

      dc = new DataColumn("ColumnLabel", System.Type.GetType("System.String"));
      dc.MaxLength = 60;
      dc.DefaultValue = string.Empty;
      this.CasesDt.Columns.Add(dc);

      dc = new DataColumn("InterestType", System.Type.GetType("System.Int32"));
      dc.DefaultValue = 0;
      this.CasesDt.Columns.Add(dc);

      dc = new DataColumn("Protection", System.Type.GetType("System.Boolean"));
      dc.DefaultValue = 0;
      this.CasesDt.Columns.Add(dc);

      dc = new DataColumn("RunningTotal", System.Type.GetType("System.Boolean"));
      dc.DefaultValue = false;
      this.CasesDt.Columns.Add(dc);

      dc = new DataColumn("Status", System.Type.GetType("System.Int32"));
      dc.DefaultValue = (int)RecordStatus.Clean;
      this.CasesDt.Columns.Add(dc);
      this.CaseStatusPos = 9;

      dc = new DataColumn("Interest Type", System.Type.GetType("System.String"));
      dc.DefaultValue = string.Empty;
      this.CasesDt.Columns.Add(dc);

      this.CaseOutputTablesIdPos = 0;      
    }

    public DataRow AddHeaderTable() {
      DataRow dr;
      int count;
      string name;

      count = 0;
      dr = this.BlindDt.NewRow();
      // Counts every label that contains New_Table anywhere in it to pick a suffix. With New_Table
      // and New_Table_1 present the count is 2, so the new label is New_Table_2.
      for (int i = 0; i < this.BlindDt.Rows.Count; i++) {
        if (this.BlindDt.Rows[i].Field<string>(OutputTableLabelPos).Contains("New_Table")) { count++; }
      }
      if (count == 0) { 
        name = "New_Table"; 
      }
      else {
        name = "New_Table_" + count.ToString(CultureInfo.InvariantCulture);
      }
      dr.SetField<string>(this.OutputTableLabelPos, name);
      dr.SetField<int>(this.ProtectionPos, (int)ProtectionLevels.Private);
      dr.SetField<int>(this.UserIdPos, currentUser.CurrentUserId);
      // Insert status makes setAll send this row, and its id is already the next negative
      // auto-increment value.
      dr.SetField<int>(BlindStatusPos, (int)RecordStatus.Insert);

      this.BlindDt.Rows.Add(dr);

      return dr;
    }

    public DataRow AddColumn (int outTblId) {      
      DataRow dr = this.CasesDt.NewRow ();
      // The table id is stored as given, so it may be the negative temporary id of an unsaved
      // table.
      dr[this.CaseOutputTablesIdPos] = outTblId;
      dr[this.CaseStatusPos] = (int)RecordStatus.Insert;
      this.CasesDt.Rows.Add (dr);
      return dr;
    }

    public void setAll() {

      this.phdAdo.openConnection();
      int getKey;
      // Insert rows whose write returns a positive key take that key and become Clean. Change and
      // Delete rows are written but keep their status.
      for (int i = 0; i < this.BlindDt.Rows.Count; i++) {
        DataRow dr = this.BlindDt.Rows[i];
        switch ((RecordStatus)dr.Field<int>(this.BlindStatusPos)) {
            case RecordStatus.Clean:
              break;
            case RecordStatus.Insert:
              getKey = this.WriteOutTable(dr);
              if (getKey > 0) {
                dr.SetField<int>(this.OutputTablesIdPos, getKey);
                dr.SetField<int>(this.BlindStatusPos, (int)RecordStatus.Clean);
              }
              break;
            case RecordStatus.Change:
              this.WriteOutTable(dr);
              break;
            case RecordStatus.Delete:
              this.WriteOutTable(dr);
              break;
            default:
              break;
        }
      }
      // Columns are written after the tables, in one call covering every row of the Columns table
      // with its Status value.
      this.writeColumns();
      this.phdAdo.closeConnection();
    }

    private void writeColumns() {
      this.phdAdo.IUD_Table("PhdReports.RptMeta.Upsert_OutputColsUi", "inTable", this.CasesDt, false );
    }

    public void MarkOutTableForUpdate(DataRow dr, RecordStatus stat) {
      dr.SetField<int>(this.BlindStatusPos, (int)stat);
      // Deleting a table also marks each column row with the same OutputTablesId for delete; for
      // id -1 the filter is OutputTablesId = -1. Other statuses leave columns untouched.
      if (stat == RecordStatus.Delete) {
        int outTablesId = dr.Field<int>(this.OutputTablesIdPos);
        DataRow[] colrows = this.CasesDt.Select("OutputTablesId = " + outTablesId.ToString());
        for (int i = 0; i < colrows.Length; i++) {
          this.MarkOutColumnForUpdate(colrows[i], RecordStatus.Delete);
        }
      }
    }

    public void MarkOutColumnForUpdate(DataRow dr, RecordStatus stat) {
      dr.SetField<int>(this.CaseStatusPos, (int)stat);
    }

    


    private int WriteOutTable(DataRow dr) {
      this.phdAdo.clearParameters();
      // Sends the row's current id, which is negative for unsaved rows, and its status as
      // inRowAction. outAutoId is added last, so Count - 1, here 5, is its index.
      this.phdAdo.AddInputParameter("inOutputTablesId", dr.Field<int>(this.OutputTablesIdPos));

      this.phdAdo.AddInputParameter("inLabel", dr.Field<string>(this.OutputTableLabelPos));
      dr.Field<int>(this.ProtectionPos);
      this.phdAdo.AddInputParameter("inProtection", dr.Field<int>(ProtectionPos));

      if (dr.Field<int>(this.ProtectionPos) == (int)ProtectionLevels.All) {
        phdAdo.AddInputParameter("inUserId", 0);
      }
      else {
        phdAdo.AddInputParameter("inUserId", currentUser.CurrentUserId);
      }
      dr.Field<int>(BlindStatusPos);
      this.phdAdo.AddInputParameter("inRowAction", dr.Field<int>(BlindStatusPos));
      this.phdAdo.AddOutputParameter<int>("outAutoId");
      return this.phdAdo.ExecuteNonQueryOut("phdReports.rptMeta.Upsert_OutputTables", CommandType.StoredProcedure, this.phdAdo.Command.Parameters.Count - 1);
    }

    protected override void LoadHeaders() {
      this.phdAdo.clearParameters();
      this.phdAdo.CmdType = CommandType.StoredProcedure;
      this.phdAdo.CmdText = this.grpSelectStatments[0].ToString();
      this.phdAdo.AddInputParameter("inUserId", currentUser.CurrentUserId);
      try {
        this.phdAdo.openConnection();
        this.adapter.Fill(this.BlindDt);

        // SetupLoadCases replaces the command text and type between the two fills, so the second
        // fill loads columns rather than tables.
        this.SetupLoadCases();
        this.adapter.Fill(this.CasesDt);
      } catch (Exception e) {
        throw new Exception("Loading Output Tables failed.", e);
      } finally {
          if (this.phdAdo.State != ConnectionState.Closed) { 
            this.phdAdo.closeConnection(); 
          }
      }
    }
    

    protected override void FillGroupSelects(int numberOfElements) {
      // The argument is ignored: the base always receives 1, and slot 0 is then set to the
      // procedure that loads the tables.
      base.FillGroupSelects(NumberGroupSelects);
      this.grpSelectStatments[0] = new StringBuilder();
      this.grpSelectStatments[0].Append("PhdReports.rptMeta.LoadOutputTables");
    }
  }
}
