/*
 * Loads column groups from the metaData.ReadColumnGroups procedure, attaches to each group the
 * columns of the requested kind, and writes edited group and column labels back in one
 * transaction. The four Get methods share one path: each resets the cached groupList and calls
 * ReadGroupLabels. ReadGroupLabels walks the group reader and, for each row, asks
 * C_ListColumnsClass for that group's columns through a second command on the same connection.
 * Reads leave EditMode false, and only GetAllEditGroups sets it; both SetAllGroups overloads do
 * nothing until it is set. The groupList field is shared state: every Get clears and refills the
 * same instance, and SetAllGroups writes whatever it holds.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.CaseList { 
  public class C_ListColumnGroups {
    /// <summary>
    /// Label of the group that GetAllEditGroups drops from the list before editing.
    /// </summary>
    private const string IdCodes="ID Codes";
    private IPhdAdo ado;
    private C_ListColumnsClass Columns = null;
    internal phdBaseListCl<C_ListColumnGroupsStruc> groupList;
    /// <summary>
    /// Gate for writes: false after any Get*Groups call, true only after GetAllEditGroups.
    /// </summary>
    bool EditMode { get; set; }

    public C_ListColumnGroups() {
      ado = phdSqlDalCl.CreatePhdSqlDal(true, "C_ListColumnGroups");
      Columns = new C_ListColumnsClass();
    }

    /// <summary>
    /// The finalizer passes the data-access object to TableIdCl.removeFromList when this instance
    /// is collected.
    /// </summary>
    ~C_ListColumnGroups() {
      TableIdCl.removeFromList(ado);
    }

    public phdBaseListCl<C_ListColumnGroupsStruc> GroupList { get { return groupList; } }
    public void Clear() {      
      if (groupList != null)
        groupList.Clear();
    }//end Clear;


    /// <summary>
    /// Returns the cached list, refilled with every group and all of its columns. The Title, Sort
    /// and Filter variants below differ only in the groupType they pass, which decides which column
    /// subset each group carries.
    /// </summary>
    public phdBaseListCl<C_ListColumnGroupsStruc> GetAllGroups() {

      if (groupList == null) { groupList = new phdBaseListCl<C_ListColumnGroupsStruc>(); }
      groupList.Clear();
      SetupGroupRead();
      ReadGroupLabels(groupType.All);
      EditMode = false;
      return groupList;
    } //end GetAllGroups

    public phdBaseListCl<C_ListColumnGroupsStruc> GetTitleGroups() {

      if (groupList == null) { groupList = new phdBaseListCl<C_ListColumnGroupsStruc>(); }
      groupList.Clear();
      SetupGroupRead();
      ReadGroupLabels(groupType.Titles);
      EditMode = false;
      return groupList;
    } //end GetTitleGroups

    public phdBaseListCl<C_ListColumnGroupsStruc> GetSortGroups() {

      if (groupList == null) { groupList = new phdBaseListCl<C_ListColumnGroupsStruc>(); }
      groupList.Clear();
      SetupGroupRead();
      ReadGroupLabels(groupType.Sorts);
      EditMode = false;
      return groupList;
    } //end GetSortGroups

    public phdBaseListCl<C_ListColumnGroupsStruc> GetFilterGroups() {

      if (groupList == null) { groupList = new phdBaseListCl<C_ListColumnGroupsStruc>(); }
      groupList.Clear();
      SetupGroupRead();
      ReadGroupLabels(groupType.Fitlers);
      EditMode = false;
      return groupList;
    } //end GetFilterGroups


    /// <summary>
    /// Replaces the cached list with the caller's list and saves it. The call is ignored unless
    /// EditMode is on, and a null or empty list leaves the cache untouched and writes nothing.
    /// </summary>
    public void SetAllGroups(phdBaseListCl<C_ListColumnGroupsStruc> inGrpList) {
      if (!EditMode) {return;}
      if (inGrpList != null && inGrpList.Count > 0) {
        groupList = inGrpList;
        SetAllGroups();
      } //end if null.

    } //end SetAllGroups.


    private void SetupGroupRead() {
      ado.clearParameters();
      ado.CmdText = "metaData.ReadColumnGroups";
      ado.CmdType = CommandType.StoredProcedure;
    }//end SetupGroupRead.

    private phdBaseListCl<C_ListColumnGroupsStruc> ReadGroupLabels(groupType typeOf) {
      // A second command from the same data-access object lets each group's column query run while
      // the group reader below is still open; the same command is reused for every group.
      IDbCommand cmdCols = ado.MarsCmd();

      SetupGroupRead();
      if (groupList == null) {
        groupList = new phdBaseListCl<C_ListColumnGroupsStruc>();
      } else {
        groupList.Clear();
      }
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          C_ListColumnGroupsStruc grp = this.fillGroupStruc();
          groupList.Add(grp);
          // Each group's column list is loaded as soon as its row is read, so the group reader
          // stays open across these nested reads.
          switch (typeOf) {
            case groupType.Titles:
              grp.ColumnsList = Columns.getAllTitles(grp.C_ListColumnGroupsId, cmdCols);
              break;

            case groupType.Sorts:
              grp.ColumnsList = Columns.getAllSorts(grp.C_ListColumnGroupsId, cmdCols);
              break;

            case groupType.Fitlers:
              grp.ColumnsList = Columns.getAllFilters(grp.C_ListColumnGroupsId, cmdCols);
              break;

            case groupType.All:
              grp.ColumnsList = Columns.getAll(grp.C_ListColumnGroupsId, cmdCols);
              break;
          }
          
        } //end while
      } catch (Exception ex) {
        // Any failure, including one from a column read, is wrapped in this message, with the
        // cause kept as the inner exception.
        throw new Exception("Read Group Labels function failed, could not read the Group Labels.", ex);
      } finally {
        // The close happens only while the connection is still open, so a failed openConnection
        // does not raise a second error here.
        if (ado.State == ConnectionState.Open) { ado.closeConnection(); } 
      }
      return groupList;
    }//end ReadGroupLabels.


    /// <summary>
    /// Loads every group with all its columns, removes the ID Codes group, and switches EditMode on
    /// so SetAllGroups will write.
    /// </summary>
    public phdBaseListCl<C_ListColumnGroupsStruc> GetAllEditGroups() {
      int okIdErrPos;
      C_ListColumnGroupsStruc refGroupStruc = new C_ListColumnGroupsStruc();

      GetAllGroups();
      refGroupStruc.Label = IdCodes;
      // The probe carries only the label. BinarySearch finds the group only when groupList is in
      // the order the group struct's comparison expects; a negative result means no match, and
      // then nothing is removed.
      okIdErrPos = groupList.BinarySearch(refGroupStruc);
      if (okIdErrPos >= 0) {
        groupList[okIdErrPos].ColumnsList.Clear();
       groupList.RemoveAt(okIdErrPos);
      }
      EditMode = true;
      return groupList;
      
    } //end  GetAllEditGroups


    /// <summary>
    /// Runs in two passes because Columns.setColumns replaces the command text and parameters of
    /// the shared ado object. All group rows must be updated first, while the parameters from
    /// setUpGroupWrite are still in place.
    /// </summary>
    private void writeGroup() {
      C_ListColumnGroupsStruc groupStruct = null;
      /*Update or insert Group Label*/      
      for (int i = 0; i < groupList.Count; i++) {
        groupStruct = groupList[i];
        if (groupStruct.Dirty) {
          /*Label,  description, LabelId  */
          ado.SetInputParameter<string>(0, groupStruct.Label);
          ado.SetInputParameter<string>(1, groupStruct.Description);
          ado.SetInputParameter<int>(2, groupStruct.C_ListColumnGroupsId);
          ado.ExecuteNonQuery();
          // Cleared only after the update returns, so if an update throws, that group stays
          // marked.
          groupStruct.Dirty = false;
        } //end Dirty.
      }
      for (int i = 0; i < groupList.Count; i++) {
        groupStruct = groupList[i];
        // Every group is passed, dirty or not; setColumns itself writes only dirty columns.
        Columns.setColumns(ado, groupStruct.ColumnsList);
      }
    } //end procedure writeGroup.


    /// <summary>
    /// Saves the cached list under one transaction: dirty group labels and descriptions first, then
    /// dirty column labels.
    /// </summary>
    public void SetAllGroups() {
      if (!EditMode) { return; }

      setUpGroupWrite();
      try {
        ado.openConnection();
        // The flag is reset before the transaction starts and set to true in the catch block,
        // which runs before EndTransaction in finally, so the flag reflects this save when
        // EndTransaction runs.
        ado.TransactionError = false;
        ado.BeginTransaction();
        writeGroup();
        return;
      } catch (Exception ex) {
        ado.TransactionError = true;
        throw new System.Exception("Saving of Corp Column Groups failed.", ex);
      } finally {
        ado.EndTransaction();
        if (ado.State == ConnectionState.Open) { ado.closeConnection(); }
      }
    } //end SetAllGroups.

    /// <summary>
    /// Parameters are added with placeholder values; writeGroup overwrites them by position for
    /// each dirty group.
    /// </summary>
    private void setUpGroupWrite() {
      ado.CmdText = "metaData.UpdateColumnGroups";
      ado.CmdType = CommandType.StoredProcedure;
      ado.clearParameters();
      ado.AddInputParameter<string>("inLabel", "");
      ado.AddInputParameter<string>("inDescription", "");
      ado.AddInputParameter<int>("inId", 0);
    }//end setUpGroupWrite. 

    /// <summary>
    /// Builds one group from the current reader row. Column 0 is the id, and columns 1 to 3 are the
    /// label, application label and description, each trimmed. The column list starts empty and is
    /// filled by ReadGroupLabels.
    /// </summary>
    private C_ListColumnGroupsStruc fillGroupStruc() {
      C_ListColumnGroupsStruc retStruct = new C_ListColumnGroupsStruc {
        C_ListColumnGroupsId = ado.GetInt32(0), Label = ado.GetString(1).Trim(),
        AppLabel = ado.GetString(2).Trim(), Description = ado.GetString(3).Trim(),
        Dirty = false, ColumnsList= new phdBaseListCl<C_ListColumnsStruc>()};
      return retStruct;

      }//end fillGroupStruc

  } //end class C_ListColumnGroups




}//end PRIVARA.PhdSql.CaseList
