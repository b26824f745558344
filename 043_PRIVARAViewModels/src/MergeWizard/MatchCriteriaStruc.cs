/*
 * Holds one merge match criterion as a value type, pairing the criterion enum with an optional
 * code id, variant type and label.
 */
using PRIVARA.PhdSql.Tables;
using PRIVARA.Common;
using System.Data.Common;
using System.Data.SqlClient;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.MergeWizard
{
  public struct MatchCriteriaStruc
  {
    #region Fields
    public string sLabel;
    public MatchCriteriaEnum matchCriteriaEnum;
    public int idCodeId;
    public PhdVariantType typeIdCode;
    #endregion

    #region Constructors
    /// <summary>
    /// Only the criterion is required; omitted arguments leave the id at 0, the type at None and
    /// the label empty.
    /// </summary>
    public MatchCriteriaStruc(MatchCriteriaEnum mcEnum, int idCode = 0, PhdVariantType typeCode = PhdVariantType.None, string sLabel = "")
    {
      this.matchCriteriaEnum = mcEnum;
      this.sLabel = sLabel;
      this.idCodeId = idCode;
      this.typeIdCode = typeCode;
    }
    #endregion
  }
}
