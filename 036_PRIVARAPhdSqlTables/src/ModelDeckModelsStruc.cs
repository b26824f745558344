/*
 * Holds one deck model row: its identifiers, publication and cap settings, unit and currency ids,
 * a start date and a list of ModelDeckSegmentStruc segments. The constructor runs Clear, which
 * sets defaults and keeps any existing StartDate and SegmentList objects, emptying them instead of
 * replacing them. Equality, the == and != operators and hashing compare field values rather than
 * references. Sorting orders records by CorpProductId and then by Label.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Framework.Dal;
using System.Data.SqlClient;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class ModelDeckModelsStruc : IEquatable<ModelDeckModelsStruc>, IComparer<ModelDeckModelsStruc>, IComparable<ModelDeckModelsStruc>
    {
        #region Data Structure
        public int ModelDeckId { get; set; }
        public bool IsPublished { get; set; }
        /// <summary>
        /// Code outside this assembly can read IsUsed, but only code in the same assembly can set
        /// it.
        /// </summary>
        public bool IsUsed { get; internal set; }
        public string Label { get; set; }
        public int CorpProductId { get; set; }
        public Deck_ActionsEnum Action { get; set; }
        public double CapValue { get; set; }
		public string ProductLabel { get; set; }
		public bool DoNotApplyCap { get; set; }
		public int LinkDateId { get; set; }
		public CorpLinkDateStruc StartDate { get; set; }
        public int CurrencyId { get; set; }
		public int UnitId { get; set; }
		public string UnitLabel { get; set; }
        public int DUnitId { get; set; }
		public string DUnitLabel { get; set; }
        public int DeckTypesId { get; set; }

		public bool FixedEscalation { get; set; }
		public bool UntilMajorCap { get; set; }

        public bool IsEnergy { get; set; }
        public RecordStatus Status { get; set; }

        /// <summary>
        /// This is a public field rather than a property. Clear creates the list the first time and
        /// empties it on later calls, so anyone holding the reference keeps seeing the same list.
        /// </summary>
        public phdBaseListCl<ModelDeckSegmentStruc> SegmentList;
        
        #endregion

        #region Constructor/Methods
        public ModelDeckModelsStruc()
        {
            Clear();
        }

        /// <summary>
        /// Only the fields assigned here are reset. ProductLabel, DoNotApplyCap, LinkDateId,
        /// UnitLabel, DUnitId, DUnitLabel, FixedEscalation, UntilMajorCap and IsUsed keep whatever
        /// values they had.
        /// </summary>
        public void Clear()
        {
            ModelDeckId = -1;
            IsPublished = false;
            Label = string.Empty;
            CorpProductId = 0;
            DeckTypesId = -1;
            Action = Deck_ActionsEnum.Deck_Multi;
            CapValue = 0.0;
            UnitId = 1;
            CurrencyId = 1;
            if (StartDate == null) { StartDate = new CorpLinkDateStruc(); } else { StartDate.Clear(); }
            Status = RecordStatus.Clean;

            if (SegmentList == null)
            {
                SegmentList = new phdBaseListCl<ModelDeckSegmentStruc>();
            }
            else
            {
                SegmentList.Clear();
            }

            IsEnergy = false;
        }
        #endregion

        #region Methods

        #region overloaded operators
        public override bool Equals(object struc)
        {
            return Equals((ModelDeckModelsStruc)struc);
        }

        public static bool operator ==(ModelDeckModelsStruc leftSide, ModelDeckModelsStruc rightSide)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(leftSide, rightSide))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)leftSide == null) || ((object)rightSide == null))
            {
                return false;
            }

            // Return true if the fields match:
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(ModelDeckModelsStruc leftSide, ModelDeckModelsStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// The hash combines only fields that Equals also compares, so two records Equals treats as
        /// equal get the same hash; StartDate and CapValue are left out. For ModelDeckId 2 and
        /// IsPublished false, the first two steps give 2 * 31 + 0 = 62. The unchecked block lets
        /// later multiplications wrap instead of throwing on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = ModelDeckId;
                hash = hash * 31 + IsPublished.GetHashCode();
                hash = hash * 31 + (Label == null ? 0 : Label.GetHashCode());
                hash = hash * 31 + CorpProductId;
                hash = hash * 31 + Action.GetHashCode();
                hash = hash * 31 + IsEnergy.GetHashCode();
                return hash;
            }
        }

        public bool Equals(ModelDeckModelsStruc struc)
        {
            bool bReturn = true;

            if (ModelDeckId != struc.ModelDeckId) { return false; }
            if (IsPublished != struc.IsPublished) { return false; }
            // String != compares characters exactly, so labels that differ only in case are
            // unequal.
            if (Label != struc.Label) { return false; }
            if (CorpProductId != struc.CorpProductId) { return false; }
            if (Action != struc.Action) { return false; }
            // This uses whatever != is defined for CorpLinkDateStruc.
            if (StartDate != struc.StartDate) { return false; }
            // This is an exact double comparison, with no tolerance.
            if (CapValue != struc.CapValue) { return false; }

            if (IsEnergy != struc.IsEnergy) { return false; }

            return bReturn;
        }
        #endregion


        #region phdBaseClass Overrides

        public int CompareTo(ModelDeckModelsStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Orders first by CorpProductId and looks at Label only when the products match, using
        /// string.CompareTo, which is culture-sensitive. Products 3 and 5 give a negative result
        /// whatever the labels are.
        /// </summary>
        public int Compare(ModelDeckModelsStruc ls, ModelDeckModelsStruc rs)
        {
            int iReturn;

            iReturn = ls.CorpProductId.CompareTo(rs.CorpProductId);
            if (iReturn == 0)
            {
                // Product is the same - Sort by Label
                iReturn = ls.Label.CompareTo(rs.Label);
            }

            return iReturn;
        }
        #endregion
        #endregion
    }
}
