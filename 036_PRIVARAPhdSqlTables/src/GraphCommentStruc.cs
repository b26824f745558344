/*
 * Carries one graph comment record as a mutable value type. It holds ids, whether the comment is a
 * table comment or tied to a product, grid position and x-axis date, alignment, table style and
 * size, a pointer flag, the text, scenario, qualifier and stream settings, opacity and colour,
 * plus a RecordStatus and a NextInsertedId. Clear resets most fields to a blank state, Equals and
 * the == and != operators decide identity, and Compare and CompareTo sort by GraphCommentId alone.
 * Every assignment copies all fields, so edits to a copy do not reach the original.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;

using PRIVARA;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
  public struct GraphCommentStruc : IEquatable<GraphCommentStruc>, IComparer<GraphCommentStruc>, IComparable<GraphCommentStruc>
  {

    private int graphCommentId;
    private int caseId;
    private int graphId;
    private int corpProductId;
    private bool isTableComment;
    private bool isProductLinked;
    private GraphProdTypeEnum productType;
    private int zoneId;
    private bool isHorizontal;
    private double gridYPos;
    private double gridXPos;
    private DateTime xAxisDate;
    private int alignCode;
    private int tableStyle;
    private double tableWidth;
    private double tableHeigth;
    private bool pointerSym;
    private string comment;
    private int scenarioId;
    private int qualifierId;
    private int corpStreamId;
    /// <summary>
    /// This field backs SomeInterest, and Clear sets it to Int_Gross.
    /// </summary>
    private Stream_InterestEnum somesomeInterest;
    private double opacity;
    /// <summary>
    /// ProdColor is a public field with no property. Clear resets neither it nor Opacity, so both
    /// keep whatever values the struct already had.
    /// </summary>
    public Color ProdColor;
    private RecordStatus status;

    /// <summary>
    /// Clear resets NextInsertedId, but neither Equals nor Compare in this struct reads it.
    /// </summary>
    private int nextInsertedId;

    #region ALL_PUBLIC_PROPERTIES
    public int GraphCommentId
    {
      get { return graphCommentId; }
      set { graphCommentId = value; }
    }

    public int CaseId
    {
      get { return caseId; }
      set { caseId = value; }
    }

    public int GraphId
    {
      get { return graphId; }
      set { graphId = value; }
    }

    public int CorpProductId
    {
      get { return corpProductId; }
      set { corpProductId = value; }
    }

    public bool IsTableComment
    {
      get { return isTableComment; }
      set { isTableComment = value; }
    }

    public bool IsProductLinked
    {
      get { return isProductLinked; }
      set { isProductLinked = value; }
    }

    public GraphProdTypeEnum ProductType
    {
      get { return productType; }
      set { productType = value; }
    }

    public int ZoneId
    {
      get { return zoneId; }
      set { zoneId = value; }
    }

    public bool IsHorizontal
    {
      get { return isHorizontal; }
      set { isHorizontal = value; }
    }

    public double GridYPos
    {
      get { return gridYPos; }
      set { gridYPos = value; }
    }

    public double GridXPos
    {
      get { return gridXPos; }
      set { gridXPos = value; }
    }

    public DateTime XAxisDate
    {
      get { return xAxisDate; }
      set { xAxisDate = value; }
    }

    public int AlignCode
    {
      get { return alignCode; }
      set { alignCode = value; }
    }

    public int TableStyle
    {
      get { return tableStyle; }
      set { tableStyle = value; }
    }

    public double TableWidth
    {
      get { return tableWidth; }
      set { tableWidth = value; }
    }

    public double TableHeigth
    {
      get { return tableHeigth; }
      set { tableHeigth = value; }
    }

    public bool PointerSym
    {
      get { return pointerSym; }
      set { pointerSym = value; }
    }

    public string Comment
    {
      get { return comment; }
      set { comment = value; }
    }

    public int ScenarioId
    {
      get { return scenarioId; }
      set { scenarioId = value; }
    }

    public int QualifierId
    {
      get { return qualifierId; }
      set { qualifierId = value; }
    }

    public int CorpStreamId
    {
      get { return corpStreamId; }
      set { corpStreamId = value; }
    }

    public Stream_InterestEnum SomeInterest
    {
      get { return somesomeInterest; }
      set { somesomeInterest = value; }
    }

    public double Opacity
    {
      get { return opacity; }
      set { opacity = value; }
    }


    public RecordStatus Status
    {
     get { return status; }
     set { status = value; }
    }

    public int NextInsertedId
    {
        get { return nextInsertedId; }
        set { nextInsertedId = value; }
    }


    #endregion // PUBLIC_PROPERTIES
    #region ALL_PUBLIC_METHODS

    public void Clear()
    {
      // XAxisDate takes CurrentUser.DefaultDate rather than default(DateTime). Because Equals
      // compares XAxisDate, a cleared record and a default-constructed one differ there as well as
      // in the id and Comment.
      GraphCommentId = -1;
      CaseId = 0;
      GraphId = 0;
      CorpProductId = 0;
      IsTableComment = false;
      IsProductLinked = false;
      ProductType = GraphProdTypeEnum.None;
      ZoneId = 0;
      IsHorizontal = false;
      GridYPos = 0.0;
      GridXPos = 0.0;
      XAxisDate = CurrentUser.DefaultDate;
      AlignCode = 0;
      TableStyle = 0;
      TableWidth = 0.0;
      TableHeigth = 0.0;
      PointerSym = false;
      Comment = String.Empty;
      ScenarioId = 0;
      QualifierId = 0;
      NextInsertedId = 0;
      CorpStreamId = 0;
      SomeInterest = Stream_InterestEnum.Int_Gross;
      Status = RecordStatus.Clean;
    }


    public override bool Equals(Object struc)
    {
        return Equals((GraphCommentStruc)struc);
    }

    /// <summary>
    /// Both operators defer to the typed Equals, so == and != follow exactly its field list.
    /// </summary>
    public static bool operator ==(GraphCommentStruc leftSide, GraphCommentStruc rightSide)
    {
        return leftSide.Equals(rightSide);
    }

    public static bool operator !=(GraphCommentStruc leftSide, GraphCommentStruc rightSide)
    {
        return !leftSide.Equals(rightSide);
    }

    public override string ToString()
    {
        return "";
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }


    /// <summary>
    /// Covers the ids, the product link, placement, table style, width and height, the pointer flag, the
    /// text and QualifierId. ScenarioId, CorpStreamId, SomeInterest, Opacity, ProdColor, Status and
    /// NextInsertedId take no part, so records that differ only in those compare equal.
    /// </summary>
    public bool Equals(GraphCommentStruc struc)
    {
        // Then compare each critical field
        Boolean test_Result = true;

        if (this.GraphCommentId != struc.GraphCommentId)
        {
            return false;
        }

        if (this.CaseId != struc.CaseId)
        {
            return false;
        }

        if (this.GraphId != struc.GraphId)
        {
            return false;
        }

        if (this.CorpProductId != struc.CorpProductId)
        {
            return false;
        }

        if (this.IsTableComment != struc.IsTableComment)
        {
            return false;
        }

        if (this.IsProductLinked != struc.IsProductLinked)
        {
            return false;
        }

        if (this.ProductType != struc.ProductType)
        {
            return false;
        }

        if (this.ZoneId != struc.ZoneId)
        {
            return false;
        }

        if (this.IsHorizontal != struc.IsHorizontal)
        {
            return false;
        }

        // Positions and sizes are doubles compared exactly. Results that differ only by rounding,
        // such as 0.1 + 0.2 against 0.3, make two records unequal.
        if (this.GridYPos != struc.GridYPos)
        {
            return false;
        }

        if (this.GridXPos != struc.GridXPos)
        {
            return false;
        }

        // DateTime equality compares ticks only, so two dates with the same ticks but different
        // Kind count as equal.
        if (this.XAxisDate != struc.XAxisDate)
        {
            return false;
        }

        if (this.AlignCode != struc.AlignCode)
        {
            return false;
        }

        if (this.TableStyle != struc.TableStyle)
        {
            return false;
        }

        if (this.TableWidth != struc.TableWidth)
        {
            return false;
        }

        if (this.TableHeigth != struc.TableHeigth)
        {
            return false;
        }

        if (this.PointerSym != struc.PointerSym)
        {
            return false;
        }

        // The text comparison is ordinal and case-sensitive, and a null Comment does not equal
        // String.Empty.
        if (this.Comment != struc.Comment)
        {
            return false;
        }

        if (this.QualifierId != struc.QualifierId)
        {
            return false;
        }

        return test_Result;
    }

    /// <summary>
    /// The current instance is passed as the left side, so a.CompareTo(b) &lt; 0 means a sorts
    /// before b.
    /// </summary>
    public int CompareTo(GraphCommentStruc ls)
    {
      return Compare(this, ls);
    }


    /// <summary>
    /// Only GraphCommentId decides order. For example, ids 12, -1 and 4 sort as -1, 4, 12, so
    /// cleared records (id -1) come first. Records with the same id compare 0 even when their text
    /// differs.
    /// </summary>
    public int Compare(GraphCommentStruc ls, GraphCommentStruc rs)
    {
      int result = 0;
      result = ls.GraphCommentId.CompareTo(rs.GraphCommentId);
      return result;
    }


    #endregion // PUBLIC_METHODS


  }
}
