/*
 * Wraps a QualifiedProductsStruc record for a product in the current case and exposes its ids and
 * labels. Formula and history dates are fetched from the CaseEco engine on demand. Display labels
 * are derived from the raw record text, and the explicit operators convert between this wrapper
 * and the record types. GetById looks a product up among the current case's qualified products,
 * and GetUom builds on it to return a unit label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels;

public class QualifiedProductCl : PhdBaseCl<QualifiedProductCl>, IComparer<QualifiedProductCl>
{
    private readonly CaseEco _caseEco;

    public QualifiedProductsStruc WorkStruc;

    public int DisplayDecPlaces => WorkStruc.DecimalPlaces;

    public int CaseProductId => WorkStruc.ProductId;

    public int CaseProjectionQualiferiId => WorkStruc.CaseProjectionQualiferiId;

    public int CorpConventionUnitId => WorkStruc.CorpConventionUnitId;

    public int CorpConvertId => WorkStruc.CorpConvertId;

    public int CorpProductId => WorkStruc.ProductId;

    public int CorpQualifierId => WorkStruc.CorpQualifierId;

    public string CorpQualifierLabel => WorkStruc.CorpQualifierLabel;

    public int DUnitId => WorkStruc.DUnitId;

    public string DUnitLabel => WorkStruc.DUnitLabel;

    /// <summary>
    /// Numerator and denominator labels are joined only when the denominator has text. For example,
    /// "bbl" and " d " give "bbl/d", while a blank denominator gives just "bbl".
    /// </summary>
    public string UnitLabel => DUnitLabel.Trim().Length >= 1 ? NUnitLabel.Trim() + "/" + DUnitLabel.Trim() : NUnitLabel.Trim();

    public History_BasisEnum HistoryBasis => WorkStruc.HistoryBasis;

    /// <summary>
    /// The engine is queried only for the Hist_Form history basis, and then on every read; for any
    /// other basis the cached _formula is returned, and it starts empty. With a model phase
    /// configuration, it first asks for the model formula of the first model product with a
    /// matching CorpProductId. If that yields nothing, it falls back to the case and scenario
    /// formula. A null result becomes empty before trimming.
    /// </summary>
    public string Formula
    {
        get
        {
            if (HistoryBasis == History_BasisEnum.Hist_Form)
            {
                if (WorkStruc.ModelPhaseConfigId > 0)
                {
                    var source = CurrentCaseClass.CurrentCaseClassInstance.ModelPhaseData.Products.Where(x => x.CorpProductId == CorpProductId).ToList();
                    if (source.Any())
                    {
                        _caseEco.GetModelFormula(source.First().ModelPhaseConfigProductsId, out _formula);
                    }
                    if (string.IsNullOrEmpty(_formula))
                    {
                        _caseEco.GetFormula(CurrentCaseCl.Instance.CaseId, CurrentUser.ScenarioId, WorkStruc.ProductId, out _formula);
                    }
                }
                else
                {
                    _caseEco.GetFormula(CurrentCaseCl.Instance.CaseId, CurrentUser.ScenarioId, WorkStruc.ProductId, out _formula);
                }
                if (string.IsNullOrEmpty(_formula))
                {
                    _formula = string.Empty;
                }
            }
            return _formula.Trim();
        }
    }

    /// <summary>
    /// Reads Formula, so each check repeats the engine lookups for Hist_Form products.
    /// </summary>
    public bool IsFormula => !string.IsNullOrEmpty(Formula);

    public int NUnitId => WorkStruc.NUnitId;

    public string NUnitLabel => WorkStruc.NUnitLabel;

    /// <summary>
    /// Each # becomes / and each _ becomes a space, so "Oil#Gas_Sales" displays as "Oil/Gas Sales",
    /// while TokenLabel keeps the raw trimmed text.
    /// </summary>
    public string ProductLabel => Regex.Replace(Regex.Replace(WorkStruc.ProductLabel, "#", "/").Trim(), "_", " ");

    public string TokenLabel => WorkStruc.ProductLabel.Trim();

    public Product_TypesEnum ProductType => WorkStruc.ProductType;

    public string ProductTypeLabel => Regex.Replace(Regex.Replace(WorkStruc.ProductType.ToString(), "#", "/").Trim(), "_", " ");

    public Projection_BasisEnum ProjectionBasis => WorkStruc.ProjectionBasis;

    /// <summary>
    /// Earliest history date for this product in the current case and scenario. An engine exception
    /// is logged and leaves the default, and the CurrentUser.DefaultDate value is also returned as
    /// default(DateTime), so callers test for one empty value. Eop does the same with the latest
    /// date.
    /// </summary>
    public DateTime Sop
    {
        get
        {
            var soProd = default(DateTime);
            try
            {
                _caseEco.GetMinHistDate(CurrentCaseCl.Instance.CaseId, CurrentUser.ScenarioId, 0, CorpProductId, out soProd);
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }
            return soProd == CurrentUser.DefaultDate ? default(DateTime) : soProd;
        }
    }

    public DateTime Eop
    {
        get
        {
            var eoProd = default(DateTime);
            try
            {
                _caseEco.GetMaxHistDate(CurrentCaseCl.Instance.CaseId, CurrentUser.ScenarioId, 0, CorpProductId, out eoProd);
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }
            return eoProd == CurrentUser.DefaultDate ? default(DateTime) : eoProd;
        }
    }

    private string _formula = string.Empty;

    public QualifiedProductCl(string prodLabel)
    {
        _caseEco = CaseEco.Instance;
        WorkStruc = new QualifiedProductsStruc
        {
            ProductLabel = prodLabel
        };
    }

    public QualifiedProductCl()
    {
        _caseEco = CaseEco.Instance;
        WorkStruc = new QualifiedProductsStruc();
    }

    public static explicit operator QualifiedProductCl(CorpProductCl x)
    {
        if (x == null)
        {
            throw new InvalidOperationException();
        }
        return new QualifiedProductCl
        {
            WorkStruc = new QualifiedProductsStruc()
        };
    }

    public static explicit operator QualifiedProductCl(QualifiedProductsStruc x)
    {
        if (x == null)
        {
            throw new InvalidOperationException();
        }
        return new QualifiedProductCl
        {
            WorkStruc = x
        };
    }

    /// <summary>
    /// Builds a record holding only the id, the status and the label cleaned with the same # and _
    /// rewrite as ProductLabel, then wraps it through the record conversion.
    /// </summary>
    public static explicit operator QualifiedProductCl(CaseTestProductStruc x)
    {
        if (x == null)
        {
            throw new InvalidOperationException();
        }
        string input = Regex.Replace(x.ProductLabel, "#", "/");
        return (QualifiedProductCl)new QualifiedProductsStruc
        {
            ProductId = x.CorpProductId,
            Status = x.Status,
            ProductLabel = Regex.Replace(input.Trim(), "_", " ")
        };
    }

    public static explicit operator QualifiedProductsStruc(QualifiedProductCl x)
    {
        if (x == null)
        {
            throw new InvalidOperationException();
        }
        return x.WorkStruc;
    }

    /// <summary>
    /// Orders by CorpProductId, with null placed before any instance and two nulls comparing equal.
    /// </summary>
    public int Compare(QualifiedProductCl? x, QualifiedProductCl? y)
    {
        if (x == null)
        {
            return y != null ? (-1) : 0;
        }
        return y != null ? x.CorpProductId.CompareTo(y.CorpProductId) : 1;
    }

    public override int CompareTo(QualifiedProductCl? other)
    {
        return CorpProductId.CompareTo(other.CorpProductId);
    }

    /// <summary>
    /// An empty wrapper, not null, is returned when no case is open (CaseId ≤ 0) or when no
    /// qualified product has ProductId pNdx. When several products match, the first one wins.
    /// </summary>
    public static QualifiedProductCl GetById(int pNdx)
    {
        var result = new QualifiedProductCl();
        if (CurrentCaseCl.Instance.CaseId <= 0)
        {
            return result;
        }
        phdBaseListCl<QualifiedProductsStruc> source = CurrentCaseClass.CurrentCaseClassInstance.getAllQualifiedProducts();
        if (source.Any())
        {
            List<QualifiedProductsStruc> source2 = source.Where((QualifiedProductsStruc x) => x.ProductId == pNdx).ToList();
            if (source2.Any())
            {
                return (QualifiedProductCl)source2.First();
            }
        }
        return result;
    }

    /// <summary>
    /// Ids of zero or below return an empty string without touching the case data.
    /// </summary>
    public static string GetUom(int pNdx)
    {
        if (pNdx <= 0)
        {
            return string.Empty;
        }
        return GetById(pNdx).UnitLabel ?? string.Empty;
    }
}
