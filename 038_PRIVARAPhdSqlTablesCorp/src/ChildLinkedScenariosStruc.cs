/*
 * Holds one link between a scenario and a linked scenario, with four flags that choose what is
 * synchronised, plus an id and a record status. Equality compares both labels and the four flags.
 * Ordering sorts by scenario label and then by linked label, ignoring case. The == operator
 * settles same-reference and null cases before it falls through to the typed Equals.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Corp
{
	public class ChildLinkedScenariosStruc : IEquatable<ChildLinkedScenariosStruc>, IComparer<ChildLinkedScenariosStruc>, IComparable<ChildLinkedScenariosStruc>
	{
		public string ScenarioLabel { get; set; }
		public string LinkedScenarioLabel { get; set; }
		public bool SyncIncrementals { get; set; }
		public bool SyncRecompletions { get; set; }
		public bool SyncGroups { get; set; }
		public bool SyncScenarioSettings { get; set; }
		public int LinkedScenariosId { get; set; }
		public RecordStatus Status { get; set; }



		/// <summary>
		/// Resets the four flags, empties ScenarioLabel and marks the record Clean;
		/// LinkedScenarioLabel and LinkedScenariosId keep whatever values they had.
		/// </summary>
		public void Clear()
		{
			SyncIncrementals        = false;
			SyncRecompletions       = false;
			SyncGroups              = false;
			SyncScenarioSettings    = false;
			ScenarioLabel     = string.Empty;
			Status                  = RecordStatus.Clean;
		}

		public override bool Equals(object struc)
		{
			return Equals((ChildLinkedScenariosStruc) struc);
		}

		public static bool operator == (ChildLinkedScenariosStruc leftSide, ChildLinkedScenariosStruc rightSide)
		{
			if (ReferenceEquals(leftSide, rightSide))
			{
				return true;
			}

			// The casts to object make these null tests reference comparisons, so they do not
			// re-enter this overloaded operator.
			if ((object) leftSide == null || (object) rightSide == null)
			{
				return false;
			}

			return leftSide.Equals(rightSide);
		}

		public static bool operator != (ChildLinkedScenariosStruc leftSide, ChildLinkedScenariosStruc rightSide)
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
		/// LinkedScenariosId and Status are not compared, so two records with different ids but the
		/// same labels and flags are equal. The string tests are ordinal and case-sensitive, so
		/// "Base" and "base" are unequal even though Compare ranks them as 0.
		/// </summary>
		public bool Equals(ChildLinkedScenariosStruc struc)
		{
			var fieldsAreEqual = true;

			if (ScenarioLabel != struc.ScenarioLabel) { return false; }
			if (LinkedScenarioLabel != struc.LinkedScenarioLabel) { return false; }

			if (SyncIncrementals != struc.SyncIncrementals)         { return false; }
			if (SyncRecompletions != struc.SyncRecompletions)       { return false; }
			if (SyncGroups != struc.SyncGroups)                     { return false; }
			if (SyncScenarioSettings != struc.SyncScenarioSettings) { return false; }

			return fieldsAreEqual;
		}

		public int CompareTo(ChildLinkedScenariosStruc ls)
		{
			return Compare(this, ls);
		}

		/// <summary>
		/// Labels are compared ignoring case, and the linked label breaks ties. For example,
		/// ("Alpha", "b") against ("alpha", "A") ties on the first label, then "b" against "A"
		/// gives a positive result.
		/// </summary>
		public int Compare(ChildLinkedScenariosStruc ls, ChildLinkedScenariosStruc rs)
		{
			var compare = String.Compare(ls.ScenarioLabel, rs.ScenarioLabel, true);
			if (compare == 0) 
			{
				compare = String.Compare(ls.LinkedScenarioLabel, rs.LinkedScenarioLabel, true);
			}
			return compare;
		}
	}
}
