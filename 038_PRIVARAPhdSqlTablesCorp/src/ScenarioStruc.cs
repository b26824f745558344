/*
 * Holds a scenario's id, label, abbreviation, do-not-delete flag, in-use flag, status and a public
 * settings object. OriginalLabel captures the first non-empty label assigned and keeps it through
 * later renames. Equality compares the id, label, abbreviation and flag. Ordering uses only the
 * label, ignoring case.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Corp
{
	public class ScenarioStruc : IEquatable<ScenarioStruc>, IComparer<ScenarioStruc>, IComparable<ScenarioStruc>
	{
		public int CorpScenarioId { get; set; }
		internal string label { get; set; }
		public string Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value;
				// For example, assigning "A" and then "B" leaves Label "B" and OriginalLabel "A".
				// Once OriginalLabel is emptied, the next assignment becomes the original again.
				if (OriginalLabel == null  || OriginalLabel == string.Empty)
				{
					OriginalLabel = value;
				}
			}
		}
		public string OriginalLabel { get; internal set; }
		public string Abbr { get; set; }
		public bool DoNotDelete { get; set; }
		public bool InUse { get; internal set; }

		public ScenarioSettingsStruc settings;
		public RecordStatus Status { get; set; }



		public void Clear()
		{
			CorpScenarioId = -1;
			// Setting Label to empty leaves a non-empty OriginalLabel alone, so the next line must
			// clear it explicitly for the next assigned label to be captured.
			Label = string.Empty;
			OriginalLabel = string.Empty;
			Abbr = string.Empty;
			DoNotDelete = false;
			Status = RecordStatus.Clean;
		}

		public override bool Equals(object struc)
		{
			return Equals((ScenarioStruc) struc);
		}

		public static bool operator == (ScenarioStruc leftSide, ScenarioStruc rightSide)
		{
			// Two nulls are equal, and a null never equals a non-null. Typed Equals runs only when
			// both sides exist.
			if (ReferenceEquals(leftSide, null)) { return ReferenceEquals(rightSide, null); }
			return !ReferenceEquals(rightSide, null) && leftSide.Equals(rightSide);
		}

		public static bool operator != (ScenarioStruc leftSide, ScenarioStruc rightSide)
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
		/// OriginalLabel, InUse, settings and Status are not compared, so a renamed copy differs
		/// but a copy with other settings does not.
		/// </summary>
		public bool Equals(ScenarioStruc struc)
		{
			var fieldsAreEqual = true;

			if (CorpScenarioId != struc.CorpScenarioId) { return false; }
			if (Label != struc.Label)                   { return false; }
			if (Abbr != struc.Abbr)                     { return false; }
			if (DoNotDelete != struc.DoNotDelete)       { return false; }

			return fieldsAreEqual;
		}

		public int CompareTo(ScenarioStruc ls)
		{
			return Compare(this, ls);
		}

		public int Compare(ScenarioStruc ls, ScenarioStruc rs)
		{
			return String.Compare(ls.Label, rs.Label, true);
		}
	}
}
