/*
 * Loads oil-equivalence values from the corp.read_OilEquivalence procedure into a work list. It
 * saves the edited ones by sending a DataTable to the corp.upsert_oilEquiv procedure as a
 * table-valued parameter. Reads look up column positions by name in OilEquivClConst, while writes
 * place values by that class's fixed column positions. A separate helper takes corporate products
 * from the CorpProductClass singleton, filters them and keeps them in a list cached for the life
 * of the singleton.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Data;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Corp {
  public class OilEquivCl : phdSqlBaseTable<OilEquivStruc> {

    /// <summary>
    /// Cache filled by ReadOilEquivProducts and never cleared in this class.
    /// </summary>
    List<OilEquivProduct> oilEquivProducts;

    public static OilEquivCl Instance {
      get { return instance; }
    }

    /// <summary>
    /// The constructor is private, so this static object is the only instance.
    /// </summary>
    private static readonly OilEquivCl instance = new OilEquivCl();


    private OilEquivCl () {
      oilEquivProducts = new List<OilEquivProduct>();
    }

    #region overrides

    /// <summary>
    /// Runs the procedure on a read connection and appends each row via AddFromRead. Ordinals are
    /// primed after ExecuteReader because they come from that reader. Errors are rethrown with the
    /// original exception as inner, and CloseConn receives false if the open failed.
    /// </summary>
    public override phdBaseListCl<OilEquivStruc> getAll() {

      Boolean      connIsOpen = false;

      PhdAdoClass.clearParameters();

      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "corp.read_OilEquivalence";

      try {

        connIsOpen = base.OpenConn(false);

        PhdAdoClass.ExecuteReader();

        OilEquivClConst.PrimeOrdinals(base.PhdAdoClass);
        while (PhdAdoClass.Read()) {

          fillWorkStruc();

          workList.AddFromRead(workStruct);
        }

      }
      catch (Exception ex) {
        throw new Exception("Read of the units failed.", ex);
      }
      finally {
        CloseConn(connIsOpen, false);
      }
      return workList;
    }

    /// <summary>
    /// The product list is read only while the cache is empty. If the filter keeps no products, the
    /// cache stays empty and the next call reads again. Once filled, every call returns the same
    /// list object.
    /// </summary>
    public List<OilEquivProduct> ReadOilEquivProducts() {

      OilEquivProduct oilEquivProduct;

      CorpProductClass tmpCorpProductList = CorpProductClass.CorpProductClassInstance;

      if (oilEquivProducts.Count <= 0) {
        tmpCorpProductList.getAll();

        for (int i = 0; i < tmpCorpProductList.Count; i++) {
          if (oilEquivProductFiter(tmpCorpProductList.WorkList[i])) {
            oilEquivProduct = new OilEquivProduct();
            oilEquivProduct.CorpProductId = tmpCorpProductList.WorkList[i].CorpProductId;
            oilEquivProduct.Label = tmpCorpProductList.WorkList[i].Label;

            oilEquivProducts.Add(oilEquivProduct);
          }
        }
      }

      return oilEquivProducts;
    }

    /// <summary>
    /// Keeps Non_Gas (liquid volume) products only. The ids 0 and 2 are always excluded.
    /// </summary>
    bool oilEquivProductFiter(CorpProductStruc struc) {
      bool rv = true;

      if (struc.CorpProductId == 0) {
        rv = false;
      }

      if (struc.CorpProductId == 2) {
        rv = false;
      }

      if (struc.TypeOf != Product_TypesEnum.Non_Gas) {
        rv = false;
      }

      return rv;
    }

    /// <summary>
    /// Builds a table of only the non-Clean records and calls the procedure only when at least one
    /// row exists. Afterwards every record, including those already clean, is set to Clean. A
    /// failed write throws before that loop, so the statuses stay pending.
    /// </summary>
    public override void setAll() {

      DataTable updateDt = buildUpdateTable();

      fillUpdateTable(updateDt);

      if (updateDt.Rows.Count > 0) {

        writeOilEquiv(updateDt);

        /// change all of the statuses back to Fill

        for (int i = 0; i < base.workList.Count; i++) {
          workList[i].Status = RecordStatus.Clean; 
        }

      }

    }

    /// <summary>
    /// Sends the whole table in one call as parameter inTable of type Corp.OilEquivType. On failure
    /// TransactionError is set and the original exception is kept as inner.
    /// </summary>
    private void writeOilEquiv (DataTable dt) {

      Boolean      connIsOpen = false;

      PhdAdoClass.clearParameters();

      PhdAdoClass.AddTableParameterByType(
        "inTable",
        "Corp.OilEquivType",
        dt);

      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "corp.upsert_oilEquiv";

      try {

        connIsOpen = base.OpenConn(false);

        PhdAdoClass.ExecuteNonQuery();

      }
      catch (Exception ex) {
        PhdAdoClass.TransactionError = true;
        throw new Exception("Unable to update the Oil Equivalence values.", ex);
      }
      finally {
        CloseConn(connIsOpen, false);
      }

    }

    /// <summary>
    /// Each row carries the product label, the value and the record status cast to int. The status
    /// goes into the rowAction column, which lets the procedure tell the kinds of change apart per
    /// row.
    /// </summary>
    private void fillUpdateTable(DataTable dt) {
      DataRow dtRow;

      for (int i = 0; i < workList.Count; i++) {

        if (this.workList[i].Status != RecordStatus.Clean) {

          dtRow = dt.NewRow();

          dtRow.SetField< string>(
            OilEquivClConst.productLabelColumnPos, 
            workList[i].productLabel);
          dtRow.SetField< double>(
            OilEquivClConst.EquivValueColumnPos, 
            workList[i].EquivValue);
          dtRow.SetField< int>(
            OilEquivClConst.StatusColumnPos, 
            (int)workList[i].Status);
          dt.Rows.Add(dtRow);
        }
      }
    }

    #endregion // overrides

    #region helper methods

    /// <summary>
    /// Column order must match productLabelColumnPos, EquivValueColumnPos and StatusColumnPos (0,
    /// 1, 2), since fillUpdateTable sets fields by position.
    /// </summary>
    private DataTable buildUpdateTable() {

      DataTable dt = new DataTable();

      DataColumn dataColumn;

      dataColumn = new DataColumn(
        "productLabel", System.Type.GetType("System.String"));
      dt.Columns.Add(dataColumn);

      dataColumn = new DataColumn(
        "equivValue", System.Type.GetType("System.Double"));
      dt.Columns.Add(dataColumn);

      dataColumn = new DataColumn(
        "rowAction", System.Type.GetType("System.Int32"));
      dt.Columns.Add(dataColumn);

      return dt;
    }


    /// <summary>
    /// Builds a new struc from the current row using the primed ordinals. The result is both stored
    /// in workStruct and returned, and getAll reads workStruct.
    /// </summary>
    private OilEquivStruc fillWorkStruc() {

      workStruct = new OilEquivStruc();

      workStruct.CorpProductId = 
        base.PhdAdoClass.GetInt32(OilEquivClConst.CorpProductIdPos);
      
      workStruct.ProductLabel = 
        base.PhdAdoClass.GetString(OilEquivClConst.Product_LabelPos).Trim();

      workStruct.UnitLabel = 
        base.PhdAdoClass.GetString(OilEquivClConst.Unit_LabelPos).Trim();

      workStruct.EquivValue = 
        base.PhdAdoClass.GetDouble(OilEquivClConst.EquivValuePos);

      return workStruct;
    }

    private void prepRead() {
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "Corp.read_OilEquivalence";

      PhdAdoClass.clearParameters();
    }

    #endregion

  }

  #region Support classes

  /// <summary>
  /// Read positions are looked up by the procedure's column names, two of which contain spaces. The
  /// three write positions are fixed indexes into buildUpdateTable's columns. Every field is a
  /// public static, so it is shared process-wide.
  /// </summary>
  public static class OilEquivClConst {
    
    public static int CorpProductIdPos;
    public static int Product_LabelPos;
    public static int Unit_LabelPos;
    public static int EquivValuePos;
    
    public static void PrimeOrdinals(IPhdAdo ado) {
      
      CorpProductIdPos = ado.GetOrdinal("CorpProductId");
      Product_LabelPos = ado.GetOrdinal("Product Label");
      Unit_LabelPos = ado.GetOrdinal("Unit Label");
      EquivValuePos = ado.GetOrdinal("EquivValue");
    }

    public static int productLabelColumnPos = 0;
    public static int EquivValueColumnPos = 1;
    public static int StatusColumnPos = 2;
  }

  public class OilEquivProduct {

    public int CorpProductId { get; set; }
    public string Label { get; set; }

    public OilEquivProduct () { }
  }

  #endregion

}
