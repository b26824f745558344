using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp {
    /// <summary>
    /// Records compare and sort by CorpProductId only, while Equals compares all four value fields;
    /// Status never takes part in either.
    /// </summary>
    public class OilEquivStruc : IEquatable<OilEquivStruc>, IComparer<OilEquivStruc>, IComparable<OilEquivStruc> {

        internal string productLabel;

        public int CorpProductId { get; set; }
        public String ProductLabel {
            // Underscores are stored and spaces are shown, so a label set as "Crude Oil" is held
            // as "Crude_Oil" and read back as "Crude Oil".
            get { return productLabel.Replace("_", " "); }
            // A null value throws here, because Replace is called on it.
            set { productLabel = value.Replace(" ", "_"); }
        }
        public String UnitLabel { get; set; }
        public double EquivValue { get; set; }

        /// <summary>
        /// Indicator that the user has changed or viewed this record.
        /// </summary>
        public RecordStatus Status { get; set; }

        public void Clear() {
            CorpProductId = 0;
            // This goes through the setter, so the stored label becomes an empty string.
            ProductLabel = String.Empty;
            UnitLabel = String.Empty;
            EquivValue = 0.0;
        }

        public override bool Equals(Object struc) {
            // The cast throws InvalidCastException when the argument is some other type.
            return this.Equals((OilEquivStruc)struc);
        }

        public static bool operator ==(OilEquivStruc  leftSide, OilEquivStruc rightSide) {
            // <summary>
            // Handles case where one or both parameters are null
            // Uses Equals function if neither are null
            // </summary>
            // <param Name="leftSide">First object in the comparison.</param>
            // <param Name="rightSide">Second object in the comparison.</param>
            // <returns>true if the parameters are equal</returns>
            if((object)leftSide == (object)rightSide) 
                return true;

            // If one is null, but not both, return false.
            if ((object)leftSide == null || (object)rightSide == null) 
                return false;

            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(OilEquivStruc leftSide, OilEquivStruc rightSide) {
            return !(leftSide == rightSide);
        }

        public override String ToString() {
            return "";
        }

        public override int GetHashCode() {
            // The hash is per instance, so two records that are Equal can still hash differently
            // in a dictionary or set.
            return base.GetHashCode();
        }
        public bool Equals(OilEquivStruc struc) {
            bool f = true;

            if(this.CorpProductId != struc.CorpProductId)
                return false;
            // The comparison is on the display form, after underscores are turned back into
            // spaces.
            if(this.ProductLabel != struc.ProductLabel)
                return false;
            if(this.UnitLabel != struc.UnitLabel)
                return false;
            if(this.EquivValue != struc.EquivValue)
                return false;

            return f;
        }

        public int CompareTo(OilEquivStruc ls) {
            return Compare(this, ls);
        }

        public int Compare(OilEquivStruc ls, OilEquivStruc rs) {
            // Either argument being null throws; there is no null ordering.
            return ls.CorpProductId.CompareTo(rs.CorpProductId);
        }
    }
}
