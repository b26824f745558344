/*
 * Holds the settings of one case scenario: its project, corporate scenario and case keys,
 * exclusion flags, economics limits, ECL and report dates, life options, linked kill and start
 * dates, and parent-case values. Writes to Status go through SetStatus from the RecordStatusClass
 * base rather than a plain assignment. The kill and start dates can also be read as ILinkDate
 * through KillDateInterface and StartDateInterface. Equals compares twenty scalar and date fields,
 * while Compare orders records by CaseScenarioId alone.
 */
using System;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework;
using System.Collections.Generic;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Projects;

namespace PRIVARA.PhdSql.Tables {
	public class CaseScenarioStruc : RecordStatusClass<CaseScenarioStruc>, IEquatable<CaseScenarioStruc>, IComparer<CaseScenarioStruc>, IComparable<CaseScenarioStruc>, ICaseScenario {
		public int CaseScenarioId { get; set; }
		public int ProjProjectId { get; set; }
		public int CorpScenarioId { get; set; }
		public int CaseCaseId { get; set; }
		public bool Deleted { get; set; }
		public int ModelPhaseConfigurationId { get; set; }
		public bool ExcludeSum { get; set; }
		public ExcludeVolumesEnum ExcludeVol { get; set; }
		public bool ExcludeCash { get; set; }
		public Double CaseDiscountFactor { get; set; }
		public Int32 MaxEcoYears { get; set; }
		public Int32 EcoStatus { get; set; }
		public Int32 CaseAttributes { get; set; }
		public Boolean isRecompletion { get; set; }
		public Int32 KillDateLinkId { get; set; }
		public Int32 StartDateLinkId { get; set; }
		public Int32 LifeOption { get; set; }
		public DateTime EclDate { get; set; }
		public CorpLinkDateStruc KillDate { get; set; }
		/// <summary>
		/// Exposes KillDate through the ILinkDate interface; StartDateInterface does the same for
		/// StartDate.
		/// </summary>
		public ILinkDate KillDateInterface { get { return KillDate; } }
		public CorpLinkDateStruc StartDate { get; set; }
		public ILinkDate StartDateInterface { get { return StartDate; } }
		public Boolean UPDMaxEcoYears { get; set; }
		public Boolean UPDDiscountFactor { get; set; }
		public DateTime ReportDate { get; set; }
		public Int32 ParentCaseId { get; set; }
		public DateTime ParentEclDate { get; set; }
		public Int32 ParentEclStatus { get; set; }
		public Int32 ParentCaseAttributes { get; set; }
		public Int32 inflationModelId { get; set; }
		public Int32 MinimumLife { get; set; }
		public Int32 ExtendedLife { get; set; }
		/// <summary>
		/// Hides the base Status. Reads return the base's status field, but writes go through the
		/// base's SetStatus, which receives this record along with the new value instead of the
		/// value being stored directly.
		/// </summary>
		public new RecordStatus Status {
			get { return status; }
			set { SetStatus(this, value); }
		}
		/// <summary>
		/// Resets the record to an unsaved insert state: the ID becomes -1, counts become zero,
		/// flags become false, ExcludeVol becomes NotExcluded and ReportDate is taken from
		/// CurrentUser.DefaultDate. EclDate, the link date objects, isRecompletion,
		/// inflationModelId, the UPD flags and the parent fields keep their values. Status is set
		/// last, through SetStatus.
		/// </summary>
		public void Clear() {
			CaseScenarioId = -1;
			ProjProjectId = 0;
			CorpScenarioId = 0;
			CaseCaseId = 0;
			Deleted = false;
			ModelPhaseConfigurationId = 0;
			ExcludeSum = false;
			ExcludeVol = ExcludeVolumesEnum.NotExcluded;
			ExcludeCash = false;
			ReportDate = CurrentUser.DefaultDate;
			CaseDiscountFactor = 0;
			MaxEcoYears = 0;
			EcoStatus = 0;
			CaseAttributes = 0;
			KillDateLinkId = 0;
			StartDateLinkId = 0;
			LifeOption = 0;
			MinimumLife = 0;
			ExtendedLife = 0;
			Status = RecordStatus.Insert;
		}
		#region Equals
		public override bool Equals(Object struc) {
			return Equals((CaseScenarioStruc)struc);
		}
		public static bool operator ==(CaseScenarioStruc leftSide, CaseScenarioStruc rightSide) {
			// The same reference, including both sides being null, counts as equal, and exactly
			// one null counts as unequal. The field comparison runs only after both checks, so
			// Equals never receives a null from here.
			if (ReferenceEquals(leftSide, rightSide)) {
				return true;
			}
			if (((object)leftSide == null) || ((object)rightSide == null)) {
				return false;
			}
			return leftSide.Equals(rightSide);
		}
		public static bool operator !=(CaseScenarioStruc leftSide, CaseScenarioStruc rightSide) {
			// Negates ==, so the null handling above applies to != as well.
			return !(leftSide == rightSide);
		}
		public override string ToString() {
			return "";
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		#endregion
		#region IEquatable<CaseScenarioStruc> Members
		/// <summary>
		/// Returns false at the first field that differs. Dates are compared with CompareTo, so
		/// both DateTimes must hold the same ticks. The UPD flags, parent fields, link date
		/// objects, isRecompletion and inflationModelId are not compared.
		/// </summary>
		public bool Equals(CaseScenarioStruc struc) {
			bool results = true;
			if (CaseScenarioId != struc.CaseScenarioId) return false;
			if (ProjProjectId != struc.ProjProjectId) return false;
			if (CorpScenarioId != struc.CorpScenarioId) return false;
			if (CaseCaseId != struc.CaseCaseId) return false;
			if (Deleted != struc.Deleted) return false;
			if (ModelPhaseConfigurationId != struc.ModelPhaseConfigurationId) return false;
			if (ExcludeSum != struc.ExcludeSum) return false;
			if (ExcludeVol != struc.ExcludeVol) return false;
			if (ExcludeCash != struc.ExcludeCash) return false;
			if (CaseDiscountFactor != struc.CaseDiscountFactor) return false;
			if (MaxEcoYears != struc.MaxEcoYears) return false;
			if (EcoStatus != struc.EcoStatus) return false;
			if (CaseAttributes != struc.CaseAttributes) return false;
			if (EclDate.CompareTo(struc.EclDate) != 0) return false;
			if (KillDateLinkId != struc.KillDateLinkId) return false;
			if (StartDateLinkId != struc.StartDateLinkId) return false;
			if (LifeOption != struc.LifeOption) return false;
			if (ReportDate.CompareTo(struc.ReportDate) != 0) return false;
			if (MinimumLife != struc.MinimumLife) return false;
			if (ExtendedLife != struc.ExtendedLife) return false;
			return results;
		}
		#endregion
		#region IComparable<CaseScenarioStruc> Members
		public Int32 CompareTo(CaseScenarioStruc ls) {
			return Compare(this, ls);
		}
		#endregion
		#region IComparer<CaseScenarioStruc> Members
		public Int32 Compare(CaseScenarioStruc ls, CaseScenarioStruc rs) {
			// Orders by CaseScenarioId only; for example, scenarios 3 and 8 give -1. Two records
			// with the same ID compare as 0 even when Equals finds that other fields differ.
			Int32 Result = 0;
			if (Result == 0) {
				Result = ls.CaseScenarioId.CompareTo(rs.CaseScenarioId);
			}
			return Result;
		}
		#endregion
	}
}
