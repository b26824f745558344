/*
 * Reads all rows of dbo.CorpGroupings into GroupingLabelStruc objects ordered by label. getAll
 * prepares a text query and clears the shared workList. It then opens the connection only if it is
 * not already open, fills the list row by row, and closes the connection only if this call opened
 * it. The same workList instance is returned each time, so a later call clears and refills a list
 * that an earlier caller may still hold.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.CaseList {
  public class GroupingLabelsClass {
    IPhdAdo PhdAdoClass;
    object lockObj;

    public SequenceGenerator seqGenerator;
    GroupingLabelStruc workStruct;
    phdBaseListCl<GroupingLabelStruc> workList;

    public GroupingLabelsClass() {
      PhdAdoClass = phdSqlDalCl.CreatePhdSqlDal(true, "GroupingLabelsClass");
      workList = new phdBaseListCl<GroupingLabelStruc>();
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// Only PhdDbException is wrapped with a table-specific message; other exceptions propagate
    /// unchanged, and the finally block still closes a connection this call opened.
    /// </summary>
    public virtual phdBaseListCl<GroupingLabelStruc> getAll() {
      bool closeConn = false;

      
      PrepRead();
      workList.Clear();
      try {
        closeConn = OpenConn();
        ReadRows();

      } catch (PhdDbException phdDbEx) {
         throw new Exception("Unable to read the dbo.CorpGroupings table.", phdDbEx);
      } finally {
         CloseConn(closeConn);
      }
      return workList;
    } //end getAll.

    /// <summary>
    /// Returns the same list instance as getAll.
    /// </summary>
    public virtual IEnumerable<GroupingLabelStruc> getLabels() {
      return getAll();
    }


    private void PrepRead() {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = System.Data.CommandType.Text;
      PhdAdoClass.CmdText = "select cg.CorpGroupingsId, cg.Label\r\n" +
                            "          from dbo.CorpGroupings cg\r\n" +
                            "          order by cg.Label;";
    }//end prepRead


    private void ReadRows() {
      PhdAdoClass.ExecuteReader(); 
      while (PhdAdoClass.Read()) {
        fillWorkStruct();
        workList.Add(workStruct);
      } //end while.
    }//end readRwos.
    

		/// <summary>
		/// A new struct is created for each row because the workStruct field is reused; filling one
		/// shared object would make every list entry the same instance.
		/// </summary>
		protected void fillWorkStruct () {
      workStruct = new GroupingLabelStruc();
      workStruct.CorpGroupingsId = PhdAdoClass.GetInt32(0);
      workStruct.Label = PhdAdoClass.GetString(1).Trim();
		} //end fillWorkStruct

    

    /// <summary>
    /// Returns whether this call opened the connection, so CloseConn leaves alone a connection that
    /// was already open.
    /// </summary>
    bool OpenConn() {
      bool opened = false;
      if (PhdAdoClass.State != ConnectionState.Open) {
        PhdAdoClass.openConnection();
        opened = true;
      }
      
      return opened;
    } //end openConn.

    void CloseConn(bool opened) {
      if (opened && PhdAdoClass.State == ConnectionState.Open) {
        PhdAdoClass.closeConnection();
      } //end if Open
    } //end closeConn.

          private void setupSqlStatements() {
      //Numeric sequence for the purpose of identifying fields when there ID is not used.
      seqGenerator = new SequenceGenerator(-1, -1);
    }//end setupSqlStatements.
  } //end GroupingLabelsClass
} //end namespace PRIVARA.PhdSql
