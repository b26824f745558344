/*
 * Loads the corporate product display settings into a list, skipping the database when the cached
 * list is marked current and has rows. A load sets the procedure parameters, executes the reader,
 * then resolves column ordinals into static fields of `CorpProductDisplayConst`. `fillWorkStruct`
 * then reads every row by those positions. Colors arrive as integers and are converted, and stream
 * interest arrives as a byte and is cast to its enum.
 */
using System;
using System.Data;
using System.Linq;

using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;


namespace PRIVARA.PhdSql.Tables.CurrentCase {
  class CorpProductDisplayCl {
    IPhdAdo phdAdo;
    internal phdBaseListCl<CorpProductDisplayStruc> prodDisplayList;


    internal CorpProductDisplayCl() : this(phdSqlDalCl.CreatePhdSqlDal(true, "")) { }

    CurrentUserClass currentUser = CurrentUserClass.Instance;

    internal CorpProductDisplayCl(IPhdAdo ado) {
      phdAdo = ado;
      NewProdDisplayList();
    }
    /// <summary>
    /// True only when `UpdateGuidList.readIsCurrent` reports the `corp`/`ProductDisplay` data as
    /// current and the list already holds at least one row.
    /// </summary>
    public bool hasBeenLoaded() {
      bool retVal;
      retVal = UpdateGuidList.readIsCurrent("corp", "ProductDisplay");
      if (retVal) {
        if (this.prodDisplayList == null || this.prodDisplayList.Count < 1) {
          retVal = false;
        }
      }
      return retVal;
    }
    /// <summary>
    /// A fresh read clears the list after the connection is ready and before executing; the
    /// connection is closed only if this method opened it.
    /// </summary>
    internal void readCorpProductDisplay() {
      bool opened = false;
      if (hasBeenLoaded()) {
        return;
      }

      setupRead();
      try {
        if (phdAdo.State != ConnectionState.Open) {
          phdAdo.openConnection();
          opened = true;
        }
        prodDisplayList.Clear();
        phdAdo.ExecuteReader();
        // Positions are stored in shared static fields, so `readRows` and `fillWorkStruct` depend
        // on this having run against the current result set.
        PrimeOrdinals();
        readRows(phdAdo);
        prodDisplayList.ListDirty = false;
        phdAdo.CloseReader();
      }
      catch (Exception ex) {
        throw new Exception("Current Case, Load Corp Product Display Failed.", ex);
      }
      finally {
        if (opened)
          phdAdo.closeConnection();
      }
    }

    /// <summary>
    /// Uses the passed data-access object rather than the field, so a caller with its own reader
    /// can fill the list, but only after ordinals have been primed.
    /// </summary>
    internal void readRows(IPhdAdo ado) {
      CorpProductDisplayStruc structure = new CorpProductDisplayStruc();
      while (ado.Read()) {
        fillWorkStruct(ado, ref structure);
        prodDisplayList.AddFromRead(structure);
      }
    }
    protected void fillWorkStruct(IPhdAdo PhdAdoClass, ref CorpProductDisplayStruc workStruct) {
      workStruct.CorpProductDisplayId = PhdAdoClass.GetInt32(CorpProductDisplayConst.CorpProductDisplayIdPos);
      workStruct.CorpProductId = PhdAdoClass.GetInt32(CorpProductDisplayConst.corpProductIdPos);
      workStruct.CaseProjectionQualifierId = PhdAdoClass.GetInt32(CorpProductDisplayConst.caseProjectionQualifierIdPos);
      workStruct.DisplayAttr = PhdAdoClass.GetInt32(CorpProductDisplayConst.displayAttrPos);
      workStruct.ProdType = PhdAdoClass.GetInt32(CorpProductDisplayConst.prodTypePos);

      // Both color columns are stored as integers and turned into color values by
      // `ColorConvert.RBGToColor`.
      workStruct.ProductColor = ColorConvert.RBGToColor(PhdAdoClass.GetInt32(CorpProductDisplayConst.productColorPos));
      workStruct.ProductLine = PhdAdoClass.GetInt32(CorpProductDisplayConst.productLinePos);
      workStruct.PrintColor = ColorConvert.RBGToColor(PhdAdoClass.GetInt32(CorpProductDisplayConst.printColorPos));
      workStruct.ProductSymbol = PhdAdoClass.GetInt32(CorpProductDisplayConst.productSymbolPos);

      workStruct.ProductPLine = PhdAdoClass.GetInt32(CorpProductDisplayConst.productPLinePos);

      workStruct.HistSym = PhdAdoClass.GetBoolean(CorpProductDisplayConst.histSymPos);
      workStruct.ProjSym = PhdAdoClass.GetBoolean(CorpProductDisplayConst.projSymPos);
      workStruct.ProjOverHist = PhdAdoClass.GetBoolean(CorpProductDisplayConst.projOverHistPos);
      workStruct.CorpStreamId = PhdAdoClass.GetInt32(CorpProductDisplayConst.corpStreamIdPos);
      // The column is read as a byte and cast directly to `Stream_InterestEnum`.
      workStruct.StreamInterest = (Stream_InterestEnum)PhdAdoClass.GetByte(CorpProductDisplayConst.streamInterestPos);

    }

    private void PrimeOrdinals() {
      CorpProductDisplayConst.CorpProductDisplayIdPos = phdAdo.GetOrdinal("CorpProductDisplayId");
      CorpProductDisplayConst.corpProductIdPos = phdAdo.GetOrdinal("CorpProductId");
      CorpProductDisplayConst.caseProjectionQualifierIdPos = phdAdo.GetOrdinal("CaseProjectionQualifierId");
      CorpProductDisplayConst.displayAttrPos = phdAdo.GetOrdinal("DisplayAttr");
      CorpProductDisplayConst.prodTypePos = phdAdo.GetOrdinal("ProdType");
      CorpProductDisplayConst.productColorPos = phdAdo.GetOrdinal("ProductColor");
      CorpProductDisplayConst.productLinePos = phdAdo.GetOrdinal("ProductLine");
      CorpProductDisplayConst.printColorPos = phdAdo.GetOrdinal("PrintColor");
      CorpProductDisplayConst.productSymbolPos = phdAdo.GetOrdinal("ProductSymbol");
      CorpProductDisplayConst.productPLinePos = phdAdo.GetOrdinal("ProductPLine");
      CorpProductDisplayConst.histSymPos = phdAdo.GetOrdinal("HistSym");
      CorpProductDisplayConst.projSymPos = phdAdo.GetOrdinal("ProjSym");
      CorpProductDisplayConst.projOverHistPos = phdAdo.GetOrdinal("ProjOverHist");
      CorpProductDisplayConst.corpStreamIdPos = phdAdo.GetOrdinal("CorpStreamId");
      CorpProductDisplayConst.streamInterestPos = phdAdo.GetOrdinal("StreamInterest");
    }

    /// <summary>
    /// Only creates the list when missing; unlike the other loaders here, clearing happens in
    /// `readCorpProductDisplay`.
    /// </summary>
    private void NewProdDisplayList() {
      if (prodDisplayList == null)
        prodDisplayList = new phdBaseListCl<CorpProductDisplayStruc>();
    }
    private void setupRead() {
      phdAdo.clearParameters();
      // The procedure is called with product id -1 as its only parameter.
      phdAdo.AddInputParameter<int>("inProductId", -1);
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "corp.readProductDisplay";

    }
  }
}
