using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Holds one reservoir row and its child zones. Equality compares ReservoirId, FieldId, Label
    /// and Description only; zones, InUse, DefaultReservoir and Status never take part.
    /// </summary>
    public class ReservoirsStruc : IEquatable<ReservoirsStruc>, IComparer<ReservoirsStruc>, IComparable<ReservoirsStruc>
    {
        #region Properties
        public phdBaseListCl<ZonesStruc> Zones;
        public int ReservoirId { get; set; }
        public int FieldId { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public bool InUse { get; internal set; }
        public bool DefaultReservoir { get; internal set; }
        public RecordStatus Status { get; set; }

        #endregion Properties

        #region constructors
        public ReservoirsStruc()
        {
            // Clear sets the starting values, so a new record begins with ReservoirId -1 and
            // Status NOT_SET.
            Clear();
        }
        #endregion constructors

        #region instance methods

        public void Clear()
        {
            ReservoirId = -1;
            FieldId = 0;
            Label = string.Empty;
            Description = string.Empty;
            // Keeps the existing Zones list object when there is one, so any reference already
            // held to it sees the emptied list rather than a stale one.
            if (this.Zones == null)
            {
                Zones = new phdBaseListCl<ZonesStruc>();
            }
            else
            {
                Zones.Clear();
            }
            Status = RecordStatus.Clean;
        }

        public override bool Equals(object struc)
        {
            // A null argument or one of some other type is never equal.
            ReservoirsStruc other = struc as ReservoirsStruc;
            if ((Object)other == null)
            {
                return false;
            }
            return Equals(other);
        }

        public static bool operator == (ReservoirsStruc leftSide, ReservoirsStruc rightSide)
        {
            // Reference check first, so two nulls or the same instance are equal without any field
            // comparison.
            if (leftSide == (Object)rightSide)
            {
                return true;
            }
            // Ensure that the objects are not null so that we can check 
            // the values.  It's possible to compare with a null Object
            if (((Object)leftSide == null) || ((Object)rightSide == null))
            {
                return false;
            }
            
            return leftSide.Equals(rightSide);

        }

        public static bool operator != (ReservoirsStruc leftSide, ReservoirsStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return "";
        }

        public override int GetHashCode()
        {
            // Hashing uses the same fields as Equals, so two equal records share a hash code.
            unchecked
            {
                int hash = ReservoirId;
                hash = hash * 31 + FieldId;
                hash = hash * 31 + (Label == null ? 0 : Label.GetHashCode());
                hash = hash * 31 + (Description == null ? 0 : Description.GetHashCode());
                return hash;
            }
        }

        public bool Equals(ReservoirsStruc struc)
        {
            bool res = true;

            if (this.ReservoirId != struc.ReservoirId)
            { return false; }
            if (this.FieldId != struc.FieldId)
            { return false; }
            if (this.Label != struc.Label)
            { return false; }
            if (this.Description != struc.Description)
            { return false; }

            return res;
        }

        /// <summary>
        /// I put in comparing fieldid then label.  That may or may not be 
        /// exactly what we need to do.
        /// </summary>
        /// <param name="ls">left side object</param>
        /// <returns>a numerical value of the comparison.  0 if equal, negative 
        /// if left object comes before the right object.  Positive if left object 
        /// comes after right object.</returns>
        public int CompareTo(ReservoirsStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Orders by FieldId, then by Label ignoring case. Description and ReservoirId do not take
        /// part, so two records can compare as 0 yet not be Equal.
        /// </summary>
        public int Compare(ReservoirsStruc ls, ReservoirsStruc rs)
        {
            int retval = ls.FieldId.CompareTo(rs.FieldId);

            if (retval == 0)
            {
                retval = String.Compare(ls.Label, rs.Label, true);
            }

            return retval;
        }
        #endregion instance methods

        /// <summary>
        /// Creates a shallow copy of the current object
        /// </summary>
        /// <returns>A shallow copy of the current object</returns>
        public ReservoirsStruc ShallowClone()
        {
            // Zones is copied by reference, so the clone and the original share one zone list.
            return (ReservoirsStruc)this.MemberwiseClone();
        }
    }  // End Struct ReservoirStruc Implementation

    /// <summary>
    /// Holds one zone row under a reservoir. Equality compares ZonesId, ReservoirId, Label, Abbr
    /// and Description; InUse, DefaultZone and Status are left out.
    /// </summary>
    public class ZonesStruc : IEquatable<ZonesStruc>, IComparer<ZonesStruc>, IComparable<ZonesStruc>
    {
        #region Properties
        public int ZonesId { get; set; }
        public int ReservoirId { get; set; }
        public string Label { get; set; }
        public string Abbr { get; set; }
        public string Description { get; set; }
        public bool InUse { get; internal set; }
        public bool DefaultZone { get; internal set; }
        public RecordStatus Status { get; set; }
        #endregion Properties

        #region constructors
        public ZonesStruc()
        {
            Clear();
        }
        #endregion constructors

        #region instance methods

        public void Clear()
        {
            ZonesId = -1;
            ReservoirId = 0;
            Label = String.Empty;
            Abbr = String.Empty;
            Description = String.Empty;
            // InUse is not reset here, so Clear on a reused record keeps its earlier value.
            DefaultZone = false;
            Status = RecordStatus.Clean;
        }

        public override bool Equals(object struc)
        {
            // A null argument or one of another type is never equal.
            ZonesStruc other = struc as ZonesStruc;
            if ((Object)other == null)
            {
                return false;
            }
            return Equals(other);
        }

        public static bool operator == (ZonesStruc leftSide, ZonesStruc rightSide)
        {
            if (leftSide == (Object)rightSide)
            {
                return true;
            }
            // Ensure that the objects are not null so that we can check 
            // the values.  It's possible to compare with a null Object
            if (((Object)leftSide == null) || ((Object)rightSide == null))
            {
                return false;
            }

            return leftSide.Equals(rightSide);

        }

        public static bool operator != (ZonesStruc leftSide, ZonesStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return "";
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = ZonesId;
                hash = hash * 31 + ReservoirId;
                hash = hash * 31 + (Label == null ? 0 : Label.GetHashCode());
                hash = hash * 31 + (Abbr == null ? 0 : Abbr.GetHashCode());
                hash = hash * 31 + (Description == null ? 0 : Description.GetHashCode());
                return hash;
            }
        }

        public bool Equals(ZonesStruc struc)
        {
            bool res = true;

            if (this.ZonesId != struc.ZonesId)
            { return false; }
            if (this.ReservoirId != struc.ReservoirId)
            { return false; }
            if (this.Label != struc.Label)
            { return false; }
            if (this.Abbr != struc.Abbr)
            { return false; }
            if (this.Description != struc.Description)
            { return false; }

            return res;
        }

        /// <summary>
        /// Compares by label.
        /// </summary>
        /// <param name="ls">right side object</param>
        /// <returns>a numerical value of the comparison.  0 if equal, negative 
        /// if left object comes before the right object.  Positive if left object 
        /// comes after right object.</returns>
        public int CompareTo(ZonesStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(ZonesStruc ls, ZonesStruc rs)
        {
            // Case-insensitive Label order only, so two zones with the same label compare as 0
            // whatever their other fields.
            return String.Compare(ls.Label, rs.Label, true);
        }
        #endregion instance methods

        /// <summary>
        /// Creates a shallow copy of the current object
        /// </summary>
        /// <returns>A shallow copy of the current object</returns>
        public ZonesStruc ShallowClone()
        {
            return (ZonesStruc)this.MemberwiseClone();
        }
    }  // End Struct ZoneStruc Implementation
}
