/*
 * Loads graph display settings for one product of a case through the dbo.load_GraphProductInfo
 * stored procedure, and saves status changes through the product display table. getByProduct binds
 * the key fields, defaulting the scenario to the current user's. It fills workStruct per row with
 * fillWorkStruct, takes CumXProd and ModelsProjectionId from the next result set, then adds the
 * row to the list and sorts it. setById opens its own connection and transaction only when none is
 * open.
 */
#region GraphProductInfoClass
using System;
using System.Data;
using System.Text;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables
{
  /// <summary>
  /// A shared instance serves general use, and GraphProductInfoClassNewInstance gives a separate
  /// instance bound to another DAL label.
  /// </summary>
  public class GraphProductInfoClass : phdSqlBaseTable<GraphProductInfoStruc>
  {
    #region singleton
    /// <summary>
    /// Created once when the type initializes, and shared by every caller of
    /// GraphProductInfoClassInstance.
    /// </summary>
    private static readonly GraphProductInfoClass instance = new GraphProductInfoClass();

    /// <summary>
    /// The not thread safe singleton instrance
    /// </summary>
    public static GraphProductInfoClass GraphProductInfoClassInstance
    { get { return instance; } }

    /// <summary>
    /// This class is internal to allow for new instances.
    /// </summary>
    internal GraphProductInfoClass()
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
    public static GraphProductInfoClass GraphProductInfoClassNewInstance(string dalLabel)
    {
      return new GraphProductInfoClass(dalLabel);
    }

    internal GraphProductInfoClass(string dalLabel) : base(dalLabel)
    {
      setupSqlStatements();
    }

    #endregion
    /// <summary>
    /// Captured when the instance is built, and used to supply the default scenario id.
    /// </summary>
    CurrentUserClass currentUser = CurrentUserClass.Instance;

    public virtual void getByProduct(ref GraphProductInfoStruc struc)
    {
      getByProduct(ref struc, false);
    }

    /// <summary>
    /// The struct is passed by ref because a missing scenario id is filled in on the caller's copy.
    /// </summary>
    public virtual void getByProduct(ref GraphProductInfoStruc struc, bool forceInput)
    {
      PhdAdoClass.clearParameters();

      if (struc.CorpScenarioId <= 0)
      {
        // A scenario id of zero or less is replaced by the current user's scenario, for example 0
        // becomes currentUser.ScenarioId.
        struc.CorpScenarioId = currentUser.ScenarioId;
      }
      PhdAdoClass.AddInputParameter("inScenId", struc.CorpScenarioId);
      PhdAdoClass.AddInputParameter("inCaseId", struc.CaseCaseId);
      PhdAdoClass.AddInputParameter("inQualifierId", struc.QualifierId);
      PhdAdoClass.AddInputParameter("inZoneId", struc.ZoneId);
      PhdAdoClass.AddInputParameter("inProductId", struc.CorpProductId);
      PhdAdoClass.AddInputParameter("inProductType", (int)struc.ProdType);
      // inForceInput is sent as 1 when a qualifier id is set and as 0 otherwise.
      if (struc.QualifierId > 0)
      { PhdAdoClass.AddInputParameter("inForceInput", 1); }
      else
      { PhdAdoClass.AddInputParameter("inForceInput", 0); }

      PhdAdoClass.CmdText = baseSelect;
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      try
      {
        PhdAdoClass.openConnection();
        PhdAdoClass.ExecuteReader();

        while (PhdAdoClass.Read())
        {
          fillWorkStruct();
          // fillWorkStruct does not read a scenario, so each row takes the one used for the query.
          workStruct.CorpScenarioId = struc.CorpScenarioId;
          if (PhdAdoClass.NextResultSet())
          {
            if (PhdAdoClass.Read())
            {
              // Columns 2 and 3 of the next result set override the CumXProd and
              // ModelsProjectionId that fillWorkStruct read from the first.
              workStruct.CumXProd = PhdAdoClass.GetInt32(2);
              workStruct.ModelsProjectionId = PhdAdoClass.GetInt32(3);
            }
          }
          WorkList.AddFromRead(workStruct);

        }
        workList.Sort();
      }
      catch (PhdDbException e)
      {
        // Rethrows as a new PhdDbException that carries only the message.
        throw new PhdDbException(e.Message); // let calling class handle it
      }
      finally
      {
        // The connection closes whether the read succeeds or throws.
        PhdAdoClass.closeConnection();
      }

    }

    #region test functions
    internal void primeTestProducts()
    {
      for (int i = 0; i < workList.Count; i++)
      { 
 
      }
    }
    #endregion

    /// <summary>
    /// Builds a cleared struct that holds only the key fields getByProduct binds as parameters.
    /// </summary>
    public virtual GraphProductInfoStruc primePkFields(int inCaseCaseId, int inQualifierId, int inZoneId, 
                                                       int inProductId, GraphProdTypeEnum inProdType)
    {
      GraphProductInfoStruc struc = new GraphProductInfoStruc();

      struc.Clear();
      struc.CaseCaseId = inCaseCaseId;
      struc.QualifierId = inQualifierId;
      struc.CorpProductId = inProductId;
      struc.ZoneId = inZoneId;
      struc.CorpProductId = inProductId;
      struc.ProdType = inProdType;

      return struc;
    }

    /// <summary>
    /// A Clean struct comes back unchanged. Otherwise a status-only display struct is written, and
    /// a new empty struct is returned instead of the input.
    /// </summary>
    public override GraphProductInfoStruc setById(GraphProductInfoStruc struc)
    {
      bool startUpdate = false;
      GraphProductInfoStruc retVal = new GraphProductInfoStruc();

      // If there is no work to be done, return
      if (struc.Status == RecordStatus.Clean)
      { return struc; }

      CorpProductDisplayClass baseTable = CorpProductDisplayClass.CorpProductDisplayClassInstance;
      CorpProductDisplayStruc phdTableStruc = new CorpProductDisplayStruc();

      // stand alone check
      if (PhdAdoClass.State != ConnectionState.Open)
      {
        PhdAdoClass.openConnection();
        PhdAdoClass.BeginTransaction();
        startUpdate = true;
      }

      phdTableStruc = primeUpdateStruc(struc);
      try
      {
        baseTable.setById(phdTableStruc);

      }
      catch (PhdDbException e)
      {
        throw new PhdDbException(e.Message); // let calling class handle it
      }
      finally
      {
        if (startUpdate)
        {
          PhdAdoClass.EndTransaction();
          PhdAdoClass.closeConnection();
        }

      }
      return retVal;
    }


    #region private functions
    /// <summary>
    /// Only sets the status, used by Display 
    /// </summary>
    /// <param name="struc"></param>
    private CorpProductDisplayStruc primeUpdateStruc(GraphProductInfoStruc struc)
    {
      // Copies only Status, so the display table receives no other field values.
      CorpProductDisplayStruc workStruc = new CorpProductDisplayStruc()
                                                { Status = struc.Status };

      return workStruc;
    }


    /// <summary>
    /// baseSelect holds a stored procedure name, which getByProduct runs as CmdText with
    /// CommandType.StoredProcedure.
    /// </summary>
    private void setupSqlStatements()
  {
    TableId = 1;
    TableName = "GraphProductInfo";
    baseSelect = "dbo.load_GraphProductInfo";
    DefaultOrderBy = String.Empty;
    PkDefaultOrderBy = String.Empty;
    defaultWhere = String.Empty;
    defaultRange = String.Empty;
  }
    #endregion

    #region private functions
    /// <summary>
    /// Reads by fixed column positions that must match the procedure's column order, skipping 8,
    /// 10, 21 to 27 and 29 to 31. Date fields get the user's default date and volume fields get
    /// zero.
    /// </summary>
    protected override void fillWorkStruct()
    {
      workStruct.CorpProductId = PhdAdoClass.GetInt32(0);
      workStruct.ProdType = (GraphProdTypeEnum)PhdAdoClass.GetInt32(1);
      workStruct.CaseCaseId = PhdAdoClass.GetInt32(2);
      // The stored integer colour is converted to a Color through ColorConvert.RBGToColor.
      workStruct.ProductColor = ColorConvert.RBGToColor(PhdAdoClass.GetInt32(3));
      workStruct.ProductLine = PhdAdoClass.GetInt32(4);
      workStruct.ProductPLine = PhdAdoClass.GetInt32(5);
      workStruct.ProductSymbol = PhdAdoClass.GetInt32(6);
      workStruct.UnitsD = PhdAdoClass.GetInt32(7);
      workStruct.UnitsN = PhdAdoClass.GetInt32(9);
      workStruct.ProjHasPrecedence = PhdAdoClass.GetBoolean(11);
      workStruct.ProjOverHist = PhdAdoClass.GetBoolean(12);
      workStruct.ProductLabel = PhdAdoClass.GetString(13).Trim();
      workStruct.HistSym = PhdAdoClass.GetBoolean(14);
      workStruct.ProjSym = PhdAdoClass.GetBoolean(15);
      workStruct.CumXProd = PhdAdoClass.GetInt32(16);
      workStruct.LockMajEUR = PhdAdoClass.GetBoolean(17);
      workStruct.TypeHist = (History_BasisEnum)PhdAdoClass.GetInt32(18);
      workStruct.ProjectionBasis = (ProjectionBasisEnum)PhdAdoClass.GetInt32(19);
      workStruct.ProductType = (Product_TypesEnum)PhdAdoClass.GetInt32(20);
      workStruct.MinProjDate = CurrentUser.DefaultDate;
      workStruct.MaxProjDate = CurrentUser.DefaultDate;
      workStruct.MinFormDate = CurrentUser.DefaultDate;
      workStruct.MaxFormDate = CurrentUser.DefaultDate;
      workStruct.OrigUlt = 0;
      workStruct.OrigCum = 0;
      workStruct.EurVol = 0;
      workStruct.DecimalPoints = PhdAdoClass.GetInt32(28);
      workStruct.Eop = CurrentUser.DefaultDate;
      workStruct.Sop = CurrentUser.DefaultDate;
      workStruct.ModelsProjectionId = PhdAdoClass.GetInt32(32);
      // Marks the row as needing update while leaving its record status Clean.
      workStruct.NeedsUpdate = true;
      workStruct.Status = RecordStatus.Clean;
    }
    #endregion
  }
}

#endregion
