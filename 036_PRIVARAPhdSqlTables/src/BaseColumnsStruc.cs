using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// This is a saved query column record. Equality compares all stored fields, but sorting uses
    /// only BaseColumnId.
    /// </summary>
    public class BaseColumnsStruc : IEquatable<BaseColumnsStruc>, IComparer<BaseColumnsStruc>, IComparable<BaseColumnsStruc>
    {
        //snake Class: BaseColumnsStruc

        /// <summary>
        /// Gets and sets the BaseColumnId property
        /// </summary>
        public Int32 BaseColumnId { get; set; }
        /// <summary>
        /// Gets and sets the BaseQueryId property
        /// </summary>
        public Int32 BaseQueryId { get; set; }
        /// <summary>
        /// Gets and sets the BaseTableId property
        /// </summary>
        public Int32 BaseTableId { get; set; }
        /// <summary>
        /// Gets and sets the Sequence property
        /// </summary>
        public Int32 Sequence { get; set; }
        /// <summary>
        /// Gets and sets the Label property
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// Gets and sets the DisplayLabel property
        /// </summary>
        public string DisplayLabel { get; set; }
        /// <summary>
        /// Gets and sets the DataType property
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// Gets and sets the EditStatus property
        /// </summary>
        public Int32 EditStatus { get; set; }
        /// <summary>
        /// Gets and sets the Status property. This property is not a part of the dbImg but is readily available in 
        /// the ActiveWindow class. During creation of a list of records from the image collections, this property
        /// will be set to os the ActiveWindows current image value. The record will be updated through the active window.
        /// This property is not permanently set unless obtained from the ActiveWindows collections. 
        /// </summary>
        public RecordStatus Status { get; set; }


        #region Methods

        /// <summary>
        /// Clear resets the column to the values of a new column, with an id of -1.
        /// </summary>
        public void Clear()
        {
            BaseColumnId = -1;
            BaseQueryId = 0;
            BaseTableId = 0;
            Sequence = 0;
            Label = string.Empty;
            DisplayLabel = string.Empty;
            DataType = string.Empty;
            EditStatus = 0;
            Status = RecordStatus.Clean;
        }

        #endregion

        #region Comparison, Compare & Equals

        public override bool Equals(object struc)
        {
            return this.Equals((BaseColumnsStruc)struc);
        }

        public static bool operator ==(BaseColumnsStruc leftSide, BaseColumnsStruc rightSide)
        {
            //Per the instructions in CA1062 help page, always check leftSide for NULL before calling the .Equals method so that 
            // the second check for NULL happens. Otherwise, a run-time error will occur (Microsoft documentation asserts 
            // -2147467261 == 0x80004003 == E_POINTER == "The pointer is invalid." within the CLR 4.0 This Error - which is a bug).
            if (ReferenceEquals(leftSide, rightSide)) return true;
            if (((object)leftSide == null) || ((object)rightSide == null)) return false;
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(BaseColumnsStruc leftSide, BaseColumnsStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return String.Format("");
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// String fields are compared with the string == operator, which is ordinal. Two null
        /// values count as equal.
        /// </summary>
        public bool Equals(BaseColumnsStruc struc)
        {
            bool rtn = true;

            if (this.BaseColumnId != struc.BaseColumnId) { return false; }
			if (this.BaseQueryId != struc.BaseQueryId) { return false; }
			if (this.BaseTableId != struc.BaseTableId) { return false; }
			if (this.Sequence != struc.Sequence) { return false; }
			if (this.Label != struc.Label) { return false; }
			if (this.DisplayLabel != struc.DisplayLabel) { return false; }
			if (this.DataType != struc.DataType) { return false; }
			if (this.EditStatus != struc.EditStatus) { return false; }
            return rtn;
        }

        public int CompareTo(BaseColumnsStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Columns sort by BaseColumnId only, not by Sequence.
        /// </summary>
        public int Compare(BaseColumnsStruc ls, BaseColumnsStruc rs)
        {
            int rt = 0;

            if (rt == 0) { rt = ls.BaseColumnId.CompareTo(rs.BaseColumnId); }
            return rt;
        }

        #endregion Comparison, Compare and Equals

    }
}
