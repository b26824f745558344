using System;
using System.Data;


using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// Class that holds all of the current cases Product Types linked to each of the qualifiers.  It is important to note that the 
  /// list is held by the ownership qualifier id (it was the first on to be pulled from the db).
  /// </summary>
  public class CaseProductsCl
  {
    IPhdAdo phdAdo;
    CurrentUserClass currentUser = CurrentUserClass.Instance;


    /// <summary>
    /// Property for accessing the Case products list.
    /// </summary>
    public phdBaseListCl<CaseProductStruc> productsList;

    /// <summary>
    /// Standard constructor.
    /// </summary>
    public CaseProductsCl() : this(PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "")) { }

    /// <summary>
    /// Constructor that can have the Phd Ado established.
    /// </summary>
    /// <param name="ado">IPhdAdo.</param>
    public CaseProductsCl(IPhdAdo ado)
    {
      this.phdAdo = ado;

      this.NewProductList();
    }

    /// <summary>
    /// Method for clearing the current Products List.
    /// </summary>
    public void Clear()
    {
      this.NewProductList();
    }

    /// <summary>
    /// Method for readng the Case Product for one product for all qualifiers.
    /// </summary>
    /// <param name="ScenId">Int scenario id.</param>
    /// <param name="qualId">Int qualifier id.</param>
    /// <param name="caseId">Int case id.</param>
    internal phdBaseListCl<CaseProductStruc> readCaseProductsByQualifierAlternate(int ScenId, int qualId, int caseId)
    {
      phdBaseListCl<CaseProductStruc> retList = new phdBaseListCl<CaseProductStruc>();
      // Starts as false, so the finally block closes only a connection this method opened.
      bool opened = false;
      this.phdAdo.clearParameters();
      this.phdAdo.AddInputParameter<int>("inScenId", ScenId);
      this.phdAdo.AddInputParameter<int>("inQualId", qualId);
      this.phdAdo.AddInputParameter<int>("inCaseId", caseId);

      this.phdAdo.CmdType = CommandType.StoredProcedure;
      this.phdAdo.CmdText = "cases.LoadCaseProducts";
      try
      {
        if (this.phdAdo.State != ConnectionState.Open)
        {
          this.phdAdo.openConnection();
          opened = true;
        }
        this.phdAdo.ExecuteReader();
        this.readRows(retList);
      }
      catch (Exception ex)
      {
        throw new Exception("Current Case, Case Products Read failed.", ex);
      }
      finally
      {
        if (opened && this.phdAdo.State != ConnectionState.Closed)
        {
          this.phdAdo.closeConnection();
        }
      }

      return retList;
    }


    /// <summary>
    /// Method for readng the Case Product for one product for one qualifier
    /// </summary>
    /// <param name="ScenId">Int scenario id.</param>
    /// <param name="qualId">Int qualifier id.</param>
    /// <param name="caseId">Int case id.</param>
    internal void readCaseProductsByQualifier(int ScenId, int qualId, int caseId)
    {
      bool opened = false;
      this.NewProductList();
      this.phdAdo.clearParameters();
      this.phdAdo.AddInputParameter<int>("inScenId", ScenId);
      this.phdAdo.AddInputParameter<int>("inQualId", qualId);
      this.phdAdo.AddInputParameter<int>("inCaseId", caseId);

      this.phdAdo.CmdType = CommandType.StoredProcedure;
      this.phdAdo.CmdText = "cases.LoadCaseProducts";
      try
      {
        if (this.phdAdo.State != ConnectionState.Open)
        {
          this.phdAdo.openConnection();
          opened = true;
        }
        this.phdAdo.ExecuteReader();
        this.readRows(this.productsList);

        this.productsList.ListDirty = false;
      }
      catch (Exception ex)
      {
        throw new Exception("Current Case, Case Products Read failed.", ex);
      }
      finally
      {
        if (opened && this.phdAdo.State != ConnectionState.Closed)
        {
          this.phdAdo.closeConnection();
        }
      }
    }

    /// <summary>
    /// Qualifier 0 asks for the products across the whole case.
    /// </summary>
    internal void readCaseProducts(int ScenId, int caseId)
    {

      bool opened = false;
      this.NewProductList();
      this.phdAdo.clearParameters();
      this.phdAdo.AddInputParameter<int>("inScenId", ScenId);
      this.phdAdo.AddInputParameter<int>("inQualId", 0);
      this.phdAdo.AddInputParameter<int>("inCaseId", caseId);

      this.phdAdo.CmdType = CommandType.StoredProcedure;
      this.phdAdo.CmdText = "cases.LoadCaseProducts";
      try
      {
        if (this.phdAdo.State != ConnectionState.Open)
        {
          this.phdAdo.openConnection();
          opened = true;
        }
        this.phdAdo.ExecuteReader();
        this.readRows(this.productsList);

        this.productsList.ListDirty = false;
      }
      catch (Exception ex)
      {
        throw new Exception("Current Case, Case Products Read failed.", ex);
      }
      finally
      {
        if (opened && this.phdAdo.State != ConnectionState.Closed)
        {
          this.phdAdo.closeConnection();
        }
      }
    }

    /// <summary>
    /// Method for the read rows, shared by the case product reads.
    /// </summary>
    private void readRows(phdBaseListCl<CaseProductStruc> list)
    {
      // AddFromRead is used so loaded rows are added as read from the database rather than as new
      // ones.
      while (this.phdAdo.Read())
      {
        CaseProductStruc struc = this.fillWorkStruct();
        list.AddFromRead(struc);
      }
    }

    private CaseProductStruc fillWorkStruct()
    {

      CaseProductStruc struc = new CaseProductStruc()
      {
        CaseCaseId = this.phdAdo.GetInt32(0),
        CorpProductId = this.phdAdo.GetInt32(1),
        ProductLabel = this.phdAdo.GetString(2).Trim(),
        TypeOf = (Product_TypesEnum)this.phdAdo.GetInt32(3),
        TypeLabel = this.phdAdo.GetString(4).Trim()
      };
      return struc;
    }

    /// <summary>
    /// Method for creating and reloading the product list.
    /// </summary>
    private void NewProductList()
    {
      if (this.productsList == null)
      {
        this.productsList = new phdBaseListCl<CaseProductStruc>();
      }
      else
      {
        this.productsList.Clear();
      }
    }



  }
}
