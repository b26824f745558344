/*
 * Holds one qualified product of a case, with its units, qualifier, phase configuration and
 * projection settings, plus a record status. Setting Status to Clean announces the change through
 * the shared event manager unless EventsOff is set. The constructor calls Clear, which resets most
 * ids to the failure code and labels to empty. Two orderings are offered: CompareTo by product id
 * alone, and Compare by projection qualifier id, then product id.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// An class containing database structure and related business knowledge for the: [Cases].[QualifierProduct]database table.
  /// </summary>
  public class QualifiedProductsStruc : IComparer<QualifiedProductsStruc>, IComparable<QualifiedProductsStruc>
  {
    /// <summary>
    /// Taken from the shared PhdEventMgrCl.EventManager when the object is built.
    /// </summary>
    private PhdEventMgrCl evMgr = PhdEventMgrCl.EventManager;
    /// <summary>
    /// When true, setting Status to Clean fires no event; Clear does not reset it.
    /// </summary>
    public bool EventsOff { get; set; }

    private RecordStatus status { get; set; }
    public RecordStatus Status 
    {
      get { return status; }
      set
      {
        // Once the status is Insert it stays Insert; the event below still fires on Clean, so an
        // inserted record still announces itself.
        if (status != RecordStatus.Insert)
        {
          status = value;
        }
        if (!EventsOff && value == RecordStatus.Clean)
        {
          // Listeners of CaseQualifiedProductListChanged receive this object and the label Case
          // Qualified Product.
          PhdDbEventArgs<QualifiedProductsStruc> args = new PhdDbEventArgs<QualifiedProductsStruc>(this, "Case Qualified Product");
          evMgr.Fire("CaseQualifiedProductListChanged", this, args);
        }
      }
    }



    public int CaseCaseId { get; set; }

    public int CseQualifierProductId { get; internal set; }
    public int ProductId { get; set; }


    public string ProductLabel { get; set; }
    public Product_TypesEnum ProductType { get; set; }
    public History_BasisEnum HistoryBasis { get; set; }
    public Projection_BasisEnum ProjectionBasis { get; set; }
    public int CorpConventionUnitId { get; internal set; }
    public int NUnitId { get; internal set; }
    public string NBaseUnitLabel { get; internal set; }
    public int NBaseUnitId { get; internal set; }
    public string NUnitLabel { get; internal set; }

    public int DUnitId { get; internal set; }


    public string DUnitLabel { get; internal set; }
    public int CorpConvertId { get; internal set; }
    public int CaseProjectionQualiferiId { get; set; }
    public int CorpQualifierId { get; internal set; }
    public string CorpQualifierLabel { get; internal set; }

    public int ModelPhaseConfigId { get; internal set; }
    public string ModelPhaseConfiglabel { get; internal set; }

    public int EvaluationOrder { get; set; }

    public bool LockMajorEur { get; set; }


    public int DecimalPlaces { get; set; }

    public bool ProjectionHasPrecedence { get; set; }

    public bool IsConfigured { get; internal set; }

    public string ProductTypeLabel { get; set; }

    public string XMLForm { get; set; }

    public byte[] BinForm { get; set; }

    public bool Dirty { get; internal set; }

    /// <summary>
    /// Public Constructor
    /// </summary>
    public QualifiedProductsStruc()
    {
      Clear();
    }

    /// <summary>
    /// Clears the entire object
    /// </summary>
    public void Clear()
    {
      // CaseCaseId, CseQualifierProductId, the base unit fields, DecimalPlaces,
      // ProjectionHasPrecedence, IsConfigured, ProductTypeLabel, the forms, Dirty and the status
      // are left as they were.
      ProductId = (int)OpdCode.Failure;
      ProductLabel = string.Empty;
      ProductType = Product_TypesEnum.Non_Gas;
      HistoryBasis = History_BasisEnum.None;
      ProjectionBasis = Projection_BasisEnum.Basis_Time;
      // CorpConventionUnitId is set to a literal -1, not to the failure code.
      CorpConventionUnitId = -1;
      NUnitId = (int)OpdCode.Failure;
      NUnitLabel = string.Empty;
      DUnitId = (int)OpdCode.Failure;
      DUnitLabel = string.Empty;
      CorpConvertId = (int)OpdCode.Failure;
      CaseProjectionQualiferiId = (int)OpdCode.Failure;
      CorpQualifierId = (int)OpdCode.Failure;
      CorpQualifierLabel = string.Empty;
      ModelPhaseConfigId = (int)OpdCode.Failure;
      ModelPhaseConfiglabel = string.Empty;
      EvaluationOrder = (int)OpdCode.Failure;
      LockMajorEur = false;
    }

    /// <summary>
    /// CompareTo method, used only for generic objects
    /// </summary>
    /// <param name="qpStruc"></param>
    /// <returns></returns>
    public int CompareTo(QualifiedProductsStruc qpStruc)
    {
      int retval = 0;
      // Only ProductId counts: products 3 and 5 give -1, and two structures with product 5 give 0
      // whatever their qualifier.
      if (ProductId > qpStruc.ProductId)
      {
        retval = 1;
      }
      else if (ProductId < qpStruc.ProductId)
      {
        retval = -1;
      }
      return retval;
    }

    /// <summary>
    /// Sorting method, not used
    /// </summary>
    /// <param name="ls"></param>
    /// <param name="rs"></param>
    /// <returns></returns>
    public int Compare(QualifiedProductsStruc ls, QualifiedProductsStruc rs)
    {
      // Orders by projection qualifier id first: (1, 9) sorts before (2, 4), and (2, 4) before (2,
      // 7).
      int retval = ls.CaseProjectionQualiferiId.CompareTo(rs.CaseProjectionQualiferiId);
      if (retval == 0)
      {
        retval = ls.ProductId.CompareTo(rs.ProductId);
      }
      return retval;
    }


  }
}
