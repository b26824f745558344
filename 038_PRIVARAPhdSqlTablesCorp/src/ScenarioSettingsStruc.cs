/*
 * Holds the economic and reporting settings for one scenario: report date, reporting basis and
 * starting month, maximum economic years, discount rate, date and method, discounts per year, cash
 * accrual timing, notes and an inflation model id. Three setters normalise their input, so
 * StartOfPeriod stays within 1 to 12 and DiscountsPerYear within 1 to 365. StartOfPeriod depends
 * on the current ReportingPeriod, so ReportingPeriod should be set first: setting StartOfPeriod to
 * 4 and then choosing Calendar_Year leaves 1, while choosing a non-calendar basis first keeps 4.
 * Equality covers every setting except InflationModelId and Status; ordering uses only the
 * scenario id.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Corp
{
	public class ScenarioSettingsStruc : IEquatable<ScenarioSettingsStruc>, IComparer<ScenarioSettingsStruc>, IComparable<ScenarioSettingsStruc>
	{
		public int CorpScenarioId { get; set; }
		public DateTime ReportDate { get; set; }
		/// <summary>
		/// Backing field written only through ReportingPeriod, so that choosing a basis can also
		/// adjust startOfPeriod.
		/// </summary>
		private EconomicBasisEnum reportingPeriod;
		public EconomicBasisEnum ReportingPeriod
		{
			get
			{
				return reportingPeriod;
			}
			// Choosing Calendar_Year forces the start period back to 1, so a calendar basis never keeps a
			// month offset.
			set
			{
				reportingPeriod = value;
				if (reportingPeriod == EconomicBasisEnum.Calendar_Year)
				{
					startOfPeriod = 1;
				}
			}
		}
		/// <summary>
		/// Backing field for StartOfPeriod; the ReportingPeriod setter also writes it directly.
		/// </summary>
		private byte startOfPeriod;
		public byte StartOfPeriod
		{
			get
			{
				return startOfPeriod;
			}
			// Under Calendar_Year the value is ignored and 1 is kept. Otherwise 1 to 12 is stored, and
			// anything else, such as 0 or 13, falls back to 1 without raising.
			set
			{
				if (reportingPeriod == EconomicBasisEnum.Calendar_Year)
				{
					startOfPeriod = 1;
					return;
				}

				if ((value >= 1) && (value <= 12))
				{
					startOfPeriod = value;
					return;
				}

				startOfPeriod = 1;
			}
		}
		public int MaxEcoYears { get; set; }
		public double PrimaryDiscount { get; set; }
		public DateTime DiscountDate { get; set; }
		public DiscountingTypeEnum DiscountingMethod { get; set; }
		private int discountsPerYear;
		/// <summary>
		/// Out-of-range values are clamped to the nearest bound rather than rejected: 0 becomes 1,
		/// 400 becomes 365, and 12 is kept.
		/// </summary>
		public int DiscountsPerYear
		{
			get
			{
				return discountsPerYear;
			}
			set
			{
				if (value < 1)
				{
					discountsPerYear = 1;
					return;
				}

				if (value > 365)
				{
					discountsPerYear = 365;
					return;
				}

				discountsPerYear = value;
			}
		}
		public CashAccrualEnum CashAccrual { get; set; }
		public string ScenarioNotes { get; set; }
		public string ReportNotes { get; set; }
		public int InflationModelId { get; set; }

		public RecordStatus Status { get; set; }



		/// <summary>
		/// Writes through the normalising setters, and ReportingPeriod comes before StartOfPeriod,
		/// so both leave startOfPeriod at 1. Both dates are 1 January of the current local year, so
		/// two Clear calls made in different years give unequal records. InflationModelId is not
		/// reset.
		/// </summary>
		public void Clear()
		{
			CorpScenarioId = -1;
			ReportDate = new DateTime(DateTime.Now.Year, 1, 1);
			ReportingPeriod = EconomicBasisEnum.Calendar_Year;
			StartOfPeriod = 1;
			MaxEcoYears = 50;
			PrimaryDiscount = 0.0;
			DiscountDate = new DateTime(DateTime.Now.Year, 1, 1);
			DiscountingMethod = DiscountingTypeEnum.n_Times_a_Year;
			DiscountsPerYear = 1;
			CashAccrual = CashAccrualEnum.Mid_Month;
			ScenarioNotes = string.Empty;
			ReportNotes = string.Empty;
			Status = RecordStatus.Clean;
		}

		public override bool Equals(object struc)
		{
			return Equals((ScenarioSettingsStruc) struc);
		}

		public static bool operator == (ScenarioSettingsStruc leftSide, ScenarioSettingsStruc rightSide)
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

		public static bool operator != (ScenarioSettingsStruc leftSide, ScenarioSettingsStruc rightSide)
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
		/// PrimaryDiscount uses exact double comparison, so rates that differ only in rounding are
		/// unequal.
		/// </summary>
		public bool Equals(ScenarioSettingsStruc struc)
		{
			var fieldsAreEqual = true;

			if (CorpScenarioId != struc.CorpScenarioId)           { return false; }
			if (ReportDate != struc.ReportDate)                   { return false; }
			if (ReportingPeriod != struc.ReportingPeriod)         { return false; }
			if (StartOfPeriod != struc.StartOfPeriod)             { return false; }
			if (MaxEcoYears != struc.MaxEcoYears)                 { return false; }
			if (PrimaryDiscount != struc.PrimaryDiscount)         { return false; }
			if (DiscountDate != struc.DiscountDate)               { return false; }
			if (DiscountingMethod != struc.DiscountingMethod)     { return false; }
			if (DiscountsPerYear != struc.DiscountsPerYear)       { return false; }
			if (CashAccrual != struc.CashAccrual)                 { return false; }
			if (ScenarioNotes != struc.ScenarioNotes)             { return false; }
			if (ReportNotes != struc.ReportNotes)                 { return false; }

			return fieldsAreEqual;
		}

		public int CompareTo(ScenarioSettingsStruc ls)
		{
			return Compare(this, ls);
		}

		/// <summary>
		/// Sorts by CorpScenarioId ascending; no other field breaks ties.
		/// </summary>
		public int Compare(ScenarioSettingsStruc ls, ScenarioSettingsStruc rs)
		{
			var compare = 0;

			if (compare == 0)
			{
				compare = ls.CorpScenarioId.CompareTo(rs.CorpScenarioId);
			}

			return compare;
		}
	}
}
