/*
 * Holds one Corp.ProductDisplay row as a value type: private fields behind plain get/set
 * properties, two public color fields, and a Status that tells the table class whether to insert,
 * update or delete the row. Because it is a struct, each assignment makes an independent copy,
 * which is why the table class writes updated rows back into its list. Equality compares the id
 * and twelve display columns. Ordering sorts by CorpProductId, then ProdType, CorpStreamId and
 * StreamInterest.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp {
  public struct CorpProductDisplayStruc: IEquatable<CorpProductDisplayStruc>, IComparer<CorpProductDisplayStruc>, IComparable<CorpProductDisplayStruc> {

    #region --- Data Members ---
    private int _CorpProductDisplayId;
    private int _CorpProductId;
    private int _CaseProjectionQualifierId;
    private int _DisplayAttr;
    private int _ProdType;
    /// <summary>
    /// The colors are public fields rather than properties; the table class packs them to int for
    /// storage.
    /// </summary>
    public System.Windows.Media.Color ProductColor;
    private int _ProductLine;
    public System.Windows.Media.Color PrintColor;
    private int _ProductSymbol;
    private int _ProductPLine;
    private bool _HistSym;
    private bool _ProjSym;
    private bool _ProjOverHist;
    private int _CorpStreamId;
    private Stream_InterestEnum _StreamInterest;
    private RecordStatus _status;
    /// <summary>
    /// Zeroed by Clear; nothing else in the shown code sets or reads it.
    /// </summary>
    private int nextInsertedId;
    #endregion --- Data Members ---


    /// <summary>
    /// A struct made with new holds zero in every field. Clear must be called to get the -1 id,
    /// Transparent colors and Clean status. StreamInterest is set to the enum's zero value.
    /// </summary>
    public void Clear() {
      this.CorpProductDisplayId = -1;
      this.CorpProductId = 0;
      this.CaseProjectionQualifierId = 0;
      this.DisplayAttr = 0;
      this.ProdType = 0;
      this.ProductColor = System.Windows.Media.Colors.Transparent;
      this.ProductLine = 0;
      this.PrintColor = System.Windows.Media.Colors.Transparent;
      this.ProductSymbol = 0;
      this.ProductPLine = 0;
      this.HistSym = false;
      this.ProjSym = false;
      this.ProjOverHist = false;
      this.NextInsertedId = 0;
      this.CorpStreamId = 0;
      this.StreamInterest = 0;
      this.Status = RecordStatus.Clean;
    }

    #region --- Properties ---
    /// <summary>
    /// Unique CorpProductDisplayId Record Id.
    /// </summary>
    public int CorpProductDisplayId {
      get {
        return _CorpProductDisplayId;
      }
      set {
        _CorpProductDisplayId = value;
      }
    }
    public int CorpProductId {
      get {
        return _CorpProductId;
      }
      set {
        _CorpProductId = value;
      }
    }
    public int CaseProjectionQualifierId {
      get {
        return _CaseProjectionQualifierId;
      }
      set {
        _CaseProjectionQualifierId = value;
      }
    }
    public int DisplayAttr {
      get {
        return _DisplayAttr;
      }
      set {
        _DisplayAttr = value;
      }
    }
    public int ProdType {
      get {
        return _ProdType;
      }
      set {
        _ProdType = value;
      }
    }
    public int ProductLine {
      get {
        return _ProductLine;
      }
      set {
        _ProductLine = value;
      }
    }
    public int ProductSymbol {
      get {
        return _ProductSymbol;
      }
      set {
        _ProductSymbol = value;
      }
    }
    public int ProductPLine {
      get {
        return _ProductPLine;
      }
      set {
        _ProductPLine = value;
      }
    }
    public bool HistSym {
      get {
        return _HistSym;
      }
      set {
        _HistSym = value;
      }
    }
    public bool ProjSym {
      get {
        return _ProjSym;
      }
      set {
        _ProjSym = value;
      }
    }
    public bool ProjOverHist {
      get {
        return _ProjOverHist;
      }
      set {
        _ProjOverHist = value;
      }
    }
    public int CorpStreamId {
      get {
        return _CorpStreamId;
      }
      set {
        _CorpStreamId = value;
      }
    }
    public Stream_InterestEnum StreamInterest {
      get {
        return _StreamInterest;
      }
      set {
        _StreamInterest = value;
      }
    }
    /// <summary>
    /// Drives the Insert, Change and Delete branches in setAll, setById and DeleteByPk; UpsertTable
    /// resets it to Clean.
    /// </summary>
    public RecordStatus Status {
      get {
        return _status;
      }
      set {
        _status = value;
      }
    }

    public int NextInsertedId {
      get {
        return nextInsertedId;
      }
      set {
        nextInsertedId = value;
      }
    }
    #endregion --- Properties ---

    #region --- Object Overrides ---
    /// <summary>
    /// Null or any other type returns false.
    /// </summary>
    public override bool Equals(object struc) {
      // A boxed CorpProductDisplayStruc is unboxed and compared field by field; anything else
      // gives false.
      return (struc is CorpProductDisplayStruc && Equals((CorpProductDisplayStruc)struc));
    }

    public static bool operator ==(CorpProductDisplayStruc leftSide, CorpProductDisplayStruc rightSide) {
      return leftSide.Equals(rightSide);
    }

    public static bool operator !=(CorpProductDisplayStruc leftSide, CorpProductDisplayStruc rightSide) {
      return !(leftSide.Equals(rightSide));
    }

    public override string ToString() {
      return "";
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }
    #endregion --- Object Overrides ---

    #region --- IEquatable methods ---
    /// <summary>
    /// Returns false at the first differing field. CorpStreamId, StreamInterest, Status and
    /// NextInsertedId are not compared, so two rows that differ only in CorpStreamId, or in Status,
    /// are equal.
    /// </summary>
    public bool Equals(CorpProductDisplayStruc struc) {
      bool isEqual = true;

      if (this.CorpProductDisplayId != struc.CorpProductDisplayId) {
        return false;
      }
      if (this.CorpProductId != struc.CorpProductId) {
        return false;
      }
      if (this.CaseProjectionQualifierId != struc.CaseProjectionQualifierId) {
        return false;
      }
      if (this.DisplayAttr != struc.DisplayAttr) {
        return false;
      }
      if (this.ProdType != struc.ProdType) {
        return false;
      }
      if (this.ProductColor != struc.ProductColor) {
        return false;
      }
      if (this.ProductLine != struc.ProductLine) {
        return false;
      }
      if (this.PrintColor != struc.PrintColor) {
        return false;
      }
      if (this.ProductSymbol != struc.ProductSymbol) {
        return false;
      }
      if (this.ProductPLine != struc.ProductPLine) {
        return false;
      }
      if (this.HistSym != struc.HistSym) {
        return false;
      }
      if (this.ProjSym != struc.ProjSym) {
        return false;
      }
      if (this.ProjOverHist != struc.ProjOverHist) {
        return false;
      }
      return isEqual;
    }
    #endregion --- IEquatable methods ---

    #region --- IComparable methods ---
    /// <summary>
    /// Delegates to Compare with this struct as the left side.
    /// </summary>
    public int CompareTo(CorpProductDisplayStruc ls) {
      return this.Compare(this, ls);
    }
    #endregion --- IComparable methods ---

    #region --- IComparer Methods ---
    /// <summary>
    /// Each key is used only when the previous ones tie. For example, rows (CorpProductId 3,
    /// ProdType 2) and (3, 5) compare as negative from ProdType alone. StreamInterest is compared
    /// by its enum values.
    /// </summary>
    public int Compare(CorpProductDisplayStruc ls, CorpProductDisplayStruc rs) {
      int orderAscending = (ls.CorpProductId.CompareTo(rs.CorpProductId));
      if (orderAscending == 0) {
        orderAscending = (ls.ProdType.CompareTo(rs.ProdType));
        if (orderAscending == 0) {
          orderAscending = (ls.CorpStreamId.CompareTo(rs.CorpStreamId));
          if (orderAscending == 0) {
            orderAscending = (ls.StreamInterest.CompareTo(rs.StreamInterest));
          }
        }
      }

      return orderAscending;
    }
    #endregion --- IComparer Methods ---
  }
}
