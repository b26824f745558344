/*
 * Reads the join definitions stored for one base query and turns them into SQL join text. getByPk
 * runs a text query that links each join to its left and right columns and tables, and
 * fillWorkStruct maps each result row by position into workList. BuildJoinClause then walks that
 * list and emits one join clause per kept row. It uses whatever the last read left in workList, so
 * getByPk must run first; the clear-and-fill of the list happens under lockObj.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
  public class BaseJoinsClass : phdSqlBaseTable<BaseJoinsStruc>
  {
    private object lockObj;
    /// <summary>
    /// Lookup tables indexed by the JoinType and joinOperator bytes read from the database; filled
    /// in setupSqlStatements.
    /// </summary>
    string[] joinTypeArray, joinOperators;
    public BaseJoinsClass()
    {
      setupSqlStatements();
      lockObj = new object();
    }

    public BaseJoinsClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new object();
    }

    /// <summary>
    /// Only BaseQueryId is taken from struc, and struc itself is not written. Returns the shared
    /// workList, which the next read clears and refills.
    /// </summary>
    public virtual phdBaseListCl<BaseJoinsStruc> getByPk(ref BaseJoinsStruc struc)
    {
      PrepRead(struc.BaseQueryId);
      doTheRead();
      return (workList);
    }
    private void PrepRead(int inId)
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inId", inId);
      PhdAdoClass.CmdType = CommandType.Text;
      // fillWorkStruct reads the result columns by position, so this column order (0 BaseQueryId
      // through 9 the right column label) must stay in step with it. JoinType and Operator are
      // read with GetByte.
      PhdAdoClass.CmdText = "select bj.BaseQueryId, bj.Sequence, bj.JoinType, bjc.Operator,\r\n                leftTbl.DomainLabel, leftTbl.Label, leftTbl.Alias,\r\n                leftAjc.Label,\r\n                rightTbl.Alias,\r\n                rightAjc.Label\r\n         from phdDefaults.PhdQuery.BaseJoins bj\r\n         inner join phdDefaults.PhdQuery.BaseJoinColumns bjc on \r\n           bjc.BaseJoinsId = bj.BaseJoinsId\r\n         inner join phdDefaults.PhdQuery.ActualJoinColumns leftAjc on \r\n           bjc.LeftColumn = leftAjc.ActualColumnId\r\n         inner join phdDefaults.PhdQuery.BaseTables leftTbl on \r\n           leftTbl.BaseTableId = leftAjc.TableId\r\n         inner join phdDefaults.PhdQuery.ActualJoinColumns rightAjc on \r\n           bjc.RightColumn = rightAjc.ActualColumnId\r\n         inner join phdDefaults.PhdQuery.BaseTables rightTbl on \r\n           rightTbl.BaseTableId = rightAjc.TableId\r\n         where bj.BaseQueryId = @inId; ";
    }
    private void ReadRows()
    {
      PhdAdoClass.ExecuteReader();
      while (PhdAdoClass.Read())
      {
        fillWorkStruct();
        workList.Add(workStruct);
      }
    }

    protected override void fillWorkStruct()
    {
      // Columns 4 to 7 describe the joined (left) table and column, and 8 and 9 the right side.
      // The BaseTable fields are not part of this query and are blanked.
      workStruct = new BaseJoinsStruc();
      workStruct.BaseQueryId = PhdAdoClass.GetInt32(0);
      workStruct.BaseTableId = 0;
      workStruct.BaseTableLabel = "";
      workStruct.BaseTableAlias = "";
      workStruct.BaseTableDomain = "";
      workStruct.Sequence = PhdAdoClass.GetInt32(1);
      workStruct.JoinType = PhdAdoClass.GetByte(2);
      workStruct.joinOperator = PhdAdoClass.GetByte(3);

      workStruct.lcDomain = PhdAdoClass.GetString(4).Trim();
      workStruct.lcTable = PhdAdoClass.GetString(5).Trim();
      workStruct.lcAlias = PhdAdoClass.GetString(6).Trim();
      workStruct.lcColumn = PhdAdoClass.GetString(7).Trim();

      workStruct.rcAlias = PhdAdoClass.GetString(8).Trim();
      workStruct.rcColumn = PhdAdoClass.GetString(9).Trim();
    }

    /// <summary>
    /// Clears before reading, so a failed read leaves the list empty or partly filled. Errors are
    /// rethrown wrapped with the inner exception, and the connection is closed in finally with the
    /// status OpenConn returned.
    /// </summary>
    private void doTheRead()
    {
      bool CloseStatus = false;

      lock (lockObj)
      {
        WorkList.Clear();

        try
        {
          CloseStatus = OpenConn(false);
          ReadRows();
        }
        catch (Exception ex)
        {
          Exception excep = new Exception("Unable to read the BaseQuery table.", ex);
          throw excep;
        }
        finally
        {
          CloseConn(CloseStatus, false);
        }
      }
    }

    private void setupSqlStatements()
    {
      TableName = "BaseQuery";
      try
      {
        PhdSqlCode.BuildUpsertStatment(TableName, "PhdQuery", "joins");
      }
      catch (Exception ex)
      {
        throw new Exception(ex.Message);
      }

      // JoinType indexes this array: 0 is inner, 1 is left outer and 2 is right outer; any other
      // value throws IndexOutOfRangeException in BuildJoinClause.
      joinTypeArray = new string[3];
      joinTypeArray[0] = " inner join ";
      joinTypeArray[1] = " left outer join ";
      joinTypeArray[2] = " right outer join ";
    
      // joinOperator indexes this array the same way: 0 is equals, 1 is less-or-equal and 2 is
      // greater-or-equal.
      joinOperators = new string[3];
      joinOperators[0] = " = ";
      joinOperators[1] = " <= ";
      joinOperators[2] = " >= ";
    }

    /// <summary>
    /// Each workList row becomes its own complete join clause, appended in list order; rows are
    /// never merged. Example: JoinType 1, operator 0, table Cases.X with alias x, column x.Id,
    /// right side g.XId gives " left outer join Cases.X x on", a carriage return, then " x.Id =
    /// g.XId".
    /// </summary>
    public string BuildJoinClause(int queryId)
    {
      BaseJoinsStruc joinStruc;
      StringBuilder sBuilder = new StringBuilder();

      // the strategy draw is a special and is really two queries. This code wraps the join clause for that case.
      if (queryId == 3)
      {
        // Fixed joins for query 3, placed before the stored joins. They use @inScenId,
        // @inPrmsQualifierTypeId and the aliases cc and grid, which the enclosing query must
        // define.
        sBuilder.Append(" inner join Cases.Qualifier cq on \r\n          cq.CorpScenarioId = @inScenId and \r\n          cq.CaseCaseId = cc.CaseCaseId and \r\n          cq.CorpQualifierTypeId = 1\r\n        inner join Cases.ProjectionQualifier cpq on \r\n          cpq.CaseCaseId = cc.CaseCaseId and \r\n          cpq.CorpQualifierId = cq.QualifierHasData \r\n        inner join cases.prmsQualifiersWithLabels(@inScenId, @inPrmsQualifierTypeId) prms on \r\n          prms.caseId = grid.CaseId\r\n        inner join Model.PhaseConfiguration mpc on \r\n          mpc.ModelPhaseConfigurationId = cpq.ModelPhaseConfigurationId\r\n        left outer join groups.caseproperty cprop on\r\n          cprop.ProjectId = 1 and \r\n          cprop.CorpScenarioId = @inscenId and \r\n          cprop.caseId = cc.caseCaseId \r\n        left outer join phdDefaults.Labels.groupTypes grt on \r\n          grt.EnumValue = cprop.SumPlot \r\n        left outer join cases.caselevelMsgs(@inScenId) clm on \r\n           clm.caseId = grid.CaseId ");
      }

      for (int i = 0; i < workList.Count; i++)
      {
        joinStruc = workList[i];

        // For query 3 the stored joins to Classification, RsvClass and RsvCategory are dropped,
        // matched on the exact table label.
        if (queryId == 3 &&
            (joinStruc.lcTable == "Classification" || joinStruc.lcTable == "RsvClass" || joinStruc.lcTable == "RsvCategory"))
        {
          continue;
        }

        sBuilder.Append(joinTypeArray[joinStruc.JoinType]);

        sBuilder.Append(joinStruc.lcDomain + "." + joinStruc.lcTable + " " + joinStruc.lcAlias);

        sBuilder.Append(" on \r ");
        // Query 15 puts a scenario filter on alias ss ahead of the column comparison, so ss must
        // exist in the enclosing query.
        if (queryId == 15)
        {
          sBuilder.Append("ss.CorpScenarioId = @inScenId and \n");
        }
        sBuilder.Append(joinStruc.lcAlias + "." + joinStruc.lcColumn);
        sBuilder.Append(joinOperators[joinStruc.joinOperator]);
        sBuilder.Append(joinStruc.rcAlias + "." + joinStruc.rcColumn);
      }
      return (sBuilder.ToString());
    }

  }
}
