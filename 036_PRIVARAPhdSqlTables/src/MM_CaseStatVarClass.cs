/*
 * Loads and saves the rows of the dbo.MM_CaseCashStatVar table through the shared PhdAdoClass
 * data-access object, using one process-wide instance. getAll prepares a text select, opens the
 * connection only if it is closed, and turns each reader row into a struc appended to workList.
 * setAll and setById write back only the records marked Insert or Change, through the
 * dbo.Upsert_MM_CaseCashStatVar stored procedure. For inserts, the new key is taken from the
 * procedure's output parameter. Writes are serialized on lockObj, and the connection is closed
 * afterwards only when the same call opened it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using System.Data;
using PRIVARA.Common;


namespace PRIVARA.PhdSql.Tables {
  public class MM_CaseStatVarClass : phdSqlBaseTable<MM_CaseStatVarStruc> {
    /// <summary>
    /// Built once when the class is first used; the constructor is internal, so outside this
    /// assembly the instance is reached only through MM_CaseStatVarClassInstance.
    /// </summary>
    static readonly MM_CaseStatVarClass instance = new MM_CaseStatVarClass();
    #region IO Properties
    /// <summary>
    /// Shared by setAll and setById, so two threads cannot interleave parameter setup and execution
    /// on the same PhdAdoClass command.
    /// </summary>
    object lockObj;
    public SequenceGenerator seqGenerator;
    #endregion

    #region Constructors
    public static MM_CaseStatVarClass MM_CaseStatVarClassInstance {
      get{
        return instance;
      }
    }
    /// <summary>
    /// setupSqlStatements runs before lockObj is assigned; neither step reads the other's result,
    /// so the order has no effect on them.
    /// </summary>
    internal MM_CaseStatVarClass() {
      setupSqlStatements();
      lockObj = new object();
    }
    #endregion

    #region IPhdSqlTable Interface Methods
    /// <summary>
    /// read the entire dataset
    /// </summary>
    /// <returns> the filled dataset </returns>
    public override phdBaseListCl<MM_CaseStatVarStruc> getAll() {
      bool isOpen = false;

      // The command text is set and the list cleared before the connection opens, so a failure to
      // connect leaves the command prepared and the list empty.
      PrepRead();
      Clear();

      try {
        isOpen = OpenConn();
        ReadRows();
      }
      catch (PhdDbException e) {
        // Only PhdDbException is wrapped here; any other exception type passes through unchanged,
        // and the finally block still closes the connection.
        throw new Exception("Unable to read the dbo.MM_CaseStatVar table.", e);
      }
      finally {
        CloseConn(isOpen);
      }

      return workList;
    }
    public override void setAll() {
      MM_CaseStatVarStruc workStruc = default(MM_CaseStatVarStruc);
      bool isOpen = false;

      lock (lockObj) {
        try {
          isOpen = OpenConn();

          // Records with any status other than Insert or Change, such as Clean or Delete, are
          // skipped and cause no database call.
          for (int i = 0; i < workList.Count; i++) {     // Current has no changes
            workStruc = workList[i];
            switch (workStruc.Status) {
              case RecordStatus.Insert:
                // The procedure's output value becomes the record's key, so a record inserted with
                // a placeholder id carries its database id afterwards.
                workStruc.CorpStaticVariableId = UpsertTable(ref workStruc, PhdAdoClass);
                // Storing workStruc back into slot i keeps the list entry in step with the id and
                // the Clean status set through the ref parameter.
                workList[i] = workStruc;
                break;
              case RecordStatus.Change:
                UpsertTable(ref workStruc, PhdAdoClass);
                workList[i] = workStruc;      // ref not working
                break;
            }
          }
        }
        catch (PhdDbException e) {
          // The error flag is set on the shared data-access object before rethrowing, so code that
          // manages the surrounding transaction can see the failure.
          PhdAdoClass.TransactionError = true;
          throw new PhdDbException(e.Message);
        }
        finally {
          CloseConn(isOpen);
        }
      }
    }
    /// <summary>
    /// Writes one record outside the list and returns it with any new id and a Clean status; a
    /// record that is neither Insert nor Change comes back unchanged.
    /// </summary>
    public MM_CaseStatVarStruc setById(MM_CaseStatVarStruc struc) {
      bool isOpen = false;

      lock (lockObj) {
        try {
          isOpen = OpenConn();
          switch (struc.Status) {
            case RecordStatus.Insert:
              struc.CorpStaticVariableId = UpsertTable(ref struc, this.PhdAdoClass);
              break;
            case RecordStatus.Change:
              UpsertTable(ref struc, this.PhdAdoClass);
              break;
          }
        }
        catch (PhdDbException e) {
          this.PhdAdoClass.TransactionError = true;
          throw new PhdDbException(e.Message);
        }
        finally {
          this.CloseConn(isOpen);
        }
      }

      return struc;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Clears leftover parameters from earlier commands, then adds the three inputs and finally
    /// outAutoId. outAutoId is the fourth parameter, which is what index 3 in UpsertTable relies
    /// on.
    /// </summary>
    private void SetupUpdate(MM_CaseStatVarStruc struc, IPhdAdo phdAdo) {

      phdAdo.clearParameters();
      phdAdo.AddInputParameter<Int32>("inCorpStaticVariableId", struc.CorpStaticVariableId);
      phdAdo.AddInputParameter<Int32>("inCaseScenarioId", struc.CaseScenarioId);
      phdAdo.AddInputParameter<Int32>("inModelDeckId", struc.ModelDeckId);
      phdAdo.AddOutputParameter<Int32>("outAutoId");
    }
    /// <summary>
    /// The same procedure serves both inserts and changes; callers use the returned value only for
    /// inserts.
    /// </summary>
    private Int32 UpsertTable(ref MM_CaseStatVarStruc struc, IPhdAdo phdAdo) {
      Int32 retVal = 0;

      SetupUpdate(struc, phdAdo);

      // The third argument is the zero-based position of outAutoId, the output parameter whose
      // value is returned.
      retVal = phdAdo.ExecuteNonQueryOut("dbo.Upsert_MM_CaseCashStatVar",
          CommandType.StoredProcedure, 3);
      // Marking the record Clean means a later setAll skips it unless it is changed again.
      struc.Status = RecordStatus.Clean;

      return retVal;
    }
    private void PrepRead() {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      // Column order here fixes the ordinals 0, 1 and 2 read in fillWorkStruct; sorting by
      // CorpStaticVariableId gives the list a stable key order.
      PhdAdoClass.CmdText = "select csv.CorpStaticVariableId, csv.CaseScenarioId, csv.ModelDeckId" + Environment.NewLine +
        "          from dbo.MM_CaseCashStatVar csv" + Environment.NewLine +
        "          order by csv.CorpStaticVariableId";
    }
    private void ReadRows() {

      this.PhdAdoClass.ExecuteReader();
      // One struc per row; an empty result set leaves workList as Clear left it.
      while(this.PhdAdoClass.Read()) {
        fillWorkStruct();
        this.workList.AddFromRead(workStruct);
      }
    }

    protected override void fillWorkStruct() {
      // Starting from the default resets every field, so nothing carries over from the previous
      // row before the three columns are copied in.
      workStruct = default(MM_CaseStatVarStruc);
      workStruct.CorpStaticVariableId = PhdAdoClass.GetInt32(0);
      workStruct.CaseScenarioId = PhdAdoClass.GetInt32(1);
      workStruct.ModelDeckId = PhdAdoClass.GetInt32(2);
    }
    /// <summary>
    /// Returns true only when this call opened the connection; if the caller already has it open,
    /// the result is false and the connection is left alone.
    /// </summary>
    bool OpenConn() {
      bool isOpen = false;
      if(PhdAdoClass.State != System.Data.ConnectionState.Open) {
        PhdAdoClass.openConnection();
        isOpen = true;
      }
      return isOpen;
    }
    /// <summary>
    /// Closing only when opened is true lets these methods run inside a caller's open connection
    /// without closing it early.
    /// </summary>
    void CloseConn(bool opened) {
      if(opened && PhdAdoClass.State == System.Data.ConnectionState.Open) {
        PhdAdoClass.closeConnection();
      }
    }

    private void setupSqlStatements() {
      this.TableId = TableIdCl.TableId("mmStream");
      this.TableName = "mmStream";
      buildTableSchema();
      // Created once per instance and exposed publicly for callers; the two arguments are passed
      // through unchanged.
      seqGenerator = new SequenceGenerator(-1, -1);
    }
    /// <summary>
    /// Defines the in-memory table layout with four int columns; the final RowAction column has no
    /// counterpart in the select used by PrepRead.
    /// </summary>
    protected void buildTableSchema() {
      createDataTable("MM_CorpStatVarCaseProjQualifier");
      buildTableSchema("CorpStaticVariableId", "int");
      buildTableSchema("CaseProjectionQualifierId", "int");
      buildTableSchema("ModelDeckId", "int");
      buildTableSchema("RowAction", "int");
    }
    #endregion
  }

}
