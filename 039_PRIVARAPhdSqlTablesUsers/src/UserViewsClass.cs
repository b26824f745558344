/*
 * Loads and saves the custom UI views a user can see, each with its own list of content entries.
 * getAll and getByLabel run one query that unions the current user's views with other users' views
 * whose Protection value is below 2, and readRows folds the joined rows into one view struct per
 * ViewsXamlId with nested content structs. setAll writes deleted, new and changed views and their
 * contents in one transaction, and the list event handlers feed deleted entries into the list's
 * DeletedList for it. A per-instance lock guards the shared workList and the shared PhdAdoClass
 * command, which every method sets up again before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using System.Xml.Serialization;
using System.Data;

namespace PRIVARA.PhdSql.Tables.Users {
  public class UserViewsClass : phdSqlBaseTable<UserViewsStruc> {
    /// <summary>
    /// Shared instance built by the static field initializer; UserViewsClassNewInstance builds a
    /// separate one that passes the given label to the base constructor.
    /// </summary>
    public static UserViewsClass UserViewsClassInstance {
      get {
        return instance;
      }
    }
    public static UserViewsClass UserViewsClassNewInstance(string dalLabel) {
      return new UserViewsClass(dalLabel);
    }
    CurrentUserClass currentUser = CurrentUserClass.Instance;
    /// <summary>
    /// Both halves of the union carry the #whereClause# marker, so a filter applies to owned and
    /// shared views alike. isnull turns the content id of a view with no content row into 0, which
    /// readRows uses to skip the content step. Rows are ordered by GroupLabel and Label only.
    /// </summary>
    string selectCode = @"select vx.ViewsXamlId, vx.GroupLabel, vx.Label, pl.Protection, pl.UserId,
                   vx.ViewXaml, 
                   vx.SelectedForm, vx.ActiveForm, 
                   isnull(vc.ViewContentId, 0), vc.ViewsXamlId, vc.FormsXamlId,
                   vc.FormType, vc.ControlId
            from PhdUser.ViewsXaml vx 
            inner join phdUser.ProtectionLevel pl on 
              pl.TableName = 'Views' and 
              pl.PkValue = vx.ViewsXamlId and 
              pl.UserId = @inUserId 
            left outer join phdUser.ViewContent vc on 
              vc.ViewsXamlId = vx.ViewsXamlId  
          #whereClause#
          union all
          select vx.ViewsXamlId, vx.GroupLabel, vx.Label, pl.Protection, pl.UserId,
                 vx.ViewXaml, 
                 vx.SelectedForm, vx.ActiveForm, 
                 isnull(vc.ViewContentId, 0), vc.ViewsXamlId, vc.FormsXamlId,
                 vc.FormType, vc.ControlId
          from PhdUser.ViewsXaml vx 
          inner join phdUser.ProtectionLevel pl on 
            pl.TableName = 'Views' and 
            pl.PkValue = vx.ViewsXamlId and 
            pl.UserId <> @inUserId and 
            pl.Protection < 2
          left outer join phdUser.ViewContent vc on 
            vc.ViewsXamlId = vx.ViewsXamlId  
          #whereClause#
          order by vx.GroupLabel, vx.Label;";

    internal UserViewsClass() {
      setupSqlStatements();
      lockObj = new object();
    }

    internal UserViewsClass(string dalLabel) : base(dalLabel) {
      setupSqlStatements();
      lockObj = new object();
    }

    public override phdBaseListCl<UserViewsStruc> getByLabel(UserViewsStruc struc) {
      // A user id of zero or less means there is no current user, so nothing is queried.
      if (currentUser.CurrentUserId <= 0) {
        throw new System.Exception("Attempt to load User Layout with a User Id."); 
      }
      lock (lockObj) {
        workList.Clear();
        PhdAdoClass.clearParameters();
        PhdAdoClass.AddInputParameter<int>("inUserId", currentUser.CurrentUserId);
        PhdAdoClass.AddInputParameter<string>("inGroupLabel", struc.GroupLabel);
        PhdAdoClass.AddInputParameter<string>("inLabel", struc.Label);
        // After the replace, @inGroupLabel and @inLabel are used in both halves of the union.
        PhdAdoClass.CmdText = selectCode.Replace("#whereClause#", " where vx.GroupLabel = @inGroupLabel and vx.Label = @inLabel");
        PhdAdoClass.CmdType = CommandType.Text;
        try {
          PhdAdoClass.openConnection();
          PhdAdoClass.ExecuteReader();
          // readRows takes lockObj again; Monitor locks are reentrant, so the nested lock does not
          // block this thread.
          readRows();
        } catch (Exception e) {
          throw new Exception("Unable to load User Layouts", e);
        } finally {
          PhdAdoClass.closeConnection();
        }
      }
      // The returned list is the instance's shared workList, which later reads clear and refill.
      return workList;
    }

    /// <summary>
    /// Load all the Custom Views. This reads the User Views owned by the current user
    /// and the ones of other users that are shared with a lower protection,
    /// both the User Views and associated Contents and Forms Contents
    /// </summary>
    /// <returns></returns>
    public override phdBaseListCl<UserViewsStruc> getAll() {
      if (currentUser.CurrentUserId <= 0) {
        throw new System.Exception("Attempt to load User Layout with a User ID.");
      }
      lock (lockObj) {
        PhdAdoClass.clearParameters();
        PhdAdoClass.AddInputParameter<int>("inUserId", currentUser.CurrentUserId);
        // An empty filter keeps every owned view and every other user's view that meets the
        // Protection condition.
        PhdAdoClass.CmdText = PhdAdoClass.CmdText = selectCode.Replace("#whereClause#", "");
        PhdAdoClass.CmdType = CommandType.Text;
        try {
          PhdAdoClass.openConnection();
          PhdAdoClass.ExecuteReader();
          readRows();
        } catch (Exception e) {
          throw new Exception("Unable to load User Layouts", e);
        } finally {
          PhdAdoClass.closeConnection();
        }
      }
      return workList;
    }

    /// <summary>
    /// Read the Group and the View structures. This reads the User Views and
    /// the associated Forms Contents
    /// </summary>
    /// <returns>the workList after reading it.</returns>
    internal phdBaseListCl<UserViewsStruc> readRows() {
      bool success;
      // readGroupId starts at 0, so any first row with a nonzero id opens a new view struct.
      int groupId, readGroupId = 0;
      phdBaseListCl<ViewContentStruc> contentList = null;
      lock (lockObj) {
        workList.Clear();
        // A new view struct starts whenever column 0 differs from the previous row's, so the rows
        // of one view must arrive next to each other. Example: rows (5, content 11), (5, content
        // 12), (7, content 0) give view 5 with two contents and view 7 with none.
        for (success = PhdAdoClass.Read(); success; success = PhdAdoClass.Read()) {
          groupId = PhdAdoClass.GetInt32(0);
          if (groupId != readGroupId) {
            fillWorkStruct();
            workList.AddFromRead(workStruct);
            contentList = workStruct.ViewContent;
            readGroupId = groupId;
          }
          // Column 8 is 0 for a view with no content row, because of the isnull in selectCode, so
          // no empty content is added.
          if (PhdAdoClass.GetInt32(8) > 0) {
            contentList.AddFromRead(fillContent());
          }
        }
      }
      return workList;
    }

    /// <summary>
    /// Build a class from the row that was just read.
    /// </summary>
    /// <returns>An instance of a ViewStruc</returns>
    protected override void fillWorkStruct() {
      // Columns 0 to 7 follow the select list; each view gets a fresh empty content list that
      // readRows then fills.
      workStruct = new UserViewsStruc() {
        ViewsXamlId = PhdAdoClass.GetInt32(0),
        GroupLabel = PhdAdoClass.GetString(1).Trim(),
        Label = PhdAdoClass.GetString(2).Trim(),
        Protection = (ProtectionLevels) PhdAdoClass.GetInt16(3),
        UserId = PhdAdoClass.GetInt32(4),
        ViewXaml = PhdAdoClass.GetString(5).Trim(),
        SelectedForm = PhdAdoClass.GetInt32(6),
        ActiveForm = PhdAdoClass.GetInt32(7),
        ViewContent = new phdBaseListCl<ViewContentStruc>(),
      };
    }

    /// <summary>
    /// Columns 8 to 12 are the content part of the joined row; this is called only when column 8 is
    /// above 0.
    /// </summary>
    private ViewContentStruc fillContent() {
      return new ViewContentStruc() {
        ViewContentId = PhdAdoClass.GetInt32(8),
        ViewsXmalId = PhdAdoClass.GetInt32(9),
        FormsXmalId = PhdAdoClass.GetInt32(10),
        FormType = (FormTypeEnum) PhdAdoClass.GetInt32(11),
        ControlId = PhdAdoClass.GetInt32(12),
      };
    }

    /// <summary>
    /// Searches the loaded workList with a key whose only field set is Label, so the list must be
    /// sorted in the order UserViewsStruc compares by. On a miss the key itself is cleared and
    /// returned, so callers get an empty struct rather than null.
    /// </summary>
    public UserViewsStruc FindByLabel(string label) {
      UserViewsStruc findStruc = new UserViewsStruc();
      findStruc.Label = label;
      int ndx = workList.BinarySearch(findStruc);
      if (ndx >= 0) {
        findStruc = workList[ndx];
      } else {
        findStruc.Clear();
      }
      return findStruc;
    }


    /// <summary>
    /// Update the database with the current work list and deleted list.
    /// Re-Load the db instance only if no error occured.
    /// </summary>
    public override void setAll() {
      UserViewsStruc struc = new UserViewsStruc();
      lock (lockObj) {
        try {
          // Cleared at the start; the catch sets it again before the finally block calls
          // EndTransaction.
          PhdAdoClass.TransactionError = false;
          PhdAdoClass.openConnection();
          PhdAdoClass.BeginTransaction();
          // Update the ViewsXaml
          for (int ndx = workList.DeletedList.Count - 1; ndx >= 0; ndx--) {
            struc = workList.DeletedList[ndx];
            DeleteByPk(ref struc);
          }
          // Process changed and new 
          for (int ndx = workList.Count - 1; ndx >= 0; ndx--) {
            switch (workList[ndx].Status) {
              case RecordStatus.Clean:
                // only Content needs to be touched on current Views
                 SetContents(workList[ndx].ViewContent, workList[ndx].ViewsXamlId);
                break;
              case RecordStatus.Insert:
                // The id returned for the new row is stored before SetContents so that new
                // contents attach to it.
                workList[ndx].ViewsXamlId = InsertLayout(ndx);
                SetContents(workList[ndx].ViewContent, workList[ndx].ViewsXamlId);
                workList[ndx].Status = RecordStatus.Clean;
                break;
              case RecordStatus.Change:
                UpsertLayout(ndx);
                SetContents(workList[ndx].ViewContent, workList[ndx].ViewsXamlId);
                workList[ndx].Status = RecordStatus.Clean;
                break;
              case RecordStatus.Delete:
                struc = workList[ndx];
                DeleteByPk(ref struc);
                workList.RemoveAt(ndx);
                break;
            }
          } // End For
          // Pull the deleted items in the Views and in the Contents
          workList.DeletedList.Clear();
        } catch (Exception ex) {
          // Marks the batch as failed before the finally block ends the transaction; the exception
          // is rethrown wrapped.
          PhdAdoClass.TransactionError = true;
          throw new System.Exception("Update of User Layouts failed", ex);
        } finally {
          // If openConnection itself failed, the connection stays closed and no transaction is
          // ended.
          if (PhdAdoClass.State != ConnectionState.Closed) {
            PhdAdoClass.EndTransaction();
            PhdAdoClass.closeConnection();
          }
        }
      } // end Lock
    }

    /// <summary>
    /// Only the owner may delete, or anyone when the view's Protection is ProtectionLevels.All;
    /// anyone else gets an exception that aborts the whole setAll batch.
    /// </summary>
    private void DeleteByPk(ref UserViewsStruc struc) {
      if (struc.UserId != currentUser.CurrentUserId && struc.Protection != ProtectionLevels.All) {
        throw new System.Exception("Attempt to delete a Public or Private View by a USer that is not the owner.");
      }
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inId", struc.ViewsXamlId);
      PhdAdoClass.CmdType = CommandType.Text;
      // Runs on the connection and transaction that setAll opened.
      PhdAdoClass.CmdText = "delete from phdUser.ViewsXaml where (ViewsXamlId = @inId);";
      PhdAdoClass.ExecuteNonQuery();
    }

    /// <param name="newId">The id of the view that new contents are attached to</param>

    private void SetContents(phdBaseListCl<ViewContentStruc> contentList, int newId) {
      ViewContentStruc content;
      // Back to front so RemoveAt after a content delete does not skip entries; Clean contents are
      // left alone.
      for (int ndx2 = contentList.Count - 1; ndx2 >= 0; ndx2--) {
        content = contentList[ndx2];
        switch (content.Status) {
          case RecordStatus.Insert:
            // New contents take the id of their view, which for a view just inserted is the id
            // InsertLayout returned.
            content.ViewsXmalId = newId;
            content.ViewContentId = UpdateContent(ref content);
            break;
          case RecordStatus.Change:
            UpdateContent(ref content);
            break;
          case RecordStatus.Delete:
            // Deletes also go through the upsert procedure, which receives the Delete status as
            // inStatus; the entry then leaves the list.
            UpdateContent(ref content);
            contentList.RemoveAt(ndx2);
            break;
        } // end Switch
      } // End inner for
      contentList.DeletedList.Clear();
    }

    private int UpdateContent(ref ViewContentStruc struc) {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdText = "phdUser.Upsert_ViewContent";
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.AddInputParameter<int>("inViewContentId", struc.ViewContentId);
      PhdAdoClass.AddInputParameter<int>("inViewsXamlId", struc.ViewsXmalId);
      PhdAdoClass.AddInputParameter<int>("inFormsXamlId", struc.FormsXmalId);
      PhdAdoClass.AddInputParameter<int>("inFormType", (int)struc.FormType);
      PhdAdoClass.AddInputParameter<int>("inControlId", struc.ControlId);
      PhdAdoClass.AddInputParameter<int>("inStatus", (int)struc.Status);
      // Added last so its index is Parameters.Count - 1, the index ExecuteNonQueryOut is given for
      // reading the returned id.
      PhdAdoClass.AddOutputParameter<int>("OutAutoId");
      int outValue = PhdAdoClass.ExecuteNonQueryOut("phdUser.Upsert_ViewContent", CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);
      // The caller's variable is marked Clean through ref once the call returns.
      struc.Status = RecordStatus.Clean;
      return outValue;
    }

    /// <summary>
    /// Save an existing Layout
    /// </summary>
    /// <param name="ndx">The index into the workList</param>
    private void UpsertLayout(int ndx) {
      // Same owner rule as DeleteByPk; a failure here aborts the transaction in setAll.
      if (workList[ndx].UserId != currentUser.CurrentUserId && workList[ndx].Protection != ProtectionLevels.All) {
        throw new System.Exception("Attempt to update a Public or Private View by a USer that is not the owner.");
      }
      SetupParameters(ndx);
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "PhdUser.Upd_UserViews";
      PhdAdoClass.ExecuteNonQuery();
    }

    /// <summary>
    /// Insert a new view
    /// </summary>
    /// <param name="ndx">the index into the workList</param>
    /// <returns>The value of the Output Parameter. -1 if no value returned.</returns>
    private int InsertLayout(int ndx) {
      SetupParameters(ndx);
      // For an Insert, SetupParameters adds the ViewId output parameter last, so Count - 1 points
      // at it.
      return PhdAdoClass.ExecuteNonQueryOut("PhdUser.Ins_UserViews", CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);
    }

    /// <summary>
    /// Setup the sql Parameters
    /// </summary>
    /// <param name="ndx"></param>
    private void SetupParameters(int ndx) {
      UserViewsStruc struc = new UserViewsStruc();
      struc = workList[ndx];
      PhdAdoClass.clearParameters();
      // Only an update names the existing view and the user making the change; these two
      // parameters come first.
      if (struc.Status == RecordStatus.Change) {
        PhdAdoClass.AddInputParameter<int>("inViewXamlId", struc.ViewsXamlId);
        PhdAdoClass.AddInputParameter<int>("inCurrentUserId", currentUser.CurrentUserId);
      }
      // A view open to all is saved with user id 0; any other protection is saved under the
      // current user.
      if (struc.Protection == ProtectionLevels.All) {
        PhdAdoClass.AddInputParameter<int>("inUserId", 0);
      } else {
        PhdAdoClass.AddInputParameter<int>("inUserId", currentUser.CurrentUserId);
      }
      PhdAdoClass.AddInputParameter<String>("inGroupLabel", struc.GroupLabel);
      PhdAdoClass.AddInputParameter<String>("inLabel", struc.Label);
      // The enum value is narrowed to a byte for the procedure.
      PhdAdoClass.AddInputParameter<byte>("inProtectionLevel", (byte)struc.Protection);
      PhdAdoClass.AddInputParameter<String>("inViewXaml", struc.ViewXaml);
      PhdAdoClass.AddInputParameter<int>("inSelectedForm", struc.SelectedForm);
      PhdAdoClass.AddInputParameter<int>("inActiveForm", struc.ActiveForm);
      // Only inserts get an output parameter, which InsertLayout returns as the new ViewsXamlId.
      if (struc.Status == RecordStatus.Insert) {
        PhdAdoClass.AddOutputParameter<int>("ViewId");
      }
    }

    #region SetupTable
    void setupSqlStatements() {
      // Registers this table with the base class under the name UserViews.
      TableId = TableIdCl.TableId("UserViews");
      TableName = "UserViews";
    }

    #endregion SetupTable
    #region List 
    

    public override UserViewsStruc findByLabel(UserViewsStruc idToFind) {
      int ndx;
      UserViewsStruc struc = new UserViewsStruc();
      struc.Clear();
      // An empty list skips the search and returns the cleared struct, as a miss does.
      if (workList.Count > 0) {
        ndx = workList.BinarySearch(idToFind);
        if (ndx >= 0) {
          struc = workList[ndx];
        }
      }
      return struc;
    }
    
    
    #endregion 
    #region Event Handlers
    // Event Handlers
    protected override void ListAddEventHandler(Object sender, UserViewsStruc data) {
      // Adds fire the same UserViewsListChanged event as changes and mark the list dirty.
      var eventArgs = new PRIVARA.EventManager.PhdDbEventArgs<UserViewsStruc>(data, "UserViewsList");
      evMgr.Fire<UserViewsEvEnum, PRIVARA.EventManager.PhdDbEventArgs<UserViewsStruc>>(UserViewsEvEnum.UserViewsListChanged, this, eventArgs);
      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler(Object sender, UserViewsStruc data) {
      var eventArgs = new PRIVARA.EventManager.PhdDbEventArgs<UserViewsStruc>(data, "UserViewsList");
      evMgr.Fire<UserViewsEvEnum, PRIVARA.EventManager.PhdDbEventArgs<UserViewsStruc>>(UserViewsEvEnum.UserViewsListChanged, this, eventArgs);
      // A Delete status moves the entry into the deleted list so the next setAll removes it from
      // the database.
      if (data.Status == RecordStatus.Delete) {
        WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler(Object sender, UserViewsStruc data) {
      var eventArgs = new PRIVARA.EventManager.PhdDbEventArgs<UserViewsStruc>(data, "UserViewsList");
      evMgr.Fire<UserViewsEvEnum, PRIVARA.EventManager.PhdDbEventArgs<UserViewsStruc>>(UserViewsEvEnum.UserViewsListDeleted, this, eventArgs);
      workList.ListDirty = true;
    }

    #endregion EventHandlers

    /// <summary>
    /// Built by the static field initializer with the parameterless constructor.
    /// </summary>
    static readonly UserViewsClass instance = new UserViewsClass();

    /// <summary>
    /// Per-instance lock guarding workList and the shared PhdAdoClass command across reads and
    /// saves.
    /// </summary>
    private object lockObj;
  }
}
