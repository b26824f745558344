/*
 * Plain mutable record of one prospect series: label, start date, case counts, timing, dry-hole
 * figures, lateral length and proppant.
 */
using System;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.ViewModels
{
	public struct ProspectsStruc
	{
		public string Label;
		public DateTime SeriesStartDate;
		public int TotalCases;
		public ProjectTiming Timing;
		public int SuccessCase;
		public int DryHoleCount;
		public int DryHole;
		public double LateralLength;
		public double Proppant;
	}
}
