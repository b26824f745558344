using System;

using System.Data;
using System.ComponentModel;

using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.GlobalEditor;
using PRIVARA.Common;
using PRIVARA.Constants;

namespace PRIVARA.GridEditor
{
  /// <summary>
  /// Implements the Grid General Info class.
  /// </summary>
  public class GridGenInfo : GridEditSetCl
  {
    /// <summary>
    /// Number of key columns that PrimeDefaults fills at the start of each update row.
    /// </summary>
    private const int defaultCols = 4;
    // Does not include the status record.
    private const int caseGuidPos = 8;
    private const int caseNamePos = 7;
    private int destStatusNdx;
    private int userId;
    private WorkTableCl idCodeUserTable;
    private DataTable IdCodeTable;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="g">Grid guid number.</param>
    public GridGenInfo(Guid g)
      : base(g)
    {
    }
    #region Public methods.
    /// <summary>
    /// Implements the external virtual method. Maps the columns in gridTable to the data expected in the General Info
    /// data update in updGenInfoHeader stored procedure. (projectId, scenId, userId )
    /// </summary>
    /// <param name="projectId"></param>
    /// <param name="scenId"></param>
    /// <param name="userId"></param>
    /// <param name="gridTable"></param>
    public override void SetData(int projectId, int scenId, int userId, DataTable gridTable)
    {
      DataTable updTable;
      RunWorkerCompletedEventArgs rc=null;

      DataForEdit = gridTable;
      this.userId = userId;
      try
      {
        // The update table is built before base.SetData, but the worker set up there is never
        // started; the whole write runs on the calling thread.
        updTable = BuildUpdateTable(projectId, scenId, userId);

        // Sets up the background worker and passes the caseIds to the class.
        base.SetData(projectId, scenId, userId, updTable);

        // Do the idCode stuff here.
        SetDataIdCodes(userId, gridTable);

        // Write the data.
        WriteTheData(updTable);
        // The per-grid work table is dropped on both success and failure so it does not stay in
        // the database.
        idCodeUserTable.DropTable();
      }
      catch (Exception e)
      {
        if (idCodeUserTable != null)
        {
          idCodeUserTable.DropTable();
        }
        UpdateException(e.ExceptionInfo(true));
        // A completion is always raised, even after a failure, so the form is never left waiting.
        // The errors come from the log file.
        rc = new RunWorkerCompletedEventArgs(this, new Exception(""), false);
        UpdateComplete(this, rc);
        return;
      }
      rc = new RunWorkerCompletedEventArgs(this, new Exception(""), false);
      UpdateComplete(this, rc);
    }
    #endregion Public methods.

