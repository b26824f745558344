/*
 * Carries one graph product row as a mutable value type. It holds the graph and product ids,
 * template and view product links, draw order, label, history, forecast and end-label flags, plot
 * method, y phase, zone, scaling and y limits, daily and cumulative plotting, product type, stream
 * category, stream, interest, normalization, phase and title position, plus a RecordStatus and a
 * NextInsertedId. Clear blanks most fields, Equals and the == and != operators compare the fields
 * from GraphId through PlotCum, and Compare and CompareTo sort by GraphId and then GraphProductId.
 * Assignment copies the whole struct, so changes to a copy do not reach a stored element.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using System.Windows;

using PRIVARA;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
  public struct GraphProductStruc : IEquatable<GraphProductStruc>, IComparer<GraphProductStruc>, IComparable<GraphProductStruc>
  {

    private int graphId;
    private int graphProductId;
    private int graphTemplateProductId;
    private int graphViewProductId;
    private int productOrder;
    private bool showLabel;
    private bool graphHistory;
    private bool graphForcast;
    private bool graphEndLabel;
    /// <summary>
    /// The field is a short and the property is declared as Int16, which is the same type.
    /// </summary>
    private short plotMethod;
    private int yPhase;
    private int zoneId;
    private int autoScale;
    private int yAttrib;
    private double minY;
    private double maxY;
    private bool plotDaily;
    private int productType;
    private bool plotCum;
    private int corpStreamCategoryId;
    private int corpStreamId;
    private Stream_InterestEnum streamInterest;
    private int normalizeId;
    private bool notInPhase;
    private TitlePositionEnum titlePosition;
    private RecordStatus status;

    private int nextInsertedId;

    #region ALL_PUBLIC_PROPERTIES
    public int GraphId
    {
      get { return graphId; }
      set { graphId = value; }
    }

    public int GraphProductId
    {
      get { return graphProductId; }
      set { graphProductId = value; }
    }

    public int GraphTemplateProductId
    {
      get { return graphTemplateProductId; }
      set { graphTemplateProductId = value; }
    }

    public int GraphViewProductId
    {
      get { return graphViewProductId; }
      set { graphViewProductId = value; }
    }

    public int ProductOrder
    {
      get { return productOrder; }
      set { productOrder = value; }
    }

    public bool ShowLabel
    {
      get { return showLabel; }
      set { showLabel = value; }
    }

    public bool GraphHistory
    {
      get { return graphHistory; }
      set { graphHistory = value; }
    }

    public bool GraphForcast
    {
      get { return graphForcast; }
      set { graphForcast = value; }
    }

    public bool GraphEndLabel
    {
      get { return graphEndLabel; }
      set { graphEndLabel = value; }
    }

    public Int16 PlotMethod
    {
      get { return plotMethod; }
      set { plotMethod = value; }
    }

    public int YPhase
    {
      get { return yPhase; }
      set { yPhase = value; }
    }

    public int ZoneId
    {
      get { return zoneId; }
      set { zoneId = value; }
    }

    public int AutoScale
    {
      get { return autoScale; }
      set { autoScale = value; }
    }

    public int YAttrib
    {
      get { return yAttrib; }
      set { yAttrib = value; }
    }

    public double MinY
    {
      get { return minY; }
      set { minY = value; }
    }

    public double MaxY
    {
      get { return maxY; }
      set { maxY = value; }
    }

    public bool PlotDaily
    {
      get { return plotDaily; }
      set { plotDaily = value; }
    }

    /// <summary>
    /// ProdType is a plain int here, backed by the productType field, and Equals does compare it.
    /// </summary>
    public int ProdType
    {
      get { return productType; }
      set { productType = value; }
    }

    public bool PlotCum
    {
      get { return plotCum; }
      set { plotCum = value; }
    }

    public int CorpStreamCategoryId
    {
      get { return corpStreamCategoryId; }
      set { corpStreamCategoryId = value; }
    }

    public int CorpStreamId
    {
      get { return corpStreamId; }
      set { corpStreamId = value; }
    }

    public Stream_InterestEnum StreamInterest
    {
      get { return streamInterest; }
      set { streamInterest = value; }
    }

    public int NormalizeId
    {
      get { return normalizeId; }
      set { normalizeId = value; }
    }

    public bool NotInPhase
    {
      get { return notInPhase; }
      // Only code in the same assembly can set NotInPhase. Clear does not reset it and Equals does
      // not compare it.
      internal set { notInPhase = value; }
    }

    public TitlePositionEnum TitlePosition
    {
     get { return titlePosition; }
     set { titlePosition = value; }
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
      // Both ids become -1. CorpStreamCategoryId, NormalizeId, NotInPhase and TitlePosition are
      // left unchanged. CorpStreamId and StreamInterest are reset even though Equals reads neither
      // of them.
      GraphId = -1;
      GraphProductId = -1;
      GraphTemplateProductId = 0;
      GraphViewProductId = 0;
      ProductOrder = 0;
      ShowLabel = false;
      GraphHistory = false;
      GraphForcast = false;
      GraphEndLabel = false;
      PlotMethod = 0;
      YPhase = 0;
      ZoneId = 0;
      AutoScale = 0;
      YAttrib = 0;
      MinY = 0.0;
      MaxY = 0.0;
      PlotDaily = false;
      ProdType = 0;
      PlotCum = false;
      CorpStreamId = 0;
      StreamInterest = Stream_InterestEnum.Int_Gross;
      NextInsertedId = 0;
      Status = RecordStatus.Clean;
    }


    public override bool Equals(Object struc)
    {
        return Equals((GraphProductStruc)struc);
    }

    /// <summary>
    /// Both operators call the typed Equals, so they share its field list.
    /// </summary>
    public static bool operator ==(GraphProductStruc leftSide, GraphProductStruc rightSide)
    {
        return leftSide.Equals(rightSide);
    }

    public static bool operator !=(GraphProductStruc leftSide, GraphProductStruc rightSide)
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
    /// The stream category, stream, interest, normalization, phase, title position, Status and
    /// NextInsertedId are not checked. Records that differ only in those fields compare equal.
    /// </summary>
    public bool Equals(GraphProductStruc struc)
    {
        // Then compare each critical field
        Boolean test_Result = true;

        if (this.GraphId != struc.GraphId)
        {
            return false;
        }

        if (this.GraphProductId != struc.GraphProductId)
        {
            return false;
        }

        if (this.GraphTemplateProductId != struc.GraphTemplateProductId)
        {
            return false;
        }

        if (this.GraphViewProductId != struc.GraphViewProductId)
        {
            return false;
        }

        if (this.ProductOrder != struc.ProductOrder)
        {
            return false;
        }

        if (this.ShowLabel != struc.ShowLabel)
        {
            return false;
        }

        if (this.GraphHistory != struc.GraphHistory)
        {
            return false;
        }

        if (this.GraphForcast != struc.GraphForcast)
        {
            return false;
        }

        if (this.GraphEndLabel != struc.GraphEndLabel)
        {
            return false;
        }

        if (this.PlotMethod != struc.PlotMethod)
        {
            return false;
        }

        if (this.YPhase != struc.YPhase)
        {
            return false;
        }

        if (this.ZoneId != struc.ZoneId)
        {
            return false;
        }

        if (this.AutoScale != struc.AutoScale)
        {
            return false;
        }

        if (this.YAttrib != struc.YAttrib)
        {
            return false;
        }

        // The y limits are doubles compared exactly, so a rounding difference alone makes two
        // records unequal.
        if (this.MinY != struc.MinY)
        {
            return false;
        }

        if (this.MaxY != struc.MaxY)
        {
            return false;
        }

        if (this.PlotDaily != struc.PlotDaily)
        {
            return false;
        }

        if (this.ProdType != struc.ProdType)
        {
            return false;
        }

        if (this.PlotCum != struc.PlotCum)
        {
            return false;
        }

        return test_Result;
    }

    /// <summary>
    /// The current instance is the left side of Compare, so a negative result means this record
    /// sorts first.
    /// </summary>
    public int CompareTo(GraphProductStruc ls)
    {
      return Compare(this, ls);
    }


    /// <summary>
    /// Unlike the other structs' Compare methods, this one does not use NextInsertedId. For
    /// example, (GraphId 2, product 7) against (2, 5) ties on GraphId, then 7 &gt; 5 gives a
    /// positive result, so it sorts after. (1, 99) still comes before both, because GraphId is
    /// checked first.
    /// </summary>
    public int Compare(GraphProductStruc ls, GraphProductStruc rs)
    {
      int result = 0;
      result = ls.GraphId.CompareTo(rs.GraphId);
      if (result == 0)
      {
        result = ls.GraphProductId.CompareTo(rs.GraphProductId);
      } // if (result == 0)

      return result;
    }



    #endregion // PUBLIC_METHODS


  }
}
