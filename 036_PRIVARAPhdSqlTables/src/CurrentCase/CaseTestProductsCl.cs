/*
 * Reads the test products of a case, or of a convention, into a list of product structs. Every
 * read path resets the list through `NewProductList`, fills it row by row with `fillWorkStruct`,
 * then marks it not dirty. The convention read also fills unit ids and labels; the case read fills
 * only the product id and label. Connections are opened only when closed and closed only by the
 * method that opened them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;


namespace PRIVARA.PhdSql.Tables.CurrentCase {
  class CaseTestProductsCl {

    CurrentUserClass currentUser = CurrentUserClass.Instance;

    IPhdAdo phdAdo;
    public phdBaseListCl<CaseTestProductStruc > productsList;
    
    internal List<int> IdList = new List<int>();
    private StringBuilder ProductInParameters = new StringBuilder();

    /// <summary>
    /// Without an argument, a data-access object is created through the framework factory.
    /// </summary>
    public CaseTestProductsCl() : this(phdSqlDalCl.CreatePhdSqlDal(true, "")) {}

    public CaseTestProductsCl(IPhdAdo ado) {
      phdAdo = ado;
      NewProductList();
    }

    /// <summary>
    /// Loads the current case's products whenever the list is null or has no rows; a list that has
    /// rows is returned as it stands.
    /// </summary>
    internal phdBaseListCl<CaseTestProductStruc> ProductsList { 
      get {
        if (this.productsList == null || this.productsList.Count < 1) {
          LoadCaseTestProducts();
        }
        return this.productsList;
      } 
      set { productsList = value; } 
    }

    /// <summary>
    /// Both the live rows and the `DeletedList` are emptied; `productsList` must already exist,
    /// which the constructors ensure.
    /// </summary>
    public void Clear() {
      productsList.Clear();
      productsList.DeletedList.Clear();
    }

    /// <summary>
    /// Runs `cases.LoadTestProducts` with a convention id and reads the unit columns too
    /// (`addUnits` true), so rows need all eight columns.
    /// </summary>
    internal phdBaseListCl<CaseTestProductStruc> ReadTestProducts(int conventionId) {
      bool connClosed = false;
      CaseTestProductStruc  workS = new CaseTestProductStruc();
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "cases.LoadTestProducts";
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inConventionId", conventionId);
      NewProductList();
      try {
        if (phdAdo.State != ConnectionState.Open) {
          phdAdo.openConnection();
          connClosed = true;
        }
        phdAdo.ExecuteReader();
        while (phdAdo.Read()) {
          fillWorkStruct(ref workS, true);
          productsList.AddFromRead(workS);
        }
        productsList.ListDirty = false;
      }
      catch (Exception ex) {
        throw new Exception("Current Case, CaseProducts ReadRows failed.", ex);
      }
      finally {
        if (connClosed && phdAdo.State != ConnectionState.Closed)
          phdAdo.closeConnection();
      }
      return productsList;
    }


    /// <summary>
    /// Executes nothing itself; it reads from whatever result the data-access object already holds,
    /// so a reader must have been opened before the call.
    /// </summary>
    internal void readCaseTestProducts() {
      NewProductList();
      try {
        readRows(phdAdo);
        productsList.ListDirty = false;
      }
      catch (Exception ex) {
        throw new Exception("Current Case, CaseProducts ReadRows failed.", ex);
      }
    }

    /// <summary>
    /// Passes the current case id with zone id 0; rows are read without units, so only product id
    /// and label are filled.
    /// </summary>
    internal void LoadCaseTestProducts() {
      bool opened = false;

      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("InCaseId", currentUser.CurrentCaseId);
      phdAdo.AddInputParameter<int>("InCorpZoneId", 0);
      phdAdo.CmdText = "cases.LoadTestProducts";
      phdAdo.CmdType = CommandType.StoredProcedure;
      NewProductList();

      try {
        if (phdAdo.State != ConnectionState.Open) {
          phdAdo.openConnection();
          opened = true;
        }
        phdAdo.ExecuteReader();
        readRows(phdAdo);
        productsList.ListDirty = false;
      }
      
      catch (Exception ex) {
        throw new Exception(ex.Message);
      }
      finally {
        if (opened && phdAdo.State == ConnectionState.Open) {
          phdAdo.closeConnection();
        } 
      }
    }
    private void addToIdList(int x) {
      if (ProductInParameters.Length > 0) {
        ProductInParameters.Append(", ");
      }
      IdList.Add(x);
      ProductInParameters.Append("@id" + IdList.Count.ToString());
    }
    /// <summary>
    /// Joins the `CaseTestProductId` of each held row with ", ", e.g. ids 3 and 8 give "3, 8"; an
    /// empty list gives an empty string, and no load is triggered.
    /// </summary>
    internal string ProductIdList() {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < productsList.Count; i++) {
        if (i > 0) { sb.Append(", "); };
        sb.Append(productsList[i].CaseTestProductId.ToString());
      }
      return sb.ToString();
    }
    private void readRows( IPhdAdo ado) {
      CaseTestProductStruc structure = new CaseTestProductStruc();
      while (phdAdo.Read()) {
        fillWorkStruct(ref structure);
        productsList.AddFromRead(structure);
      }
    }

    /// <summary>
    /// Reads by fixed position: 0 product id, 1 label, then with units 2/3 N unit id and label, 4/5
    /// D unit, 6/7 base unit; only unit labels are trimmed.
    /// </summary>
    private void fillWorkStruct(ref CaseTestProductStruc workStruct, bool addUnits = false) {
      workStruct.CorpProductId = phdAdo.GetInt32(0);
      workStruct.ProductLabel = phdAdo.GetString(1);

      if (addUnits) {
        workStruct.NUnitId = phdAdo.GetInt32(2);
        workStruct.NUnitLabel = phdAdo.GetString(3).Trim();
        workStruct.DUnitId = phdAdo.GetInt32(4);
        workStruct.DUnitLabel = phdAdo.GetString(5).Trim();
        workStruct.BaseUnitId = phdAdo.GetInt32(6);
        workStruct.BaseUnitLabel = phdAdo.GetString(7).Trim();
      }
    }

    private void NewProductList() {
      if (productsList == null)
        productsList = new phdBaseListCl<CaseTestProductStruc>();
      else {
        productsList.Clear();
      }
    }
  }
}
