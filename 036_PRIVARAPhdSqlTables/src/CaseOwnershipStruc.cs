/*
 * Holds one ownership row of a case: the Wi, Ri, Nri and Npi values, discount and interest rates,
 * reversion settings, a product and a link date, plus a list of adjusted ownership entries.
 * Equality covers the ids and the interest, rate and reversion values, while ordering is by case,
 * qualifier and sequence. Clear returns the instance to defaults and keeps LinkDate non-null, and
 * status writes go through the inherited RecordStatusClass helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Contexts;

using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables
{
     public class CaseOwnershipStruc : RecordStatusClass<CaseOwnershipStruc>, IEquatable<CaseOwnershipStruc>, IComparer<CaseOwnershipStruc>, IComparable<CaseOwnershipStruc>, ICaseOwnership
     {
          /// <summary>
          /// Backing list for adjOwnershipInterface; it must be assigned before that property is
          /// read.
          /// </summary>
          public phdBaseListCl<CaseAdjOwnershipStruc> adjOwnership;
          private int nextInsertedId;
          public bool EventsOff { get; set; }
          public int CaseOwnershipId { get; set; }
          public int CaseCaseId { get; set; }
          public int CorpQualifierId { get; set; }
          public short Sequence { get; set; }
          public int ReversionType { get; set; }
          public double InitialBalance { get; set; }
          public double Wi { get; set; }
          public double Ri { get; set; }
          public double Nri { get; set; }
          public double Npi { get; set; }
          public double DiscountRate { get; set; }
          public double InterestRate { get; set; }
          public bool IncludeInvestments { get; set; }
          public double ReversionValue { get; set; }
          public int InterestType { get; set; }
          public int CorpProductId { get; set; }
          public double ORRI { get; set; }
          public bool NPIAdjNetVolume { get; set; }
          public int Action { get; set; }
          public string ProductLabel { get; set; }
          /// <summary>
          /// Builds a fresh list on every read by casting each adjOwnership entry, so adding to or
          /// removing from the returned list leaves adjOwnership unchanged; Enumerable.Cast throws
          /// ArgumentNullException when adjOwnership is null.
          /// </summary>
          public IList<ICaseAdjOwnership> adjOwnershipInterface { get { return adjOwnership.Cast<ICaseAdjOwnership>().ToList(); } }
          public int LinkDateId { get; set; }
          public CorpLinkDateStruc LinkDate { get; set; }

          public ILinkDate LinkDateInterface
          {
               get
               {
                    return LinkDate;
               }
          }

          public RecordStatus Status
          {
               get { return status; }
               set { SetStatus(this, value); }
          }

          /// <summary>
          /// Plain accessor over nextInsertedId with no validation; Clear sets it back to 0.
          /// </summary>
          public int NextInsertedId
          {
               get { return nextInsertedId; }
               set { nextInsertedId = value; }
          }

          public CaseOwnershipStruc()
          {

          }

          /// <summary>
          /// Zeroes the numeric and flag fields, sets CaseOwnershipId, CorpProductId and Sequence
          /// to -1 and empties ProductLabel; ORRI, NPIAdjNetVolume, Action, LinkDateId, EventsOff
          /// and adjOwnership are left untouched.
          /// </summary>
          public void Clear()
          {
               CaseOwnershipId = -1;
               CaseCaseId = 0;
               CorpQualifierId = 0;
               ReversionType = 0;
               InitialBalance = 0;
               Wi = 0;
               Ri = 0;
               Nri = 0;
               Npi = 0;
               DiscountRate = 0;
               InterestRate = 0;
               IncludeInvestments = false;
               ReversionValue = 0;
               InterestType = 0;
               CorpProductId = -1;
               NextInsertedId = 0;
               ProductLabel = string.Empty;

               // Clearing an existing LinkDate in place means other holders of that same object
               // see the cleared values, and creating one when absent guarantees LinkDate and
               // LinkDateInterface are non-null afterwards.
               if (LinkDate == null)
                    LinkDate = new CorpLinkDateStruc();
               else
                    LinkDate.Clear();

               Sequence = -1;
               Status = RecordStatus.Clean;
          }

          public override bool Equals(Object struc)
          {
               return Equals((CaseOwnershipStruc)struc);
          }

          /// <summary>
          /// Comparing through object avoids recursing into this operator; identical references,
          /// including two nulls, are equal.
          /// </summary>
          public static bool operator ==(CaseOwnershipStruc leftSide, CaseOwnershipStruc rightSide)
          {
               if ((object)leftSide == (object)rightSide) return true;
               if ((object)leftSide == null || (object)rightSide == null) return false;
               return leftSide.Equals(rightSide);
          }

          public static bool operator !=(CaseOwnershipStruc leftSide, CaseOwnershipStruc rightSide)
          {
               return !(leftSide == rightSide);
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
          /// Compares ids and interest, rate and reversion values with exact double equality;
          /// InitialBalance, Sequence, ORRI, NPIAdjNetVolume, Action, ProductLabel, LinkDateId and
          /// Status play no part.
          /// </summary>
          public bool Equals(CaseOwnershipStruc struc)
          {
               const bool equals = true;

               if (CaseOwnershipId != struc.CaseOwnershipId)
                    return false;
               if (CorpQualifierId != struc.CorpQualifierId)
                    return false;
               if (CaseCaseId != struc.CaseCaseId)
                    return false;
               if (ReversionType != struc.ReversionType)
                    return false;
               if (Wi != struc.Wi)
                    return false;
               if (Ri != struc.Ri)
                    return false;
               if (Nri != struc.Nri)
                    return false;
               if (Npi != struc.Npi)
                    return false;
               if (DiscountRate != struc.DiscountRate)
                    return false;
               if (InterestRate != struc.InterestRate)
                    return false;
               if (IncludeInvestments != struc.IncludeInvestments)
                    return false;
               if (ReversionValue != struc.ReversionValue)
                    return false;
               if (InterestType != struc.InterestType)
                    return false;
               if (CorpProductId != struc.CorpProductId)
                    return false;
               return equals;
          }

          public int CompareTo(CaseOwnershipStruc ls)
          {
               return Compare(this, ls);
          }

          /// <summary>
          /// Orders by case id, then qualifier id, then Sequence; two rows of the same case and
          /// qualifier with Sequence 1 and 3 give a negative result, and cleared rows with Sequence
          /// -1 sort ahead of both.
          /// </summary>
          public int Compare(CaseOwnershipStruc ls, CaseOwnershipStruc rs)

          {
               var compare = 0;

               compare = ls.CaseCaseId.CompareTo(rs.CaseCaseId);
               if (compare == 0)
               {
                    compare = ls.CorpQualifierId.CompareTo(rs.CorpQualifierId);
                    if (compare == 0) compare = ls.Sequence.CompareTo(rs.Sequence);
               }

               return compare;
          }
     }
}
