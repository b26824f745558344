/*
 * Reads the column records of one group on a command passed in by the caller, and writes changed
 * column labels back. Each public getter points the command at a stored procedure with
 * setupTypeRead, then readColumns executes it and maps every row with fillColumnStruc. The command
 * belongs to the caller and is reused, so each setup first clears its parameters. Writing goes
 * through setColumns, which uses the caller's data-access object and its open connection.
 */
using System;
using System.Data;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.CaseList {
  public class C_ListColumnsClass {
    object lockObj = new object();

    public void ClearGraphGroups() {
    }

    /// <summary>
    /// Loads every column of group grpId. A failure in setup or reading is rethrown wrapped, with
    /// the inner exception kept; the three getters below follow the same pattern for title, sort
    /// and filter columns.
    /// </summary>
    public phdBaseListCl<C_ListColumnsStruc> getAll(int grpId, IDbCommand cmd) {
      phdBaseListCl<C_ListColumnsStruc> columnsList = null;
      try {

        setupTypeRead(ref cmd, grpId, groupType.All);
        columnsList = readColumns(cmd, grpId);        
      } catch (Exception ex) {
        throw new Exception("Unable to load Column Records.", ex);
      }
      return columnsList;
    } //end getAll.

    public phdBaseListCl<C_ListColumnsStruc> getAllTitles(int grpId, IDbCommand cmd) {
      phdBaseListCl<C_ListColumnsStruc> columnsList = null;
      try {

        setupTypeRead(ref cmd, grpId, groupType.Titles);
        columnsList = readColumns(cmd, grpId);
      } catch (Exception ex) {
        throw new Exception("Unable to load Column Records.", ex);
      }
      return columnsList;
    } //end getAllTitles.
    public phdBaseListCl<C_ListColumnsStruc> getAllSorts(int grpId, IDbCommand cmd) {
      phdBaseListCl<C_ListColumnsStruc> columnsList = null;
      try {

        setupTypeRead(ref cmd, grpId, groupType.Sorts);
        columnsList = readColumns(cmd, grpId);
      } catch (Exception ex) {
        throw new Exception("Unable to load Column Records.", ex);
      }
      return columnsList;
    } //end getAllSorts.
    public phdBaseListCl<C_ListColumnsStruc> getAllFilters(int grpId, IDbCommand cmd) {
      phdBaseListCl<C_ListColumnsStruc> columnsList = null;
      try {

        setupTypeRead(ref cmd, grpId, groupType.Fitlers);
        columnsList = readColumns(cmd, grpId);
      } catch (Exception ex) {
        throw new Exception("Unable to load Column Records.", ex);
      }
      return columnsList;
    } //end getAllFilters.

    /// <summary>
    /// Returns a new list on each call, empty when the procedure yields no rows.
    /// </summary>
    private phdBaseListCl<C_ListColumnsStruc> readColumns(IDbCommand cmd, int grpId) {
      IDataReader reader = null;
      C_ListColumnsStruc wk = null;
      phdBaseListCl<C_ListColumnsStruc> rListCl = new phdBaseListCl<C_ListColumnsStruc>();


      try {
        reader = cmd.ExecuteReader();

        while (reader.Read()) {

          wk = fillColumnStruc(reader,grpId);
          rListCl.Add(wk);


        } //end while;
      } finally {
        // The reader is closed even on failure, so the shared command can run its next query for
        // the following group.
        if (reader != null && !reader.IsClosed)
          reader.Close();
      }

      return rListCl;
    }

    public void setGroupTitles() {
    }


    private void setupRead(ref IDbCommand cmd, int grpId) {
      cmd.CommandText = "select clc.C_ListColumnsId, clc.C_ListColumnGroupsId, clc.Label, \r\n" +
                      "                 clc.TitleColumn, clc.SortColumn, clc.FilterFields,\r\n" +
                      "                 clc.DecimalPlaces\r\n" +
                      "          from metaData.Columns clc\r\n" +
                      "          where (clc.C_ListColumnGroupsId = @inGroupId)\r\n" +
                      "          order by clc.Label;";
      cmd.CommandType = CommandType.Text;
      addParam<int>(cmd, grpId, "@inGroupId");
    }


    /// <summary>
    /// All calls metaData.ReadAllColumns with the group id. Any other type calls
    /// metaData.ReadColumnsByType with the group id and a filter string from makeTypeFilter; for
    /// example, Sorts passes "(clc.SortColumn = 1)".
    /// </summary>
    private void setupTypeRead(ref IDbCommand cmd, int grpId,groupType typeOf) {

      if (typeOf == groupType.All) {
        cmd.CommandText = "metaData.ReadAllColumns";
        cmd.CommandType = CommandType.StoredProcedure;
        // Clearing is needed because the same command serves each group in turn; without it,
        // another @inGroupId would be added on every call.
        cmd.Parameters.Clear();
        addParam<int>(cmd, grpId, "@inGroupId");
      } else {
        string typeStr = makeTypeFilter(typeOf);
        cmd.CommandText = "metaData.ReadColumnsByType";
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Clear();
        addParam<int>(cmd, grpId, "@inGroupId");
        addParam<string>(cmd, typeStr, "@infilterStr");
        
      } //end Else not All.
    } //end setupTypeRead.

    /// <summary>
    /// Adds one input parameter named pName holding the given value. Despite the parameter's name,
    /// it carries the string filter as well as the group id.
    /// </summary>
    private void addParam<t>(IDbCommand cmd, t grpId, string pName) {
      IDbDataParameter iParm = cmd.CreateParameter();
      iParm.Direction = ParameterDirection.Input;
      iParm.ParameterName = pName;
      iParm.Value= grpId;
      cmd.Parameters.Add(iParm);
    }//end addParam;


    /// <summary>
    /// All, and any value not listed, gives an empty string; setupTypeRead never sends All here.
    /// </summary>
    private string makeTypeFilter(groupType typeOf) {
      string retStr = string.Empty;
      switch (typeOf) {
          case groupType.Titles:
            retStr = "(clc.TitleColumn = 1)";
            break;

          case groupType.Sorts:
            retStr = "(clc.SortColumn = 1)";
            break;
                  
          case groupType.Fitlers:
            retStr = "(clc.FilterFields = 1)";
            break;
          case groupType.All:
            retStr = string.Empty;
            break;
      }
      return retStr;
    }//end makeTypeFilter.

    /// <summary>
    /// Maps one row mostly by position: fields 0 to 7 and 10 by index, GroupByField by name, and 17
    /// and 18 only when present. A result with 18 fields yields a Description but leaves
    /// SubTotalColumn false; with 19 fields both are read. GetOrdinal throws if GroupByField is
    /// missing.
    /// </summary>
    private C_ListColumnsStruc fillColumnStruc(IDataReader reader, int grpId) {
      C_ListColumnsStruc retStruc = new C_ListColumnsStruc();
      int okIdPos = reader.GetOrdinal("GroupByField");
      bool hasDescription = reader.FieldCount >= 18;
      bool hasSubTotal = reader.FieldCount >= 19;
      retStruc.Dirty = false;
      retStruc.C_ListColumnsId = reader.GetInt32(0);
      retStruc.C_ListColumnGroupsId = reader.GetInt32(1);
      // Label and Description go through setters that mark the struct dirty, which is why Dirty is
      // cleared again at the end. The three flag fields are assigned directly and do not mark it.
      retStruc.Label = reader.GetString(2).Trim();
      retStruc.titleColumn = reader.GetBoolean(3);
      retStruc.sortColumn = reader.GetBoolean(4);
      retStruc.filterColumn = reader.GetBoolean(5);
      retStruc.SourceId = (FilterSourceEnum)reader.GetByte(6);
      retStruc.OperatorId = (FilterOperatorEnum)reader.GetByte(7);
      retStruc.CanGroup = reader.GetBoolean(okIdPos);
      retStruc.DecimalPlaces = reader.GetByte(10);
      retStruc.Description = hasDescription ? (reader.IsDBNull(17) ? "" : reader.GetString(17)) : "";
      retStruc.SubTotalColumn = hasSubTotal  && reader.GetBoolean(18);
      retStruc.Dirty = false;
      return retStruc;
    }//end fillColumnStruc;


    /// <summary>
    /// Writes the label of every dirty column with a plain update on the caller's ado object,
    /// reusing its open connection and any transaction. It replaces the command text and parameters
    /// the caller had set, and clears Dirty for each row after its update runs.
    /// </summary>
    internal void setColumns(IPhdAdo ado, phdBaseListCl<C_ListColumnsStruc> updateList) {
      ado.clearParameters();
      ado.CmdText = "update metaData.Columns set\r\n" +
                  "            Label = @inLabel\r\n" +
                  "         where (C_ListColumnsId = @inColId);";
      ado.CmdType = CommandType.Text;
      ado.AddInputParameter<string>("inLabel", "");
      ado.AddInputParameter<int>("inColId", 0);
      for (int i = 0; i < updateList.Count; i++) {
        if (updateList[i].Dirty) {
        ado.SetInputParameter<string>("inLabel", updateList[i].label);     
        ado.SetInputParameter<int>("inColId", updateList[i].C_ListColumnsId);     
      ado.ExecuteNonQuery();
          updateList[i].Dirty = false;
        } //end Dirty.
      }

    }//end setColumns.



  } //end class C_ListColumnsClass



}//end PRIVARA.PhdSql.CaseList
