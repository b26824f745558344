/*
 * Holds one case's general-purpose attributes, keyed by CaseCaseId, as a mutable value type with a
 * RecordStatus tag. Clear puts it into a known empty state. Equals and the == and != operators
 * compare the data fields one by one. Compare and CompareTo order records by NextInsertedId first
 * and then by CaseCaseId. Because it is a struct, a copy read from a collection is independent, so
 * a change to that copy must be written back to take effect.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables {
    /// <summary>
    /// Compare never reads this, so any instance, including default(CaseGeneralPurposeStruc), can
    /// be handed to List.Sort or similar as the comparer.
    /// </summary>
    public struct CaseGeneralPurposeStruc : IEquatable<CaseGeneralPurposeStruc>,
        IComparer<CaseGeneralPurposeStruc>, IComparable<CaseGeneralPurposeStruc> {
        private int _caseCaseId;
        private double _latitude;
        private double _longitude;
        private string _location;
        private double _gradient;
        private double _tubingInnerDiameter;
        private double _totalDepth;
        private double _azimuth;
        private string _gasGather;
        private string _oilGather;
        private double _area;
        private RecordStatus _status;

        public int CaseCaseId {
            get { return _caseCaseId; }
            set { _caseCaseId = value; }
        }

        public double Latitude {
            get { return _latitude; }
            set { _latitude = value; }
        }

        public double Longitude {
            get { return _longitude; }
            set { _longitude = value; }
        }

        public string Location {
            get { return _location; }
            set { _location = value; }
        }

        public double Gradient {
            get { return _gradient; }
            set { _gradient = value; }
        }

        public double TubingInnerDiameter {
            get { return _tubingInnerDiameter; }
            set { _tubingInnerDiameter = value; }
        }

        public double TotalDepth {
            get { return _totalDepth; }
            set { _totalDepth = value; }
        }

        public double Azimuth {
            get { return _azimuth; }
            set { _azimuth = value; }
        }

        public string GasGather {
            get { return _gasGather; }
            set { _gasGather = value; }
        }

        public string OilGather {
            get { return _oilGather; }
            set { _oilGather = value; }
        }

        public double Area {
            get { return _area; }
            set { _area = value; }
        }

        public RecordStatus Status {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// NextInsertedId is the primary sort key in Compare but takes no part in Equals. Two
        /// records with the same data and different NextInsertedId are therefore equal but still
        /// sort apart.
        /// </summary>
        private int nextInsertedId;
        public int NextInsertedId { get { return nextInsertedId; } set { nextInsertedId = value; } }

        /// <summary>
        /// Sets CaseCaseId to -1 and the strings to empty instead of null, and marks the record
        /// Clean. A default-constructed struct has null strings and a CaseCaseId of 0, so it only
        /// matches a cleared one after Clear is called.
        /// </summary>
        public void Clear() {
            CaseCaseId = -1;
            Latitude = 0;
            Longitude = 0;
            Location = string.Empty;
            Gradient = 0;
            TubingInnerDiameter = 0;
            TotalDepth = 0;
            Azimuth = 0;
            GasGather = string.Empty;
            OilGather = string.Empty;
            Area = 0;
            NextInsertedId = 0;
            Status = RecordStatus.Clean;
        }

        public override bool Equals(object struc) {
            return Equals((CaseGeneralPurposeStruc)struc);
        }
        public static bool operator ==(CaseGeneralPurposeStruc leftSide, CaseGeneralPurposeStruc rightSide) {
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(CaseGeneralPurposeStruc leftSide, CaseGeneralPurposeStruc rightSide) {
            return !leftSide.Equals(rightSide);
        }

        public override string ToString() {
            return "";
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Checks eleven data fields in declaration order and returns false at the first
        /// difference. Status and NextInsertedId are not compared, so a copy marked dirty still
        /// equals its clean original. The doubles are compared exactly, so a NaN field never equals
        /// anything, not even itself.
        /// </summary>
        public bool Equals(CaseGeneralPurposeStruc struc) {
            bool result = true;

            if (CaseCaseId != struc.CaseCaseId) return false;
            if (Latitude != struc.Latitude) return false;
            if (Longitude != struc.Longitude) return false;
            if (Location != struc.Location) return false;
            if (Gradient != struc.Gradient) return false;
            if (TubingInnerDiameter != struc.TubingInnerDiameter) return false;
            if (TotalDepth != struc.TotalDepth) return false;
            if (Azimuth != struc.Azimuth) return false;
            if (GasGather != struc.GasGather) return false;
            if (OilGather != struc.OilGather) return false;
            if (Area != struc.Area) return false;

            return result;
        }

        /// <summary>
        /// Passes this as the left side, so a.CompareTo(b) has the same sign as Compare(a, b).
        /// </summary>
        public int CompareTo(CaseGeneralPurposeStruc ls) {
            return Compare(this, ls);
        }

        /// <summary>
        /// For example, if NextInsertedId is 2 for ls and 1 for rs, the result is positive whatever
        /// the ids are. If both are 0, as after Clear, and the CaseCaseIds are 5 and 9, the result
        /// is negative, so those records fall back to id order.
        /// </summary>
        public int Compare(CaseGeneralPurposeStruc ls, CaseGeneralPurposeStruc rs) {
            int result = 0;
            result = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
            if (result == 0) result = ls.CaseCaseId.CompareTo(rs.CaseCaseId);
            return result;
        }
    }
}
