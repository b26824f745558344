using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// structure for holding incremental load properties when creating an incremental export
    /// </summary>
    public class IncrementalPropertiesStruc : IEquatable<IncrementalPropertiesStruc>, IComparer<IncrementalPropertiesStruc>, IComparable<IncrementalPropertiesStruc>
    {
        /// <summary>
        /// Corporate Scenario of the current database
        /// </summary>
        public int CorpScenarioId { get; set; }
        /// <summary>
        /// Case Scenario of the current model
        /// </summary>
        public int CaseId { get; set; }
        /// <summary>
        /// Case Scenario of the Base Case for the model.  If thsi is a Base case -2 will bie teh value. -1 is not initialize value
        /// </summary>
        public int BaseCaseId { get; set; }
        /// <summary>
        /// Check for case being a Base Case
        /// </summary>
        public bool IsBaseCase { get; set; }
        /// <summary>
        /// label and testdata bool for Daily Data (incr_DailyData)
        /// </summary>
        public string DailyDataLabel { get; set; }
        public bool DailyData { get; set; }
        /// <summary>
        /// label and testdata bool for all Investments (incr_Investments)
        /// </summary>
        public string InvestmentLabel { get; set; }
        public bool Investments { get; set; }
        /// <summary>
        /// label and testdata bool for Monthly History (incr_MonthlyHistory)
        /// </summary>
        public string MonthlyHistoryLabel { get; set; }
        public bool MonthlyHistory { get; set; }
        /// <summary>
        /// label and testdata bool for Ownership (incr_Ownership)
        /// </summary>
        public string OwnershipLabel { get; set; }
        public bool Ownership { get; set; }
        /// <summary>
        /// label and testdata bool for Projections all (incr_ProjectionsAll)
        /// </summary>
        public string ProjectionsAllLabel { get; set; }
        public bool ProjectionsAll { get; set; }
        /// <summary>
        /// Projections Start Date (incr_ProjectionsStartDate)
        /// </summary>        
        public bool ProjectionsStartDate { get; set; }
        /// <summary>
        /// label and testdata bool for Fiscal Models (incr_FiscalModels)
        /// </summary>
        public string FiscalModelsLabel { get; set; }
        public bool FiscalModels { get; set; }
        /// <summary>
        /// label and testdata bool for Eco Options (incr_EcoOptions)
        /// </summary>
        public string EcoOptionsLabel { get; set; }
        public bool EcoOptions { get; set; }
        /// <summary>
        /// label and testdata bool for General Info (incr_GeneralInfo)
        /// </summary>
        public string GeneralInfoLabel { get; set; }
        public bool GeneralInfo { get; set; }
        /// <summary>
        /// label and testdata bool for Test Data (incr_TestData)
        /// </summary>
        public string TestDataLabel { get; set; }
        public bool TestData { get; set; }
        /// <summary>
        /// label and testdata bool for Revenue (incr_Revenue)
        /// </summary>
        public string RevenueLabel { get; set; }
        public bool Revenue { get; set; }
        /// <summary>
        /// label and testdata bool for Expenses (incr_Expenses)
        /// </summary>
        public string ExpenseLabel { get; set; }
        public bool Expenses { get; set; }
        /// <summary>
        /// Label and testdata bool for Shrinkage (incr_Shrinkage)
        /// </summary>
        public string ShrinkageLabel { get; set; }
        public bool Shrinkage { get; set; }
        /// <summary>
        /// List of all selected Streams for the model
        /// </summary>
        public phdBaseListCl<IncrementalStreamPropertiesStruc> StreamProperties;
        /// <summary>
        /// List of all selected Model Cash Templates that valid for this case for the model
        /// </summary>
        public List<IncrmentalCashTempOptions> ModelCashTemplates;
        /// <summary>
        /// record status
        /// </summary>
        public RecordStatus Status { get; set; }

        /// <summary>
        /// default constructor
        /// </summary>
        public IncrementalPropertiesStruc()
        {
            // Calling Clear here gives a new instance non-null lists and ids of -1. Compare reads
            // the ids without any checks.
            Clear();
        }
        /// <summary>
        /// clears the structure
        /// </summary>
        public void Clear()
        {
            // -1 marks an unset scenario or case. Compare orders it before any id of zero or
            // above.
            CorpScenarioId = -1;
            CaseId = -1;
            DailyData = false;
            Investments = false;
            MonthlyHistory = false;
            Ownership = false;
            ProjectionsAll = false;
            ProjectionsStartDate = false;
            EcoOptions = false;
            GeneralInfo = false;
            // An existing list is emptied in place rather than replaced, so any other holder of
            // the same list reference also sees it emptied.
            if(ModelCashTemplates == null)
            {
                ModelCashTemplates = new List<IncrmentalCashTempOptions>();
            }
            else
            {
                ModelCashTemplates.Clear();
            }

            if (StreamProperties == null)
            {
                StreamProperties = new phdBaseListCl<IncrementalStreamPropertiesStruc>();
            }
            else
            {
                StreamProperties.Clear();
            }
            Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Compares the structure with another object
        /// </summary>
        /// <returns></returns>
        public override bool Equals(object struc)
        {
            // Callers must pass a non-null IncrementalPropertiesStruc. The cast throws
            // InvalidCastException for other types, and the typed overload reads fields from the
            // argument without a null check.
            return Equals((IncrementalPropertiesStruc)struc);
        }
        public static bool operator ==(IncrementalPropertiesStruc leftSide, IncrementalPropertiesStruc rightSide)
        {

            // The reference check comes first, so two nulls are equal. The casts to object on the
            // next line keep this operator from calling itself.
            if (Object.ReferenceEquals(leftSide, rightSide)){ return true; }
            if (((object)leftSide == null) || ((object)rightSide == null)){ return false; }
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(IncrementalPropertiesStruc leftSide, IncrementalPropertiesStruc rightSide)
        {
            // Defined through ==, so its null handling matches that operator.
            return (leftSide == rightSide) == false;
        }

        public override string ToString() { return ""; }
        public override int GetHashCode()
        {
            return unchecked((CorpScenarioId * 397) ^ CaseId);
        }

        /// <summary>
        /// Only the two ids and eight flags take part. The labels, FiscalModels, TestData, Revenue,
        /// Expenses, Shrinkage, BaseCaseId, IsBaseCase, both lists and Status are ignored. The
        /// argument must not be null.
        /// </summary>
        public bool Equals(IncrementalPropertiesStruc struc)
        {
            bool ret = true;
            if (this.CorpScenarioId != struc.CorpScenarioId) { return false; }
            if (this.CaseId != struc.CaseId) { return false; }
            if (this.DailyData != struc.DailyData) { return false; }
            if (this.Investments != struc.Investments) { return false; }
            if (this.MonthlyHistory != struc.MonthlyHistory) { return false; }
            if (this.Ownership != struc.Ownership) { return false; }
            if (this.ProjectionsAll != struc.ProjectionsAll) { return false; }
            if (this.ProjectionsStartDate != struc.ProjectionsStartDate) { return false; }
            if (this.EcoOptions != struc.EcoOptions) { return false; }
            if (this.GeneralInfo != struc.GeneralInfo) { return false; }
            return ret;
        }

        public int CompareTo(IncrementalPropertiesStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Orders by CorpScenarioId, then CaseId. For example, (corp 1, case 9) sorts before (corp
        /// 2, case 3). Flags are not compared, so two instances that Equals rejects can still
        /// compare as 0. Neither argument may be null.
        /// </summary>
        public int Compare(IncrementalPropertiesStruc ls, IncrementalPropertiesStruc rs)
        {
            int compare = ls.CorpScenarioId.CompareTo(rs.CorpScenarioId); if (compare != 0) { return compare; }
            compare = ls.CaseId.CompareTo(rs.CaseId); if (compare != 0) { return compare; }            
            return compare;
        }
    }
}
