/*
 * Holds a scenario qualifier: owning scenario id, label, abbreviation, a do-not-delete flag,
 * status and a public list of qualifier types. Equality compares the id, label, abbreviation and
 * flag, using ordinal string tests. The qualifier type list and the status do not take part in
 * equality. Ordering uses only the label, ignoring case.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Corp
{
	public class ScenarioQualifierStruc : IEquatable<ScenarioQualifierStruc>, IComparer<ScenarioQualifierStruc>, IComparable<ScenarioQualifierStruc>
	{
		public int CorpScenarioId { get; set; }
		public string Label { get; set; }
		public string Abbr { get; set; }
		public bool DoNotDelete { get; set; }

		/// <summary>
		/// A public field rather than a property; Clear does not touch it, and Equals does not
		/// compare it.
		/// </summary>
		public phdBaseListCl<CorpQualifierTypeStruc> QualifierTypes;

		public RecordStatus Status { get; set; }

		

		public void Clear()
		{
			CorpScenarioId = -1;
			Label = string.Empty;
			Abbr = string.Empty;
			DoNotDelete = false;
			Status = RecordStatus.Clean;
		}

		public override bool Equals(object struc)
		{
			return this.Equals((ScenarioQualifierStruc) struc);
		}

		public static bool operator == (ScenarioQualifierStruc leftSide, ScenarioQualifierStruc rightSide)
		{
			if (ReferenceEquals(leftSide, rightSide))
			{
				return true;
			}

			if ((object) leftSide == null || (object) rightSide == null)
			{
				return false;
			}

			return leftSide.Equals(rightSide);
		}

		public static bool operator != (ScenarioQualifierStruc leftSide, ScenarioQualifierStruc rightSide)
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

		public bool Equals(ScenarioQualifierStruc struc)
		{
			var fieldsAreEqual = true;

			if (CorpScenarioId != struc.CorpScenarioId) { return false; }
			if (Label != struc.Label)                   { return false; }
			if (Abbr != struc.Abbr)                     { return false; }
			if (DoNotDelete != struc.DoNotDelete)       { return false; }

			return fieldsAreEqual;
		}

		public int CompareTo(ScenarioQualifierStruc ls)
		{
			return Compare(this, ls);
		}

		/// <summary>
		/// Only the label is used, with case ignored, so "Oil" and "oil" compare as 0 even when
		/// their ids differ.
		/// </summary>
		public int Compare(ScenarioQualifierStruc ls, ScenarioQualifierStruc rs)
		{
			return String.Compare(ls.Label, rs.Label, true);
		}
	}
}
