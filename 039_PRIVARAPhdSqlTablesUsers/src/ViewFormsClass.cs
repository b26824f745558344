/*
 * Caches the list of forms users can attach to their views and writes changes back. getAll returns
 * the cached workList while UpdateGuidList reports it current and it is non-empty, and otherwise
 * reloads it through the phdUser.ReadViewForms procedure. setAll deletes flagged forms in one
 * statement, upserts new and changed ones, then reloads; setById writes one form at once. OpenConn
 * and CloseConn pair up so a method closes only a connection it opened itself, and lockObj
 * serialises use of the shared command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using System.Xml.Serialization;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Users {
  public class ViewFormsClass : phdSqlBaseTable<ViewFormsStruc> {
    /// <summary>
    /// Shared instance from the static field initializer; ViewFormsClassNewInstance builds a
    /// separate one that passes the given label to the base constructor.
    /// </summary>
    public static ViewFormsClass ViewFormsClassInstance {
      get {
        return instance;
      }
    }
    public static ViewFormsClass ViewFormsClassNewInstance(string dalLabel) {
      return new ViewFormsClass(dalLabel);
    }
    public SequenceGenerator seqGenerator;

    #region Constructors    
    internal ViewFormsClass() {
      setupSqlStatements();
      lockObj = new object();
    }

    internal ViewFormsClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }
    #endregion Constructors

    /// <summary>
    /// A user can create UI Views to customize their view of the UI. They can associate
    /// a scrolling window view with a layout. This checks whether the instance that contains
    /// the available scrolling windows is current and loaded.
    /// </summary>
    /// <returns>true when the ViewForms List is current and not empty</returns>
    public bool hasBeenLoaded() {
      // Both checks must pass: a current flag with an empty list still reports not loaded, which
      // forces a reload.
      bool loaded = UpdateGuidList.readIsCurrent("phdUser", "viewForms");
      if (loaded) {
        if (workList == null || workList.Count < 1) {
          loaded = false;
        }
      }
      return loaded;
    }
    public override phdBaseListCl<ViewFormsStruc> getAll() {
      bool opened = false;
      // Checked outside the lock; a current, non-empty list is returned without touching the
      // database.
      if (hasBeenLoaded()) {
        return workList;
      }
      lock (lockObj) {
        PrepRead();
        this.Clear();
        try {
          // opened is true only when this call opened the connection, so CloseConn leaves a
          // caller's open connection alone.
          opened = OpenConn();
          ReadRows();
        } catch (Exception e) {
          throw new Exception("Unable to read the PhdUser.ViewForms table.", e);
        } finally {
          CloseConn(opened);
        }
        return workList;
      }
    }

    public override void setAll() {
      ViewFormsStruc struc = new ViewFormsStruc();
      bool opened = false;
      lock (lockObj) {
        try {
          opened = OpenConn();
          // Runs first and removes Delete entries from workList, so the loop below sees only
          // entries to keep.
          DeleteByPk();
          for (int ndx = 0; ndx < workList.Count; ndx++) {
            struc = workList[ndx];
            switch (struc.Status) {
              case RecordStatus.Insert:
                // An insert takes the id the upsert procedure returns, and the updated struc is
                // written back into its list slot.
                struc.FormsXamlId = UpsertTable(ref struc, PhdAdoClass);
                workList[ndx] = struc;
                break;
              case RecordStatus.Change:
                UpsertTable(ref struc, PhdAdoClass);
                workList[ndx] = struc;
                break;
            }
          }
        } catch (Exception ex) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(ex.Message);
        } finally {
          CloseConn(opened);
          // After a save with no transaction error, the cache is cleared and reloaded from the
          // database.
          if (!PhdAdoClass.TransactionError) {
            this.Clear();
            this.getAll();
          }
        }
      }
    }

    /// <summary>
    /// Update/Insert/Delete the current struc to the database instantly. 
    /// This is special case when a User saves a UI layout instantly from the 
    /// User Interface.
    /// </summary>
    public override ViewFormsStruc setById(ViewFormsStruc struc) {
      bool opened = false;
      int ndx;
      lock (lockObj) {
        try {
          // Opens and begins a transaction only when no connection is open; otherwise the write
          // joins the caller's connection and the caller ends it.
          if (PhdAdoClass.State != System.Data.ConnectionState.Open) {
            PhdAdoClass.openConnection();
            PhdAdoClass.BeginTransaction();
            opened = true;
          }
          switch (struc.Status) {
            case RecordStatus.Insert:
              struc.FormsXamlId = UpsertTable(ref struc, PhdAdoClass);
              // BinarySearch returns the complement of the insertion point when no equal entry
              // exists, so ~ndx keeps the list sorted; this relies on the new struc matching no
              // loaded entry. Example: a miss returning -3 gives ~(-3) = 2.
              ndx = workList.BinarySearch(struc);
              workList.Insert(~ndx, struc);
              break;
            case RecordStatus.Change:
              UpsertTable(ref struc, PhdAdoClass);
              break;
            case RecordStatus.Delete:
              // The row is deleted from the database only; workList is left as it is.
              DeleteByPk(struc);
              break;
          }
        } catch (Exception e) {
          PhdAdoClass.TransactionError = true;
          throw new Exception(e.Message);
        } finally {
          // If we opened the connection, then we close it.
          if (opened) {
            PhdAdoClass.EndTransaction();
            if (PhdAdoClass.State != System.Data.ConnectionState.Closed) {
              PhdAdoClass.closeConnection();
            }
          }
        }
      }
      return struc;
    }
    
    private void DeleteByPk(ViewFormsStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inFormsXamlId", struc.FormsXamlId);
      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      // FormsXamlId holds the ViewFormsId key, since fillWorkStruct reads it from column 0.
      PhdAdoClass.CmdText = @"delete from phdUser.viewForms 
            where (ViewFormsId = @inFormsXamlId);";
      PhdAdoClass.ExecuteNonQuery();
    }
    /// <summary>
    /// This routine deletes all the forms that have been flagged as delete, that is 
    /// all the elements in the deleted list and all the elements with a status of IsDeleted.
    /// </summary>
    private void DeleteByPk() {
      StringBuilder idList = new StringBuilder();
      // Ids from DeletedList and from entries with Delete status go into one comma-separated
      // string. Example: deleted ids 4 and 9 plus a list entry 12 give "4, 9, 12".
      for (int ndx = 0; ndx < workList.DeletedList.Count; ndx++) {
        if (idList.Length > 0) {
          idList.Append(", ");
        }
        idList.Append(workList.DeletedList[ndx].FormsXamlId.ToString());
      }
      // Back to front so RemoveAt does not shift entries still to be visited.
      for (int ndx = workList.Count - 1; ndx >= 0; ndx--) {
        if (workList[ndx].Status == RecordStatus.Delete) {
          if (idList.Length > 0) {
            idList.Append(", ");
          }
          idList.Append(workList[ndx].FormsXamlId.ToString());
          workList.RemoveAt(ndx);
        }
      }
      // With nothing flagged, no statement is run.
      if (idList.Length > 0) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.CmdType = System.Data.CommandType.Text;
        PhdAdoClass.AddInputParameter<String>("idStr", idList.ToString());
        // Joins ViewForms to the rows dbo.DelimitedSplit returns for the id string and deletes
        // each form whose ViewFormsId equals an Item, all in one statement.
        PhdAdoClass.CmdText = @"delete from PhdUser.ViewForms
          from PhdUser.ViewForms t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.ViewFormsId; ";
        PhdAdoClass.ExecuteNonQuery();
      }
    }
    private void SetupUpdate(ViewFormsStruc struc, IPhdAdo phdAdo) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inViewFormsId", struc.FormsXamlId);
      phdAdo.AddInputParameter<string>("inGroupLabel", struc.GroupLabel);
      phdAdo.AddInputParameter<string>("inLabel", struc.Label);
      // A null description is replaced with an empty string on the struc before it is bound.
      if (struc.Description == null) {
        struc.Description = string.Empty;
      }
      phdAdo.AddInputParameter<string>("inDescription", struc.Description);
      phdAdo.AddInputParameter<string>("inFormXaml", struc.FormXaml);
      phdAdo.AddInputParameter<int>("inFormType", (int) struc.FormType);
      phdAdo.AddInputParameter<int>("inModelCashTemplateId", struc.ModelCashTemplateId);
      // This is the eighth parameter, at index 7, which is the index UpsertTable passes to read
      // the returned id.
      phdAdo.AddOutputParameter<int>("outAutoId");
    }
    private int UpsertTable(ref ViewFormsStruc struc, IPhdAdo phdAdo) {
      SetupUpdate(struc, phdAdo);
      // Index 7 is the outAutoId parameter that SetupUpdate adds last: seven inputs sit at 0 to 6,
      // then the output.
      int outVal= phdAdo.ExecuteNonQueryOut("PhdUser.Upsert_ViewForms", System.Data.CommandType.StoredProcedure, 7);
      struc.Status = RecordStatus.Clean;
      return outVal;
    }
    private void PrepRead() {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "phdUser.ReadViewForms";
    }
    private void ReadRows() {
      PhdAdoClass.ExecuteReader();
      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.AddFromRead(workStruct);
      }
    }

    protected override void fillWorkStruct() {
      // Columns 0 to 7 in the order phdUser.ReadViewForms returns them.
      workStruct = new ViewFormsStruc() {
        FormsXamlId = PhdAdoClass.GetInt32(0),
        GroupLabel = PhdAdoClass.GetString(1).Trim(),
        Label = PhdAdoClass.GetString(2).Trim(),
        Description = PhdAdoClass.GetString(3).Trim(),
        FormXaml = PhdAdoClass.GetString(4).Trim(),
        FormType = (FormTypeEnum)PhdAdoClass.GetInt32(5),
        DoNotDelete = PhdAdoClass.GetBoolean(6),
        ModelCashTemplateId = PhdAdoClass.GetInt32(7),
      };
    }
    bool OpenConn() {
      bool opened = false;
      if (PhdAdoClass.State != System.Data.ConnectionState.Open) {
        PhdAdoClass.openConnection();
        opened = true;
      }
      return opened;
    }
    /// <summary>
    /// Closes only when this caller opened the connection and it is still open.
    /// </summary>
    void CloseConn(bool opened) {
      if (opened && PhdAdoClass.State == System.Data.ConnectionState.Open) {
        PhdAdoClass.closeConnection();
      }
    }
    #region Table

    void setupSqlStatements() {
      // The base table is registered under the id and name Stream; the ViewForms DataTable schema
      // and a SequenceGenerator built with (-1, -1) are set up here too.
      TableId = TableIdCl.TableId("Stream");
      TableName = "Stream";
      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
    }

    #endregion SetupTable
    #region List 
    /// <summary>
    /// Builds a key from group and label and searches with the override below.
    /// </summary>
    public virtual ViewFormsStruc findByLabel(string grpLabel, string label) {
      ViewFormsStruc idToFind = new ViewFormsStruc();
      idToFind.GroupLabel = grpLabel;
      idToFind.Label = label;
      idToFind = findByLabel(idToFind);
      return idToFind;
    }
    public override ViewFormsStruc findByLabel(ViewFormsStruc idToFind) {
      // An empty list throws instead of returning a cleared struct as a miss does.
      if (workList.Count <= 0) {
        throw new PhdDbException("Attempt to locate a record with an empty list. Reload the list and try again.");
      }
      ViewFormsStruc struc;
      int ndx = workList.BinarySearch(idToFind);
      if (ndx < 0) {
        // A miss returns a new cleared struct, never null.
        struc = new ViewFormsStruc();
        struc.Clear();
      } else {
        struc = workList[ndx];
      }
      return struc;
    }
    #endregion 
    #region Event Handlers
    // Event Handlers
    protected override void ListAddEventHandler(Object sender, ViewFormsStruc data) {
      var eventArgs = new PhdDbEventArgs<ViewFormsStruc>(data, "ViewFormsList");
      evMgr.Fire<ViewFormsEvEnum, PhdDbEventArgs<ViewFormsStruc>>(ViewFormsEvEnum.ViewFormsListAdded, this, eventArgs);
      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(Object sender, ViewFormsStruc data) {
      var eventArgs = new PhdDbEventArgs<ViewFormsStruc>(data, "ViewFormsList");
      evMgr.Fire<ViewFormsEvEnum, PhdDbEventArgs<ViewFormsStruc>>(ViewFormsEvEnum.ViewFormsListChanged, this, eventArgs);
      // A Delete status copies the entry into the deleted list so the next setAll removes it from
      // the database.
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(Object sender, ViewFormsStruc data) {
      var eventArgs = new PhdDbEventArgs<ViewFormsStruc>(data, "ViewFormsList");
      evMgr.Fire<ViewFormsEvEnum, PhdDbEventArgs<ViewFormsStruc>>(ViewFormsEvEnum.ViewFormsListDeleted, this, eventArgs);
      workList.ListDirty = true;
    }

    #endregion EventHandlers
    protected void buildTableSchema() {
      // Builds the ViewForms DataTable with the ViewFormsId int column first, then the text
      // columns and a RowAction int column.
      createDataTable("ViewForms");
      buildTableSchema("ViewFormsId", "int", true);
      buildTableSchema("GroupLabel", "string");
      buildTableSchema("Label", "string");
      buildTableSchema("Description", "string");
      buildTableSchema("FormXaml", "string");
      buildTableSchema("RowAction", "int");
    }

    static readonly ViewFormsClass instance = new ViewFormsClass();
    /// <summary>
    /// Per-instance lock for workList and the shared PhdAdoClass command.
    /// </summary>
    private object lockObj;
  }
}
