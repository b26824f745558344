/*
 * Declares one case scenario row keyed by CaseScenarioId, linking a project, a scenario, a case
 * and a phase configuration by integer ids. The kill date and the start date each appear twice, as
 * a settable link id and as a getter-only ILinkDate. The three Parent members are read-only, so
 * only the implementation can supply them.
 */
using System;

namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the Case properties
  /// </summary>
  public interface ICaseScenario
  {
    #region properties
    
    int CaseScenarioId { get; set; }

    int ProjProjectId { get; set; }


    int CorpScenarioId { get; set; }


    int CaseCaseId { get; set; }


    bool Deleted { get; set; }


    int ModelPhaseConfigurationId { get; set; }


    bool ExcludeSum { get; set; }


    /// <summary>
    /// This one uses ExcludeVolumesEnum, while ExcludeSum and ExcludeCash are plain bools.
    /// </summary>
    ExcludeVolumesEnum ExcludeVol { get; set; }


    bool ExcludeCash { get; set; }


    double CaseDiscountFactor { get; set; }


    int MaxEcoYears { get; set; }


    int EcoStatus { get; set; }


    int CaseAttributes { get; set; }


    int KillDateLinkId { get; set; }


    int StartDateLinkId { get; set; }


    int LifeOption { get; set; }


    int MinimumLife { get; set; }


    int ExtendedLife { get; set; }


    DateTime EclDate { get; set; }


    ILinkDate KillDateInterface { get; }


    ILinkDate StartDateInterface { get; }


    bool UPDMaxEcoYears { get; set; }


    bool UPDDiscountFactor { get; set; }


    DateTime ReportDate { get; set; }


    int ParentCaseId { get; }


    DateTime ParentEclDate { get; }


    int ParentEclStatus { get; }


    RecordStatus Status { get; set; }
    #endregion
  }
}
