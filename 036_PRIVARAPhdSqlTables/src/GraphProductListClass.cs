/*
 * Loads the products attached to one case by joining dbo.CaseProduct to Corp.product. getAll
 * rejects a case id of zero or less, binds the id as @InCaseCaseId, and runs the base reader,
 * which fills one struct per row through fillWorkStruct. It then returns the instance's workList.
 * A shared instance and per-label new instances are both offered.
 */
#region class GraphProductListClass
using System;
using System.Data;
using System.Linq;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.Tables
{
  public class GraphProductListClass : phdSqlBaseTable<GraphProductListStruc>
  {
    #region singleton
    /// <summary>
    /// Created once when the type initializes, and returned by GraphProdKeyClassInstance to every
    /// caller.
    /// </summary>
    private static readonly GraphProductListClass instance = new GraphProductListClass();

    /// <summary>
    /// The not thread safe singleton instrance
    /// </summary>
    public static GraphProductListClass GraphProdKeyClassInstance
    { get { return instance; } }

    /// <summary>
    /// This class is internal to allow for new instances.
    /// </summary>
    internal GraphProductListClass()
    {
      setupSqlStatements();
    }

    /// <summary>
    /// Creates a new instance. To be used in transaction envs to minimize 
    /// locking contention (issues if both poll and commit on the instance)
    /// https://msdn.microsoft.com/en-us/library/system.transactions.transaction.current%28v=vs.110%29.aspx
    /// </summary>
    /// <param name="dalLabel"></param>
    /// <returns></returns>
    public static GraphProductListClass GraphProductKeyClassNewInstance(string dalLabel)
    {
      return new GraphProductListClass(dalLabel);
    }

    internal GraphProductListClass(string dalLabel) : base(dalLabel)
    {
      setupSqlStatements(); 
    }

    #endregion

    public virtual phdBaseListCl<GraphProductListStruc> getAll(GraphProductListStruc struc)
    {
      PhdAdoClass.clearParameters();
      
      // Throws before any database call, so an invalid case id never reaches the query.
      if (struc.CaseCaseId <= 0)
      { throw new Exception("Call to GraphProductKey Class, getByPk with a case ID of zero or less"); }

      PhdAdoClass.AddInputParameter("InCaseCaseId", struc.CaseCaseId);
      
      // The query text is set on SqlStr, and BaseExecuteReader is then given workList to fill.
      SqlStr = baseSelect;
      try
      {
        Clear();
        BaseExecuteReader(workList); 
      }
      catch (PhdDbException e)
      {
        throw new PhdDbException(e.Message);
      }
      return workList;
    }

    #region private functions
    private void setupSqlStatements()
  {
    TableId = 1;
    TableName = "GraphProductKey";
    // Columns come in the order fillWorkStruct reads them, 0 to 4, and rows are ordered by case,
    // then product id.
    baseSelect = "select cProd.CaseProductId, cProd.CaseCaseId, cProd.CorpProductId,  \r\n" +
                 "                  prod.TypeOf, prod.Label\r\n" +
                 "           from dbo.CaseProduct cProd\r\n" +
                 "           inner join Corp.product prod on \r\n" +
                 "             prod.CorpProductId = cProd.CorpProductId\r\n" +
                 "           where (cProd.CaseCaseId = @InCaseCaseId) \r\n" +
                 "           order by cProd.CaseCaseId, cProd.corpProductId";
    
    DefaultOrderBy = String.Empty;
    PkDefaultOrderBy = String.Empty;
    defaultWhere = String.Empty;
    defaultRange = String.Empty;
  }
    #endregion

    #region private functions
    /// <summary>
    /// Positions 0 to 4 follow the select list, and the label is trimmed of padding.
    /// </summary>
    protected override void fillWorkStruct()
    {
      workStruct.CaseProductId = PhdAdoClass.GetInt32(0);
      workStruct.CaseCaseId = PhdAdoClass.GetInt32(1);
      workStruct.CorpProductId = PhdAdoClass.GetInt32(2);
      workStruct.TypeOf = (Product_TypesEnum)PhdAdoClass.GetInt32(3);
      workStruct.Label = PhdAdoClass.GetString(4).Trim();
    }
    #endregion
  }
}

#endregion
