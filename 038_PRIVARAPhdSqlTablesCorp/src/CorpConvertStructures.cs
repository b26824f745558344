/*
 * Holds four value types for a conversion hierarchy: top-level convert records, their base units,
 * unit conversions and per-product factors. Each type has a Clear that sets its own id to -1,
 * other data to zero or empty, and Status to Clean. Its Equals compares field by field but ignores
 * Status, NextInsertedId and any table-object field. Compare and CompareTo use a narrower key, so
 * two values can sort as equal without being Equal. The three upper types each carry a public
 * field of the class named after the next type down: CorpConvertBaseClass, CorpConvertUnitClass
 * and CorpConvertUnitProductClass.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Row tying ConvertUnitId to ProductId through ConvertFactor, identified by
    /// CorpConvertUnitProductId. Equals covers all four data fields, while sort order uses only
    /// ConvertUnitId and then ProductId.
    /// </summary>
    public struct CorpConvertUnitProductStruc : IEquatable<CorpConvertUnitProductStruc>, IComparer<CorpConvertUnitProductStruc>, IComparable<CorpConvertUnitProductStruc>
    {
        private Int32 corpConvertUnitProductId;
        public Int32 CorpConvertUnitProductId
        {
            get
            {
                return corpConvertUnitProductId;
            }
            set
            {
                corpConvertUnitProductId = value;
            }
        }

        private Int32 convertUnitId;
        public Int32 ConvertUnitId
        {
            get
            {
                return convertUnitId;
            }
            set
            {
                convertUnitId = value;
            }
        }

        private Int32 productId;
        public Int32 ProductId
        {
            get
            {
                return productId;
            }
            set
            {
                productId = value;
            }
        }

        private double convertFactor;
        public double ConvertFactor
        {
            get
            {
                return convertFactor;
            }
            set
            {
                convertFactor = value;
            }
        }

        /// <summary>
        /// Pending database action for the row. CorpConvertUnitProductClass upserts rows marked
        /// Insert or Change, deletes rows marked Delete, and sets Clean after an upsert; Equals
        /// ignores it.
        /// </summary>
        private RecordStatus status;
        public RecordStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        /// <summary>
        /// Ignored by Equals and Compare; Clear resets it to 0.
        /// </summary>
        private Int32 nextInsertedId;
        public Int32 NextInsertedId
        {
            get
            {
                return nextInsertedId;
            }
            set
            {
                nextInsertedId = value;
            }
        }

        /// <summary>
        /// Null the struct.
        /// </summary>
        public void Clear()
        {
            // The id becomes -1 rather than 0, so a cleared value differs from
            // default(CorpConvertUnitProductStruc), whose id is 0.
            CorpConvertUnitProductId = -1;
            ConvertUnitId = 0;
            ProductId = 0;
            ConvertFactor = 0.0;
            NextInsertedId = 0;
            Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Overrides Equals object.  This is not an overload for the Equals function.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public override Boolean Equals(object struc)
        {
            // Unboxes the argument, so null raises NullReferenceException and a boxed value of
            // another type raises InvalidCastException.
            return Equals((CorpConvertUnitProductStruc)struc);
        }

        public static bool operator ==(CorpConvertUnitProductStruc leftSide, CorpConvertUnitProductStruc rightSide)
        {
            // Uses value equality through Equals(CorpConvertUnitProductStruc), so differences in
            // Status or NextInsertedId do not affect == or !=.
            return leftSide.Equals(rightSide);
        }


        public static bool operator !=(CorpConvertUnitProductStruc leftSide, CorpConvertUnitProductStruc rightSide)
        {
            return !leftSide.Equals(rightSide);
        }


        /// <summary>
        ///  Overrides ToString.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Overrides Get Hash code. 
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares the field values.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public Boolean Equals(CorpConvertUnitProductStruc struc)
        {
            // Checks run in field order and return at the first difference; isEqual is only
            // reached when all four match.
            bool isEqual = true;

            if (CorpConvertUnitProductId != struc.CorpConvertUnitProductId)
            {
                return false;
            }

            if (ConvertUnitId != struc.ConvertUnitId)
            {
                return false;
            }

            if (ProductId != struc.ProductId)
            {
                return false;
            }

            // Exact double comparison: a factor computed as 0.1 + 0.2 is not equal to 0.3, and a
            // NaN factor makes the value unequal even to a copy of itself.
            if (ConvertFactor != struc.ConvertFactor)
            {
                return false;
            }
            return isEqual;
        }

        public Int32 CompareTo(CorpConvertUnitProductStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Orders by ConvertUnitId and breaks ties with ProductId; the id and factor play no part.
        /// Example: (unit 3, product 7) against (3, 9) gives 0 on the unit, then 7.CompareTo(9) =
        /// -1. Two rows with the same pair compare 0 even when Equals is false.
        /// </summary>
        public Int32 Compare(CorpConvertUnitProductStruc ls, CorpConvertUnitProductStruc rs)
        {
            int retCompare = 0;

            retCompare = ls.ConvertUnitId.CompareTo(rs.ConvertUnitId);

            if (retCompare == 0)
            {
                retCompare = ls.ProductId.CompareTo(rs.ProductId);
            }

            return retCompare;
        }
    }

    /// <summary>
    /// Conversion to ToUnit, given both as a numeric ConvertFactor and as a text ConvertExpression,
    /// grouped under CorpConvertBaseId. Equals covers all five data fields; sorting uses
    /// CorpConvertBaseId and then ToUnit.
    /// </summary>
    public struct CorpConvertUnitStruc : IEquatable<CorpConvertUnitStruc>, IComparer<CorpConvertUnitStruc>, IComparable<CorpConvertUnitStruc>
    {
        private Int32 convertUnitId;
        public Int32 ConvertUnitId
        {
            get
            {
                return convertUnitId;
            }
            set
            {
                convertUnitId = value;
            }
        }

        private Int32 corpConvertBaseId;
        public Int32 CorpConvertBaseId
        {
            get
            {
                return corpConvertBaseId;
            }
            set
            {
                corpConvertBaseId = value;
            }
        }

        private Int32 toUnit;
        public Int32 ToUnit
        {
            get
            {
                return toUnit;
            }
            set
            {
                toUnit = value;
            }
        }

        private double convertFactor;
        public double ConvertFactor
        {
            get
            {
                return convertFactor;
            }
            set
            {
                convertFactor = value;
            }
        }

        private string convertExpression;
        public string ConvertExpression
        {
            get
            {
                return convertExpression;
            }
            set
            {
                convertExpression = value;
            }
        }

        /// <summary>
        /// Public field, not a property. Equals, Compare and Clear all leave it alone, so a cleared
        /// value keeps whatever reference it held.
        /// </summary>
        public CorpConvertUnitProductClass ConvertProductCl;

        private RecordStatus status;
        public RecordStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        private Int32 nextInsertedId;
        public Int32 NextInsertedId
        {
            get
            {
                return nextInsertedId;
            }
            set
            {
                nextInsertedId = value;
            }
        }

        /// <summary>
        /// Null the struct.
        /// </summary>
        public void Clear()
        {
            ConvertUnitId = -1;
            CorpConvertBaseId = 0;
            ToUnit = 0;
            ConvertFactor = 0.0;
            // Set to empty, not null. A default struct holds null here, and string != treats null
            // and empty as different, so the two never compare Equal on this field.
            ConvertExpression = String.Empty;
            NextInsertedId = 0;
            Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Overrides Equals object.  This is not an overload for the Equals function.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public override Boolean Equals(object struc)
        {
            return Equals((CorpConvertUnitStruc)struc);
        }

        public static bool operator ==(CorpConvertUnitStruc leftSide, CorpConvertUnitStruc rightSide)
        {
            return leftSide.Equals(rightSide);
        }


        public static bool operator !=(CorpConvertUnitStruc leftSide, CorpConvertUnitStruc rightSide)
        {
            return !leftSide.Equals(rightSide);
        }


        /// <summary>
        ///  Overrides ToString.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Overrides Get Hash code. 
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares the field values.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public Boolean Equals(CorpConvertUnitStruc struc)
        {
            bool isEqual = true;

            if (ConvertUnitId != struc.ConvertUnitId)
            {
                return false;
            }

            if (CorpConvertBaseId != struc.CorpConvertBaseId)
            {
                return false;
            }

            if (ToUnit != struc.ToUnit)
            {
                return false;
            }

            if (ConvertFactor != struc.ConvertFactor)
            {
                return false;
            }

            // String inequality is ordinal and case-sensitive, so expressions that differ only in
            // case or spacing make the values unequal.
            if (ConvertExpression != struc.ConvertExpression)
            {
                return false;
            }
            return isEqual;
        }

        public Int32 CompareTo(CorpConvertUnitStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// CorpConvertBaseId decides first and ToUnit only breaks ties. Example: base 2 with unit 5
        /// sorts before base 2 with unit 8, and after base 1 with unit 99.
        /// </summary>
        public Int32 Compare(CorpConvertUnitStruc ls, CorpConvertUnitStruc rs)
        {
            int retCompare = 0;

            retCompare = ls.CorpConvertBaseId.CompareTo(rs.CorpConvertBaseId);

            if (retCompare == 0)
            {
                retCompare = ls.ToUnit.CompareTo(rs.ToUnit);
            }

            return retCompare;
        }
    }

    /// <summary>
    /// Record for FromUnit under CorpConvertId, with DisplayLabel, Label and a DoNotDelete integer.
    /// Equals covers all six data fields, while sorting goes by DisplayLabel alone.
    /// </summary>
    public struct CorpConvertBaseStruc : IEquatable<CorpConvertBaseStruc>, IComparer<CorpConvertBaseStruc>, IComparable<CorpConvertBaseStruc>
    {
        private Int32 corpConvertBaseId;
        public Int32 CorpConvertBaseId
        {
            get
            {
                return corpConvertBaseId;
            }
            set
            {
                corpConvertBaseId = value;
            }
        }

        private Int32 corpConvertId;
        public Int32 CorpConvertId
        {
            get
            {
                return corpConvertId;
            }
            set
            {
                corpConvertId = value;
            }
        }

        private Int32 fromUnit;
        public Int32 FromUnit
        {
            get
            {
                return fromUnit;
            }
            set
            {
                fromUnit = value;
            }
        }

        private string displayLabel;
        public string DisplayLabel
        {
            get
            {
                return displayLabel;
            }
            set
            {
                displayLabel = value;
            }
        }

        private string label;
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }

        private Int32 doNotDelete;
        public Int32 DoNotDelete
        {
            get
            {
                return doNotDelete;
            }
            set
            {
                doNotDelete = value;
            }
        }

        /// <summary>
        /// Table-object reference left out of Equals, Compare and Clear, as with ConvertProductCl
        /// on the unit struct.
        /// </summary>
        public CorpConvertUnitClass ConvertUnitCl;

        private RecordStatus status;
        public RecordStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        /// <summary>
        /// Null the struct.
        /// </summary>
        public void Clear()
        {
            CorpConvertBaseId = -1;
            CorpConvertId = 0;
            FromUnit = 0;
            DisplayLabel = String.Empty;
            Label = String.Empty;
            DoNotDelete = 0;
            Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Overrides Equals object.  This is not an overload for the Equals function.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public override Boolean Equals(object struc)
        {
            return Equals((CorpConvertBaseStruc)struc);
        }

        public static bool operator ==(CorpConvertBaseStruc leftSide, CorpConvertBaseStruc rightSide)
        {
            return leftSide.Equals(rightSide);
        }


        public static bool operator !=(CorpConvertBaseStruc leftSide, CorpConvertBaseStruc rightSide)
        {
            return !leftSide.Equals(rightSide);
        }


        /// <summary>
        ///  Overrides ToString.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Overrides Get Hash code. 
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares the field values.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public Boolean Equals(CorpConvertBaseStruc struc)
        {
            bool isEqual = true;

            if (CorpConvertBaseId != struc.CorpConvertBaseId)
            {
                return false;
            }

            if (CorpConvertId != struc.CorpConvertId)
            {
                return false;
            }

            if (FromUnit != struc.FromUnit)
            {
                return false;
            }

            // Labels compare case-sensitively here, but Compare ignores case, so "Kg" and "kg"
            // sort as equal yet make the values unequal.
            if (DisplayLabel != struc.DisplayLabel)
            {
                return false;
            }

            if (Label != struc.Label)
            {
                return false;
            }

            if (DoNotDelete != struc.DoNotDelete)
            {
                return false;
            }
            return isEqual;
        }

        public Int32 CompareTo(CorpConvertBaseStruc ls)
        {
            return Compare(this, ls);
        }

        public Int32 Compare(CorpConvertBaseStruc ls, CorpConvertBaseStruc rs)
        {
            // Case-insensitive, culture-aware comparison of DisplayLabel only. A null label sorts
            // before any string, and two nulls compare 0. Example: "litre" against "Metre" is
            // negative because l precedes m whatever the case.
            return string.Compare(ls.DisplayLabel, rs.DisplayLabel, true);
        }
    }

    /// <summary>
    /// Top-level record holding an id, DisplayLabel, Label and DoNotDelete, plus a table-object
    /// field for base rows. Unlike CorpConvertBaseStruc, it sorts by Label.
    /// </summary>
    public struct CorpConvertStruc : IEquatable<CorpConvertStruc>, IComparer<CorpConvertStruc>, IComparable<CorpConvertStruc>
    {
        private Int32 corpConvertId;
        public Int32 CorpConvertId
        {
            get
            {
                return corpConvertId;
            }
            set
            {
                corpConvertId = value;
            }
        }

        private string displayLabel;
        public string DisplayLabel
        {
            get
            {
                return displayLabel;
            }
            set
            {
                displayLabel = value;
            }
        }

        private string label;
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }

        private Int32 doNotDelete;
        public Int32 DoNotDelete
        {
            get
            {
                return doNotDelete;
            }
            set
            {
                doNotDelete = value;
            }
        }

        public CorpConvertBaseClass ConvertBaseCl;

        private RecordStatus status;
        public RecordStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        /// <summary>
        /// Null the struct.
        /// </summary>
        public void Clear()
        {
            CorpConvertId = -1;
            DisplayLabel = String.Empty;
            Label = String.Empty;
            DoNotDelete = 0;
            Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Overrides Equals object.  This is not an overload for the Equals function.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public override Boolean Equals(object struc)
        {
            return Equals((CorpConvertStruc)struc);
        }

        /// <summary>
        /// The answer comes from Equals(CorpConvertStruc) once the reference checks have run; !=
        /// goes straight to Equals and negates it.
        /// </summary>
        public static bool operator ==(CorpConvertStruc leftSide, CorpConvertStruc rightSide)
        {
            if (ReferenceEquals(leftSide, rightSide))
            {
                return true;
            }

            if (ReferenceEquals(leftSide, null))
            {
                return false;
            }

            if (ReferenceEquals(rightSide, null))
            {
                return false;
            }

            return leftSide.Equals(rightSide);
        }


        public static bool operator !=(CorpConvertStruc leftSide, CorpConvertStruc rightSide)
        {
            return !leftSide.Equals(rightSide);
        }


        /// <summary>
        ///  Overrides ToString.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Overrides Get Hash code. 
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares the field values.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public Boolean Equals(CorpConvertStruc struc)
        {
            bool isEqual = true;

            if (CorpConvertId != struc.CorpConvertId)
            {
                return false;
            }

            if (DisplayLabel != struc.DisplayLabel)
            {
                return false;
            }

            if (Label != struc.Label)
            {
                return false;
            }

            if (DoNotDelete != struc.DoNotDelete)
            {
                return false;
            }
            return isEqual;
        }

        public Int32 CompareTo(CorpConvertStruc ls)
        {
            return Compare(this, ls);
        }

        public Int32 Compare(CorpConvertStruc ls, CorpConvertStruc rs)
        {
            // The sort key is Label, ignoring case; DisplayLabel has no effect on the order here.
            return string.Compare(ls.Label, rs.Label, true);
        }
    }
}
