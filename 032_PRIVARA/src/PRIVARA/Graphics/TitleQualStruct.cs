using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics
{
/// <summary>
/// isDefault is not always reliable, so check the case and qualifier before trusting it.
/// </summary>
public struct TitleQualStruct
{
    /// <summary>
    /// DAL::CorpScenario.CorpScenarioId
    /// </summary>
    public int corpScenarioId;

    /// <summary>
    /// DAL::Qualifier_Corp.Corp_QualifierId
    /// </summary>
    public int qualifierID;

    /// <summary>
    /// DAL::Case.CaseId
    /// </summary>
    public int caseID;

    /// <summary>
    /// Indicates if the CaseId and QualifierID are base case projection regective of the CorpScenarioID
    /// </summary>
    public bool isBaseCaseProjection;

    /// <summary>
    /// indicates if CaseID/QualifierId/Corp_qualifier is qualifier segment
    /// used in qualifiers and scenarios in create/archive project forms for display.
    /// Need to be careful as this is not always valid.
    /// </summary>
    public bool isDefault;
}
}
