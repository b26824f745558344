/*
 * Describes a qualifier attached to a scenario: scenario, qualifier and qualifier-type ids, a
 * sequence number, and display text for the label, type and abbreviation. Equality and the hash
 * both use the three ids and the sequence, so the text fields and status affect neither, and equal
 * objects hash alike. Ordering runs by scenario id, then qualifier id, then qualifier type id.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Corp
{
	public class ScenarioQualifierLinkStruc : IEquatable<ScenarioQualifierLinkStruc>, IComparer<ScenarioQualifierLinkStruc>, IComparable<ScenarioQualifierLinkStruc>
	{
		public int CorpScenarioId { get; set; }
		public int CorpQualifierId { get; set; }
		public int CorpQualifierTypeId { get; set; }
		public int QualifierSequence { get; set; }
		public string QualifierLabel { get; set; }
		public string QualifierTypeLabel { get; set; }
		public string QualifierAbbr { get; set; }

		internal int SysId { get; set; }
		public RecordStatus Status { get; set; }

		

		/// <summary>
		/// The ids are set to -1 and the sequence to 0; SysId is left unchanged.
		/// </summary>
		public void Clear()
		{
			CorpScenarioId      = -1;
			CorpQualifierId     = -1;
			CorpQualifierTypeId = -1;
			QualifierSequence   = 0;
			QualifierLabel      = string.Empty;
			QualifierTypeLabel  = string.Empty;
			QualifierAbbr       = string.Empty;
			Status              = RecordStatus.Clean;
		}

		public override bool Equals(object struc)
		{
			return Equals((ScenarioQualifierLinkStruc) struc);
		}

		public bool Equals(ScenarioQualifierLinkStruc struc)
		{
			var fieldsAreEqual = true;

			if (CorpScenarioId != struc.CorpScenarioId)           { return false; }
			if (CorpQualifierId != struc.CorpQualifierId)         { return false; }
			if (CorpQualifierTypeId != struc.CorpQualifierTypeId) { return false; }
			if (QualifierSequence != struc.QualifierSequence)     { return false; }

			return fieldsAreEqual;
		}

		public static bool operator == (ScenarioQualifierLinkStruc leftSide, ScenarioQualifierLinkStruc rightSide)
		{
			if (ReferenceEquals(leftSide, rightSide)) { return true; }
			if (ReferenceEquals(leftSide, null) || ReferenceEquals(rightSide, null)) { return false; }
			return leftSide.Equals(rightSide);
		}

		public static bool operator != (ScenarioQualifierLinkStruc leftSide, ScenarioQualifierLinkStruc rightSide)
		{
			return !(leftSide == rightSide);
		}

		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// unchecked lets the multiply-and-add wrap on overflow instead of throwing. For example,
		/// ids 2, 3, 4 and sequence 1 give 17*31+2=529, 529*31+3=16402, 16402*31+4=508466,
		/// 508466*31+1=15762447.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hash = 17;
				hash = hash * 31 + CorpScenarioId;
				hash = hash * 31 + CorpQualifierId;
				hash = hash * 31 + CorpQualifierTypeId;
				hash = hash * 31 + QualifierSequence;
				return hash;
			}
		}

		public int CompareTo(ScenarioQualifierLinkStruc ls)
		{
			return Compare(this, ls);
		}

		/// <summary>
		/// QualifierSequence is not used here, so two links that differ only in sequence compare as
		/// 0 while Equals reports them unequal.
		/// </summary>
		public int Compare(ScenarioQualifierLinkStruc ls, ScenarioQualifierLinkStruc rs)
		{
			var compare = 0;
			compare = ls.CorpScenarioId.CompareTo(rs.CorpScenarioId);
			if (compare == 0)
			{
				compare = ls.CorpQualifierId.CompareTo(rs.CorpQualifierId);
				if (compare == 0)
				{
					compare = ls.CorpQualifierTypeId.CompareTo(rs.CorpQualifierTypeId);
				}
			}

			return compare;
		}
	}
}
