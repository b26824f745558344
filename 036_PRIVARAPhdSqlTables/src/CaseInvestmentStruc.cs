/*
 * Holds one investment row of a case, linking the case, a corporate qualifier and a link date with
 * tangible and intangible values, multipliers and flags. Equality and the hash code use the same
 * seven key fields, so two instances that compare equal also hash equally. Ordering runs by case,
 * then qualifier, then label. Status writes go through the inherited RecordStatusClass helper
 * rather than a plain field.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables
{
     public class CaseInvestmentStruc : RecordStatusClass<CaseInvestmentStruc>, IEquatable<CaseInvestmentStruc>, IComparer<CaseInvestmentStruc>, IComparable<CaseInvestmentStruc>, ICaseInvestement
     {
          public int CaseInvestmentId { get; set; }
          public int CaseCaseId { get; set; }
          public int CorpQualifierId { get; set; }
          public int LinkDateId { get; set; }
          public CorpLinkDateStruc LinkDate { get; set; }

          /// <summary>
          /// Exposes the concrete link date through the ILinkDate interface; it is the same object
          /// as LinkDate, so it is null whenever LinkDate is unset.
          /// </summary>
          public ILinkDate LinkDateInterface
          {
               get { return LinkDate; }
          }

          public int DepreciationCatId { get; set; }
          public string Label { get; set; }
          public int EcoIndicators { get; set; }
          public int InService { get; set; }
          public double InTangibleValue { get; set; }
          public double TangibleValue { get; set; }
          public double CustomWorkingInterest { get; set; }
          public bool CustomInterestEnabled { get; set; }
          public double InvestmentMultiplier { get; set; }
          public string InvestmentCatLabel { get; set; }
          public int QualifierWithData { get; internal set; }
          public double InvestmentAmount { get; set; }
          public double CarriedInterest { get; set; }
          public bool AffectECL { get; set; }
          public bool IsTangible { get; set; }
          public bool IsNet { get; set; }
          public int ReportCatId { get; set; }

          public int InflationModelId { get; set; }

          /// <summary>
          /// Reads the inherited status field, while writes are routed through the base SetStatus
          /// with this instance instead of assigning the field directly.
          /// </summary>
          public RecordStatus Status
          {
               get { return status; }
               set { SetStatus(this, value); }
          }

          /// <summary>
          /// Resets only the identifiers, label and indicator fields and marks the record Clean;
          /// the value, interest, multiplier and flag properties keep what they held, so a reused
          /// instance needs those set separately.
          /// </summary>
          public void Clear()
          {
               CaseInvestmentId = -1;
               CaseCaseId = 0;
               CorpQualifierId = 0;
               LinkDateId = 0;
               DepreciationCatId = -1;
               Label = string.Empty;
               EcoIndicators = 0;
               InService = 0;
               Status = RecordStatus.Clean;
          }

          public override bool Equals(Object struc)
          {
               return Equals((CaseInvestmentStruc)struc);
          }

          /// <summary>
          /// Casting to object makes these comparisons reference checks; using == on the typed
          /// operands would call this operator again and recurse.
          /// </summary>
          public static bool operator ==(CaseInvestmentStruc leftSide, CaseInvestmentStruc rightSide)
          {
               if ((object)leftSide == (object)rightSide) return true;
               if ((object)leftSide == null || (object)rightSide == null) return false;
               return leftSide.Equals(rightSide);
          }

          public static bool operator !=(CaseInvestmentStruc leftSide, CaseInvestmentStruc rightSide)
          {
               return !(leftSide == rightSide);
          }

          public override string ToString()
          {
               return "";
          }

          /// <summary>
          /// Folds the same fields that Equals compares into a 17/31 polynomial, wrapping on
          /// overflow because of unchecked. With CaseInvestmentId 5 and CaseCaseId 2 the hash goes
          /// 17*31+5 = 532, then 532*31+2 = 16494, before the remaining fields are mixed in.
          /// </summary>
          public override int GetHashCode()
          {
               unchecked
               {
                    var hash = 17;
                    hash = hash * 31 + CaseInvestmentId;
                    hash = hash * 31 + CaseCaseId;
                    hash = hash * 31 + CorpQualifierId;
                    hash = hash * 31 + LinkDateId;
                    hash = hash * 31 + DepreciationCatId;
                    hash = hash * 31 + (Label == null ? 0 : Label.GetHashCode());
                    hash = hash * 31 + EcoIndicators;
                    return hash;
               }
          }

          /// <summary>
          /// Returns false at the first differing key field; amounts, tangible values and Status do
          /// not affect equality.
          /// </summary>
          public bool Equals(CaseInvestmentStruc struc)
          {
               const bool equals = true;

               if (CaseInvestmentId != struc.CaseInvestmentId)
                    return false;
               if (CaseCaseId != struc.CaseCaseId)
                    return false;
               if (CorpQualifierId != struc.CorpQualifierId)
                    return false;
               if (LinkDateId != struc.LinkDateId)
                    return false;
               if (DepreciationCatId != struc.DepreciationCatId)
                    return false;
               if (Label != struc.Label)
                    return false;
               if (EcoIndicators != struc.EcoIndicators)
                    return false;

               return equals;
          }

          public int CompareTo(CaseInvestmentStruc ls)
          {
               return Compare(this, ls);
          }

          /// <summary>
          /// Sorts by case id, then qualifier id, then Label using string CompareTo, which is
          /// culture-sensitive; two investments of case 4 and qualifier 9 labelled "A" and "B" give
          /// a negative result.
          /// </summary>
          public int Compare(CaseInvestmentStruc ls, CaseInvestmentStruc rs)
          {
               var compare = ls.CaseCaseId.CompareTo(rs.CaseCaseId);
               if (compare == 0)
               {
                    compare = ls.CorpQualifierId.CompareTo(rs.CorpQualifierId);
                    if (compare == 0) compare = ls.Label.CompareTo(rs.Label);
               }

               return compare;
          }
     }
}
