/*
 * Holds one report group row with its id, project, label and record status, and defines value
 * equality and ordering for it. Equality and the hash use only ReportGroupId and Label, so rows
 * differing only in ProjectId or Status compare equal. The == and != operators handle nulls, then
 * defer to Equals. Sorting orders by Label alone.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;


namespace PRIVARA.PhdSql.Tables.Rpt
{
public class ReportGroupStruc : IEquatable<ReportGroupStruc>, 
						IComparer<ReportGroupStruc>, 
						IComparable<ReportGroupStruc>
{
	#region struc Level Vars
	public int ReportGroupId { get; set; }
	public int ProjectId { get; set; }
	public string Label { get; set; }
	public RecordStatus Status { get; set; }
	#endregion
	/// <summary>
	/// ProjectId is left unchanged.
	/// </summary>
	public void Clear()
	{
		ReportGroupId = -1;
		Label = string.Empty;
		Status = RecordStatus.Clean;
	}
	#region EquatableImplementation

	public override bool Equals(object struc)
	{
		// A null argument reaches the typed overload and yields false, but a non-null object of
		// another type makes the cast throw.
		return Equals((ReportGroupStruc)struc);
	}

	public static bool operator ==(ReportGroupStruc leftSide, ReportGroupStruc rightSide)
	{
		if(ReferenceEquals(leftSide, rightSide))
		{
			return true;
		}
		else if(ReferenceEquals(leftSide, null))
		{
			return false;
		}
		else if(ReferenceEquals(rightSide, null))
		{
			return false;
		}

		return leftSide.Equals(rightSide);
	}

	public static bool operator !=(ReportGroupStruc leftSide, ReportGroupStruc rightSide)
	{
		return((leftSide == rightSide) == false);
	}

	public override string ToString()
	{
		return "" ;
	}

	public override int GetHashCode()
	{
		unchecked
		{
			return (ReportGroupId * 397) ^ (Label == null ? 0 : Label.GetHashCode());
		}
	}

	public bool Equals(ReportGroupStruc struc)
	{
		bool retVal = true;

		if(ReferenceEquals(struc, null))
		{
			return false;
		}
		if(ReportGroupId != struc.ReportGroupId)
		{
			return false;
		}
		if(Label != struc.Label)
		{
			return false;
		}

		return retVal;
	}

	#endregion EquateableImplementation
	#region ComparerImplementation

	public int CompareTo(ReportGroupStruc ls)
	{
		return Compare(this, ls);
	}

	public int Compare(ReportGroupStruc ls, ReportGroupStruc rs)
	{
		// ls and its Label must be non-null; a null rs.Label makes the result positive, so rs
		// sorts first.
		return ls.Label.CompareTo(rs.Label);
	}

	#endregion ComparerImplementation
}
}