    #region Private methods.
    /// <summary>
    /// Gets the data out of gridUpdateData
    /// </summary>
    /// <param name="projectId"></param>
    /// <param name="scenId"></param>
    /// <param name="userId"></param>
    /// <returns></returns>
    private DataTable BuildUpdateTable(int projectId, int scenId, int userId)
    {
      DataTable rTable;
      rTable = MakeUpdTable();

      CopyGenInfoData(rTable, projectId, scenId, userId);

      return rTable;
    }
    /// <summary>
    /// Writes the data out.
    /// </summary>
    protected void WriteTheData(DataTable dt)
    {
      try
      {
        ado.openConnection();
        ado.clearParameters();
        ado.AddTableParameterByType("inTable", "GlbEdit.UpdGridCaseType", dt);
        ado.AddInputParameter<Guid>("inAppId", TableIdCl.AppId);

        ado.AddInputParameter<int>("inCurrentQualifierId", CurrentUserClass.Instance.PRMSQualifierId);

        // Add the guid mostly for the bulk insert table.
        ado.AddInputParameter<string>("gridGuid", GridGuid.ToString().Replace("-", ""));
        ado.CmdType = CommandType.StoredProcedure;
        ado.CmdText = "gridEdit.UpdateGenInfo";
        ado.ExecuteNonQuery();

        // The id codes must be bulk inserted after the main update and before
        // UpdateIdCodesFromEditor, which reads this work table.
        ado.bulkInsert("glbEdit.IdCodes" + GridGuid.ToString().Replace("-", ""), IdCodeTable, false);
        ado.clearParameters();
        ado.AddInputParameter<Guid>("inGuid", GridGuid);
        ado.AddInputParameter<int>("inUserId", userId);
        ado.AddInputParameter<Guid>("inAppId", TableIdCl.AppId);
        ado.CmdType = CommandType.StoredProcedure;
        ado.CmdText = "gridEdit.UpdateIdCodesFromEditor";
        ado.ExecuteNonQuery();
      }
      catch (Exception e)
      {
        throw new Exception("General Info. Update failed.", e);
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
        {
          ado.closeConnection();
        }
      }
    }
    public void SetDataIdCodes(int userId, DataTable gridTable)
    {
      DataRow dr = null;
      int j;
      int destCaseNdx;

      // caseId and IdCodeId are the 2 primary keys.
      // with the following fields:
      /*  caseId
          IdCodeId
          IdCodeLabel
          IdCodeType
          StringValue
          DateValue
          DoubleValue
          RecordStatus
      */
      IdCodeTable = CreateIdCodeTable();

      // Id code columns are the ones after "Deep Water" and before "IsLinked". Their column
      // ordinal is used as IdCodeId.
      destCaseNdx = gridTable.Columns.IndexOf("Deep Water") + 1;
      int srceStatusNdx = gridTable.Columns.IndexOf("IsLinked");

      for (int i = 0; i < gridTable.Rows.Count; i++)
      {
        // The rest of the data.
        for (j = destCaseNdx; j < srceStatusNdx; j++)
        {
          dr = IdCodeTable.NewRow();
          dr[0] = gridTable.Rows[i].Field<int>(0);
          dr[1] = j;
          // Spaces become underscores in the label, e.g. "Well Type" becomes "Well_Type".
          dr[2] = gridTable.Columns[j].ColumnName.Trim().Replace(' ', '_');
          dr[3] = 0;

          // Load the data according to the type.
          switch (gridTable.Columns[j].DataType.ToString())
          {
            case "System.String":
              dr[4] = gridTable.Rows[i][j];
              break;
            case "System.Double":
              dr[6] = gridTable.Rows[i][j];
              break;
            case "System.DateTime":
              dr[5] = gridTable.Rows[i][j];
              break;

            // Columns of any other type are sent with all three value fields null.
            default:
              break;
          }
          // Record status is read from the column right after IsLinked.
          dr[7] = gridTable.Rows[i].Field<int>(srceStatusNdx + 1);

          try
          {
            IdCodeTable.Rows.Add(dr);
          }
          catch (Exception e)
          {
            // A duplicate (CaseId, IdCodeId) pair breaks the primary key, so adding that row
            // fails.
            throw new Exception("adding failed.", e);
          }
        }
      }
    }
    /// <summary>
    /// Copies the data into updTable.
    /// </summary>
    /// <param name="dt"></param>
    private void CopyGenInfoData(DataTable dt, int projectId, int scenId, int userId)
    {
      DataRow dr;
      DataRow srcDr;

      int caseColCount = DataForEdit.Columns["Deep Water"].Ordinal;
      int destCaseNdx;
      int srcCaseNdx;
      int srceStatusNdx = DataForEdit.Columns["RecordStatus"].Ordinal;
      int srceCaseName = DataForEdit.Columns["OrigCaseName"].Ordinal;

      // Must be set up right away. The last bit of data in the EditData table.
      destStatusNdx = dt.Columns.Count - 1;
      for (int i = 0; i < DataForEdit.Rows.Count; i++)
      {
        dr = dt.NewRow();
        PrimeDefaults(projectId, scenId, userId, dr);
        srcDr = DataForEdit.Rows[i];

        destCaseNdx = 4;
        srcCaseNdx = 0;
        // Skip the guid column in srce and the casename column in dest.
        for (int j = defaultCols; j <= caseColCount + defaultCols; j++)
        {
          if (j == caseGuidPos)
          {
            srcCaseNdx++;
          }
          else if (j == caseNamePos)
          {
            dr[destCaseNdx] = srcDr[srceCaseName];
            srcCaseNdx++;
            destCaseNdx++;
          }
          else
          {
            dr[destCaseNdx] = srcDr[srcCaseNdx];
            srcCaseNdx++;
            destCaseNdx++;
          }
        }
        dr[destStatusNdx] = srcDr[srceStatusNdx];
        dt.Rows.Add(dr);
      }
    }

