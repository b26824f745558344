/*
 * Holds one case record as a plain value type: ids, labels, well location and geometry figures,
 * classification and lookup labels, a record status and a sort key used when new rows are merged.
 * Clear puts the fields it assigns back to defaults and gives the case a new GUID. The major-phase
 * id and label are not set directly; both setters look the product up through the shared
 * CorpProductClass instance, so the pair stays consistent with the product catalogue. Equality
 * checks a fixed set of 29 fields. Ordering uses NextInsertedId first and CaseCaseId second.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql;
using PRIVARA.PhdSql.Tables.Base;

using PRIVARA.PhdSql.Tables.Corp;
using System.Runtime.InteropServices;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
    #region Structure
    /// <summary>
    /// Because this is a struct, every assignment, parameter pass or return makes a full copy, so
    /// changing a property on a copy leaves the source value as it was. The same struct serves as
    /// its own IComparer, so any instance can be passed as the comparer to a sort.
    /// </summary>
    public struct CaseCasesStruc : IEquatable<CaseCasesStruc>, IComparer<CaseCasesStruc>, IComparable<CaseCasesStruc>
    {
        #region Members

        /// <summary>
        /// Clear sets this to -1. It is one of the 29 fields checked for equality and is the second
        /// sort key after NextInsertedId.
        /// </summary>
        int caseCaseId;
            /// <summary>
            /// Get/Set the Case_Id associated with this Case.
            /// </summary>
            public int CaseCaseId
            {
                get { return caseCaseId; }
                set
                {
                    this.caseCaseId = value;
                }
            }
        /// <summary>
        /// Not compared by Equals or ==, not used in ordering and not reset by Clear, so it keeps
        /// whatever value it was last given.
        /// </summary>
        int classSortNumber;
        public int ClassSortNumber
        {
            get { return classSortNumber; }
            set
            {
                this.classSortNumber = value;
            }
        }
        int rsvClassSortNumber;
        public int RsvClassSortNumber
        {
            get { return rsvClassSortNumber; }
            set
            {
                this.rsvClassSortNumber = value;
            }
        }
        int rsvCatSortNumber;
        public int RsvCatSortNumber
        {
            get { return rsvCatSortNumber; }
            set
            {
                this.rsvCatSortNumber = value;
            }
        }

        int corpConventionId;
        public int CorpConventionId
        {
            get { return corpConventionId; }
            set
            {
                this.corpConventionId = value;
            }
        }
        string label;
        public string Label
        {
            get { return label; }
            set
            {
                this.label = value;
            }
        }
        string nameWithExtensionValue;
        /// <summary>
        /// The property name is lower-case while its backing field has a Value suffix. Neither
        /// Clear, equality nor ordering touches it.
        /// </summary>
        public string nameWithExtension
        {
            get { return nameWithExtensionValue; }
            set
            {
                this.nameWithExtensionValue = value;
            }
        }
        string caseGUID;
        public string CaseGUID
        {
            get { return caseGUID; }
            set
            {
                this.caseGUID = value;
            }
        }
        int wellType;
        public int WellType
        {
            get { return wellType; }
            set
            {
                this.wellType = value;
            }
        }
        int caseType;
        public int CaseType
        {
            get { return caseType; }
            set
            {
                this.caseType = value;
            }
        }
        int corpCurrencyId;
        public int CorpCurrencyId
        {
            get { return corpCurrencyId; }
            set
            {
                this.corpCurrencyId = value;
            }
        }
        string field;
        public string Field
        {
            get { return this.field; }
            set
            {
                this.field = value;
            }
        }
        string reservoir;
        public string Reservoir
        {
            get { return reservoir; }
            set
            {
                this.reservoir = value;
            }
        }
        string county;
        public string County
        {
            get { return county; }
            set
            {
                this.county = value;
            }
        }
        string state;
        public string State
        {
            get { return state; }
            set
            {
                this.state = value;
            }
        }
        string country;
        public string Country
        {
            get { return country; }
            set
            {
                this.country = value;
            }
        }
        string operatorName;
        public string OperatorName
        {
            get { return operatorName; }
            set
            {
                this.operatorName = value;
            }
        }
        string well;
        public string Well
        {
            get { return well; }
            set
            {
                this.well = value;
            }
        }
        string baseApiCode;
        public string BaseApiCode
        {
            get { return baseApiCode; }
            set
            {
                this.baseApiCode = value;
            }
        }
        double latitude;
        public double Latitude
        {
            get { return latitude; }
            set
            {
                this.latitude = value;
            }
        }
        double longitude;
        public double Longitude
        {
            get { return longitude; }
            set
            {
                this.longitude = value;
            }
        }
        string location;
        public string Location
        {
            get { return location; }
            set
            {
                this.location = value;
            }
        }
        double gradient;
        public double Gradient
        {
            get { return gradient; }
            set
            {
                this.gradient = value;
            }
        }
        double tubingInnerDiameter;
        public double TubingInnerDiameter
        {
            get { return tubingInnerDiameter; }
            set
            {
                this.tubingInnerDiameter = value;
            }
        }
        double totalDepth;
        public double TotalDepth
        {
            get { return totalDepth; }
            set
            {
                this.totalDepth = value;
            }
        }
        double azimuth;
        public double Azimuth
        {
            get { return azimuth; }
            set
            {
                this.azimuth = value;
            }
        }
        string gasGather;
        public string GasGather
        {
            get { return gasGather; }
            set
            {
                this.gasGather = value;
            }
        }
        string oilGather;
        public string OilGather
        {
            get { return oilGather; }
            set
            {
                this.oilGather = value;
            }
        }
        double area;
        public double Area
        {
            get { return area; }
            set
            {
                this.area = value;
            }
        }
        double lateralLength;
        public double LateralLength
        {
            get { return lateralLength; }
            set
            {
                this.lateralLength = value;
            }
        }
        double trueVerticalDepth;
        public double TrueVerticalDepth
        {
            get { return trueVerticalDepth; }
            set
            {
                this.trueVerticalDepth = value;
            }
        }

        bool onShore;
        public bool OnShore
        {
            get { return onShore; }
            set
            {
                this.onShore = value;
            }
        }

        bool deepWater;
        public bool DeepWater
        {
            get { return deepWater; }
            set
            {
                this.deepWater = value;
            }
        }

        /// <summary>
        /// Written only through setMajorPhaseId or setMajorPhaseLabel, which always fill this and
        /// majorPhaseLabel from the same product row.
        /// </summary>
        int majorPhaseId;
            /// <summary>
            /// Gets the key Id for the major phase of the case
            /// </summary>
            public int MajorPhaseId
            {
                get { return majorPhaseId; }
                internal set
                {
                    // A value is stored only if the product lookup returns a row. If no product
                    // has this id, both the id and the label keep their previous values.
                    setMajorPhaseId(value);
                }
            }
            string majorPhaseLabel;
            /// <summary>
            /// Gets/Sets the major phase label
            /// </summary>
            public string MajorPhaseLabel
            {
                get { return majorPhaseLabel; }
                set
                {
                    // Assigning a label goes through a product lookup too, so an unknown label
                    // changes nothing, and a match may also change MajorPhaseId.
                    setMajorPhaseLabel(value);
                }
            }
        /// <summary>
        /// Only code in the same assembly can set this. Clear does not reset it and equality does
        /// not look at it.
        /// </summary>
        bool linkedByGeneralInfo;
        /// <summary>
        /// Set to true if this is linked by generalinfo
        /// </summary>
        public bool LinkedByGeneralInfo
        {
            get { return linkedByGeneralInfo; }
            internal set
            {
                linkedByGeneralInfo = value;
            }
        }

        /// <summary>
        /// This and the other label fields below, through CurrencyLabel, are outside equality and
        /// outside Clear, so two values that differ only in these labels count as equal.
        /// </summary>
        string classificationLabel;
        public string ClassificationLabel
        {
            get { return classificationLabel; }
            set
            {
                this.classificationLabel = value;
            }
        }
        string rsvClassLabel;
        public string RsvClassLabel
        {
            get { return rsvClassLabel; }
            set
            {
                this.rsvClassLabel = value;
            }
        }
        string rsvCatLabel;
        public string RsvCatLabel
        {
            get { return rsvCatLabel; }
            set
            {
                this.rsvCatLabel = value;
            }
        }
        string conventionLabel;
        public string ConventionLabel
        {
            get { return conventionLabel; }
            set
            {
                this.conventionLabel = value;
            }
        }
        string caseTypeLabel;
        public string CaseTypeLabel
        {
            get { return caseTypeLabel; }
            set
            {
                this.caseTypeLabel = value;
            }
        }
        string wellTypeLabel;
        public string WellTypeLabel
        {
            get { return wellTypeLabel; }
            set
            {
                this.wellTypeLabel = value;
            }
        }
        string currencyLabel;
        public string CurrencyLabel
        {
            get { return currencyLabel; }
            set
            {
                this.currencyLabel = value;
            }
        }
        /// <summary>
        /// Only the same assembly can set this. Like isIncremental it is left out of Clear and out
        /// of the equality checks.
        /// </summary>
        int origCaseId;
            /// <summary>
            /// Stores the id of the original Case this Case is based off
            /// </summary>
            public int OrigCaseId
            {
                get { return origCaseId; }
                internal set { origCaseId = value; }
            }
            bool incremental;
            /// <summary>
            /// True if this is a snap-shot which takes the changes
            /// from the original Case
            /// </summary>
            internal bool isIncremental
            {
                get { return incremental; }
                set { incremental = value; }
            }


        /// <summary>
        /// Clear sets this to RecordStatus.Clean. It is not compared, so a change in status alone
        /// does not make two values unequal.
        /// </summary>
        RecordStatus status;
        public RecordStatus Status
        {
            get { return this.status; }
            set
            {
                this.status = value;
            }
        }

        /// <summary>
        /// This is the primary sort key in Compare. Clear sets it to 0, and it is not part of
        /// equality, so two equal values can still sort apart.
        /// </summary>
        int nextInsertedId;
        /// <summary>
        /// get/set the next id that is needed to create a Table
        /// to be merged with this table.
        /// </summary>
        public int NextInsertedId
        {
            get { return nextInsertedId; }
            set { nextInsertedId = value; }
        }
        #endregion

        void setMajorPhaseLabel(string label)
        {
            // The probe struct carries only Label, and the first row returned is used. If several
            // products share a label, the id of products[0] is the one stored.
            phdBaseListCl<CorpProductStruc> products = CorpProductClass.CorpProductClassInstance.getByLabel(new CorpProductStruc() { Label = label });
            if (products.Count > 0)
            {
                this.majorPhaseId = products[0].CorpProductId;
                // The label is taken from the product row rather than from the argument, so what
                // is stored follows the catalogue's own text for that product.
                this.majorPhaseLabel = products[0].Label;
            }
        }
        void setMajorPhaseId(int id)
        {
            // Same pattern as setMajorPhaseLabel, but the probe carries only the primary key. An
            // empty result leaves both fields unchanged.
            phdBaseListCl<CorpProductStruc> products = CorpProductClass.CorpProductClassInstance.getByPk(new CorpProductStruc() { CorpProductId = id });
            if (products.Count > 0)
            {
                this.majorPhaseId = products[0].CorpProductId;
                this.majorPhaseLabel = products[0].Label;
            }
        }

        #region public methods

        /// <summary>
        /// Clears all elements of CaseClass class.
        /// </summary>
        public void Clear()
        {
            // -1 is the id value Clear gives to a case that has no id yet.
            this.CaseCaseId = -1;

            this.RsvClassSortNumber = 0;
            this.RsvCatSortNumber = 0;
            this.CorpConventionId = 0;
            this.Label = string.Empty;
            // A new GUID is made on every call, with its hyphens taken out, which leaves 32 hex
            // characters. Because CaseGUID is compared, two structs cleared one after the other
            // are not equal even though every other compared field matches.
            this.CaseGUID = System.Guid.NewGuid().ToString().Replace("-", "");
            this.WellType = 0;
            this.CaseType = 0;
            this.CorpCurrencyId = 0;
            this.Field = string.Empty;
            this.Reservoir = string.Empty;
            this.County = string.Empty;
            this.State = string.Empty;
            this.Country = string.Empty;
            this.OperatorName = string.Empty;
            this.Well = string.Empty;
            this.BaseApiCode = string.Empty;
            this.Latitude = 0.0;
            this.Longitude = 0.0;
            this.Location = string.Empty;
            this.Gradient = 0.0;
            this.TubingInnerDiameter = 0.0;
            this.TotalDepth = 0.0;
            this.Azimuth = 0.0;
            this.GasGather = string.Empty;
            this.OilGather = string.Empty;
            this.Area = 0.0;
            this.LateralLength = 0.0;
            this.TrueVerticalDepth = 0.0;
            this.NextInsertedId = 0;
            // The shore flag defaults to true and the deep-water flag to false. Neither flag is
            // compared by Equals or ==.
            this.OnShore = true;
            this.DeepWater = false;

            // Clear does not assign ClassSortNumber, the major phase, the label fields,
            // OrigCaseId, isIncremental or LinkedByGeneralInfo, so those keep their earlier
            // values.
            this.Status = RecordStatus.Clean;
        }



        public override bool Equals(object struc)
        {
            // The object is unboxed straight to this struct. Any other type makes the cast throw
            // InvalidCastException, and a null argument throws NullReferenceException.
            return Equals((CaseCasesStruc)struc);
        }

        /// <summary>
        /// Two case structures are identical if all compared elements 
        /// of leftSide equal the corresponding elements in rightSide.
        /// </summary>
        /// <param name="leftSide">Structure compared to rightSide structure.</param>
        /// <param name="rightSide">Structure compared to leftSide structure.</param>
        public static bool operator ==(CaseCasesStruc leftSide, CaseCasesStruc rightSide)
        {
            // Both arguments are value types, so ReferenceEquals boxes each one into its own
            // object before the check runs.
            if (object.ReferenceEquals(leftSide, rightSide))
            {
                return true;
            }

            if (object.ReferenceEquals(leftSide, null) || object.ReferenceEquals(rightSide, null))
            {
                return false;
            }

            // Each field is checked with CompareTo, and the first difference returns false. The
            // string fields use String.CompareTo, which compares with the current culture, while
            // Equals uses ordinal ==. For doubles, CompareTo treats NaN as equal to NaN, while !=
            // in Equals treats them as different. A null string on the left side throws.
            if (leftSide.CaseCaseId.CompareTo(rightSide.CaseCaseId) != 0)
                return false;
            if (leftSide.RsvClassSortNumber.CompareTo(rightSide.RsvClassSortNumber) != 0)
                return false;
            if (leftSide.RsvCatSortNumber.CompareTo(rightSide.RsvCatSortNumber) != 0)
                return false;
            if (leftSide.CorpConventionId.CompareTo(rightSide.CorpConventionId) != 0)
                return false;
            // The check order is the same as in Equals, so both methods look at the same 29
            // fields.
            if (leftSide.Label.CompareTo(rightSide.Label) != 0)
                return false;
            if (leftSide.CaseGUID.CompareTo(rightSide.CaseGUID) != 0)
                return false;
            if (leftSide.WellType.CompareTo(rightSide.WellType) != 0)
                return false;
            if (leftSide.CaseType.CompareTo(rightSide.CaseType) != 0)
                return false;
            if (leftSide.CorpCurrencyId.CompareTo(rightSide.CorpCurrencyId) != 0)
                return false;
            if (leftSide.Field.CompareTo(rightSide.Field) != 0)
                return false;
            if (leftSide.Reservoir.CompareTo(rightSide.Reservoir) != 0)
                return false;
            if (leftSide.County.CompareTo(rightSide.County) != 0)
                return false;
            if (leftSide.State.CompareTo(rightSide.State) != 0)
                return false;
            if (leftSide.Country.CompareTo(rightSide.Country) != 0)
                return false;
            if (leftSide.OperatorName.CompareTo(rightSide.OperatorName) != 0)
                return false;
            if (leftSide.Well.CompareTo(rightSide.Well) != 0)
                return false;
            if (leftSide.BaseApiCode.CompareTo(rightSide.BaseApiCode) != 0)
                return false;
            if (leftSide.Latitude.CompareTo(rightSide.Latitude) != 0)
                return false;
            if (leftSide.Longitude.CompareTo(rightSide.Longitude) != 0)
                return false;
            if (leftSide.Location.CompareTo(rightSide.Location) != 0)
                return false;
            if (leftSide.Gradient.CompareTo(rightSide.Gradient) != 0)
                return false;
            if (leftSide.TubingInnerDiameter.CompareTo(rightSide.TubingInnerDiameter) != 0)
                return false;
            if (leftSide.TotalDepth.CompareTo(rightSide.TotalDepth) != 0)
                return false;
            if (leftSide.Azimuth.CompareTo(rightSide.Azimuth) != 0)
                return false;
            if (leftSide.GasGather.CompareTo(rightSide.GasGather) != 0)
                return false;
            if (leftSide.OilGather.CompareTo(rightSide.OilGather) != 0)
                return false;
            if (leftSide.Area.CompareTo(rightSide.Area) != 0)
                return false;
            if (leftSide.LateralLength.CompareTo(rightSide.LateralLength) != 0)
                return false;
            if (leftSide.TrueVerticalDepth.CompareTo(rightSide.TrueVerticalDepth) != 0)
                return false;

            // Reached only when all 29 checks match. Fields outside this list, such as Status or
            // OnShore, do not affect the result.
            return true;
        }

        /// <summary>
        /// Not identical if any compared elements of leftSide are 
        /// not equal to the corresponding elements in rightSide.
        /// </summary>
        /// <param name="leftSide">Structure compared to rightSide structure.</param>
        /// <param name="rightSide">Structure compared to leftSide structure.</param>
        public static bool operator !=(CaseCasesStruc leftSide, CaseCasesStruc rightSide)
        {
            // This calls Equals(CaseCasesStruc) instead of negating ==, so != follows the ordinal
            // string and double rules of Equals and not the CompareTo rules of ==.
            return !leftSide.Equals(rightSide);
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Converts structure to hash code for comparisons.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares case structures for equality.
        /// </summary>
        /// <param name="struc">Case structure to compare to this.</param>
        public bool Equals(CaseCasesStruc struc)
        {
            // areEqual never changes. Any mismatch returns false right away, so true comes back
            // only after every field check has passed.
            bool areEqual = true;
            if (this.CaseCaseId != struc.CaseCaseId) { return false; }
            if (this.RsvClassSortNumber != struc.RsvClassSortNumber) { return false; }
            if (this.RsvCatSortNumber != struc.RsvCatSortNumber) { return false; }
            if (this.CorpConventionId != struc.CorpConventionId) { return false; }
            // String == compares by ordinal value and accepts nulls, so two null labels are equal
            // and a null label compared with an empty one is not.
            if (this.Label != struc.Label) { return false; }
            if (this.CaseGUID != struc.CaseGUID) { return false; }
            if (this.WellType != struc.WellType) { return false; }
            if (this.CaseType != struc.CaseType) { return false; }
            if (this.CorpCurrencyId != struc.CorpCurrencyId) { return false; }
            if (this.Field != struc.Field) { return false; }
            if (this.Reservoir != struc.Reservoir) { return false; }
            if (this.County != struc.County) { return false; }
            if (this.State != struc.State) { return false; }
            if (this.Country != struc.Country) { return false; }
            if (this.OperatorName != struc.OperatorName) { return false; }
            if (this.Well != struc.Well) { return false; }
            if (this.BaseApiCode != struc.BaseApiCode) { return false; }
            // Double != compares exact values: 0.1 + 0.2 stored in one struct and 0.3 stored in
            // another make Latitude differ and return false.
            if (this.Latitude != struc.Latitude) { return false; }
            if (this.Longitude != struc.Longitude) { return false; }
            if (this.Location != struc.Location) { return false; }
            if (this.Gradient != struc.Gradient) { return false; }
            if (this.TubingInnerDiameter != struc.TubingInnerDiameter) { return false; }
            if (this.TotalDepth != struc.TotalDepth) { return false; }
            if (this.Azimuth != struc.Azimuth) { return false; }
            if (this.GasGather != struc.GasGather) { return false; }
            if (this.OilGather != struc.OilGather) { return false; }
            if (this.Area != struc.Area) { return false; }
            if (this.LateralLength != struc.LateralLength) { return false; }
            if (this.TrueVerticalDepth != struc.TrueVerticalDepth) { return false; }

            return areEqual;
        }

        /// <summary>
        /// Compares this structure to another case structure.
        /// </summary>
        /// <param name="ls">Case structure to compare to this</param>
        public int CompareTo(CaseCasesStruc ls)
        {
            // The current instance is passed as the left side, so a positive result means this
            // value sorts after ls.
            return this.Compare(this, ls);
        }
        public int Compare(CaseCasesStruc ls, CaseCasesStruc rs)
        {
            int retVal = 0;
            // NextInsertedId decides first. For example, NextInsertedId 2 with id 1 against
            // NextInsertedId 1 with id 9 gives 2 vs 1, a positive result, and the ids are never
            // looked at.
            retVal = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
            if (retVal == 0)
                retVal = ls.CaseCaseId.CompareTo(rs.CaseCaseId);
            // Returns 0 only when both keys match, even if other fields differ. Sort order is
            // therefore not tied to Equals.
            return retVal;
        }

        #endregion

    }
    #endregion

}
