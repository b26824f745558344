/*
 * Declares the settable fields of one case investment row, keyed by CaseInvestmentId and tied to a
 * case, a qualifier, a depreciation category and a report category by integer ids. Its link date
 * appears twice: LinkDateId can be set, while LinkDateInterface only returns the ILinkDate object.
 */
namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the Investment properties
  /// </summary>
  public interface ICaseInvestement
  {
    #region properties
    int CaseInvestmentId { get; set; }

    int CaseCaseId { get; set; }

    int CorpQualifierId { get; set; }

    int LinkDateId { get; set; }

    ILinkDate LinkDateInterface { get; }

    int DepreciationCatId { get; set; }

    string Label { get; set; }

    int EcoIndicators { get; set; }

    int InService { get; set; }

    double InTangibleValue { get; set; }

    double TangibleValue { get; set; }

    double CustomWorkingInterest { get; set; }

    bool CustomInterestEnabled { get; set; }

    double InvestmentMultiplier { get; set; }

    string InvestmentCatLabel { get; set; }

    /// <summary>
    /// This member has only a getter here, so only the implementing class can change it.
    /// </summary>
    int QualifierWithData { get; }

    double InvestmentAmount { get; set; }

    double CarriedInterest { get; set; }

    bool AffectECL { get; set; }

    bool IsTangible { get; set; }

    bool IsNet { get; set; }

    int ReportCatId { get; set; }

    RecordStatus Status { get; set; }
    #endregion
  }
}