    /// <summary>
    /// Creates a table with only the changeable columns.
    /// </summary>
    /// <returns></returns>
    private DataTable MakeUpdTable()
    {
      DataTable dTable = new DataTable();
      DataColumn dc;

      int caseColCount = DataForEdit.Columns["Deep Water"].Ordinal;

      // add the pk for the db.
      dc = new DataColumn("gridGuid", Type.GetType("System.Guid"));
      dTable.Columns.Add(dc);

      dc = new DataColumn("projectId", Type.GetType("System.Int32"));
      dTable.Columns.Add(dc);
      dc = new DataColumn("scenarioId", Type.GetType("System.Int32"));
      dTable.Columns.Add(dc);
      dc = new DataColumn("userId", Type.GetType("System.Int32"));
      dTable.Columns.Add(dc);

      // The rest of the data.
      // Be advised: The order of the columns here determines how they will be handled inside sql. the State column must be in the right
      // place or things go awry.
      int destCaseNdx = DataForEdit.Columns["Deep Water"].Ordinal;
      int guidNdx = DataForEdit.Columns["GUID"].Ordinal;

      for (int i = 0; i <= caseColCount; i++)
      {
        if (i == guidNdx)
        {
          continue;
        }
        dc = new DataColumn();
        dc.ColumnName = DataForEdit.Columns[i].ColumnName;
        dc.DataType = DataForEdit.Columns[i].DataType;
        dTable.Columns.Add(dc);
      }

      dc = new DataColumn("RecordStatus", System.Type.GetType("System.Int32"));
      dTable.Columns.Add(dc);

      // Set this to the end.
      destStatusNdx = dTable.Columns.Count - 1;
      return dTable;
    }
    private DataTable CreateIdCodeTable()
    {
      DataColumn dc;
      DataColumn[] keys = new DataColumn[2];

      DataTable dTable = new DataTable();
      dc = new DataColumn("CaseId", Type.GetType("System.Int32"));
      keys[0] = dc;
      dTable.Columns.Add(dc);
      dc = new DataColumn("IdCodeId", Type.GetType("System.Int32"));
      keys[1] = dc;
      dTable.Columns.Add(dc);
      dc = new DataColumn("IdCodeLabel", Type.GetType("System.String"));
      dTable.Columns.Add(dc);
      dc = new DataColumn("IdCodeType", Type.GetType("System.Int32"));
      dc.DefaultValue = 0;
      dTable.Columns.Add(dc);
      dc = new DataColumn("StringValue", Type.GetType("System.String"));
      dc.AllowDBNull = true;
      dTable.Columns.Add(dc);
      dc = new DataColumn("DateValue", Type.GetType("System.DateTime"));
      dc.AllowDBNull = true;
      dTable.Columns.Add(dc);
      dc = new DataColumn("DoubleValue", Type.GetType("System.Double"));
      dc.AllowDBNull = true;
      dTable.Columns.Add(dc);
      dc = new DataColumn("RecordStatus", System.Type.GetType("System.Int32"));
      dTable.Columns.Add(dc);

      // The key is CaseId plus IdCodeId here, but the work table's key also includes IdCodeLabel.
      dTable.PrimaryKey = keys;

      // create the work table.
      idCodeUserTable = new WorkTableCl("glbEdit.IdCodes" + GridGuid.ToString().Replace("-", ""));
      idCodeUserTable.AddColumn("CaseId", "int", false);
      idCodeUserTable.AddColumn("IdCodeId", "int", false);
      idCodeUserTable.AddColumn("IdCodeLabel", "nchar", 60, false);
      idCodeUserTable.AddNullableColumn("IdCodeType", "int");
      idCodeUserTable.AddRptNullableColumn("StringValue", "nchar", 60);
      idCodeUserTable.AddNullableColumn("DateValue", "DateTime");
      idCodeUserTable.AddNullableColumn("DoubleValue", "float");
      idCodeUserTable.AddColumn("RecordStatus", "int", false);
      idCodeUserTable.AddPkColumn("CaseId", "");
      idCodeUserTable.AddPkColumn("IdCodeId", "");
      idCodeUserTable.AddPkColumn("IdCodeLabel", "");
      idCodeUserTable.CreateTable();
      return dTable;
    }
  }
  #endregion Private methods.
}
