using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// This is a saved query row combined with column and table data. Identity, equality and
    /// sorting all rest on BaseQueryId alone.
    /// </summary>
    public class BaseQueryStruc : IEquatable<BaseQueryStruc>, IComparer<BaseQueryStruc>, IComparable<BaseQueryStruc>
    {
        //snake Class: BaseQueryStruc

        /// <summary>
        /// Gets and sets the BaseQueryId property
        /// </summary>
        public Int32 BaseQueryId { get; set; }
        /// <summary>
        /// Gets and sets the Label property
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// Gets and sets the BaseColumnId property
        /// </summary>
        public int BaseColumnId { get; set; }
        /// <summary>
        /// Gets and sets the BaseTableId property
        /// </summary>
        public int BaseTableId { get; set; }
        /// <summary>
        /// Gets and sets the Sequence property - used in the stored procedure for ordering the columns during recordset creation
        /// </summary>
        public int Sequence { get; set; }
        /// <summary>
        /// Gets and sets the bc_Label property
        /// </summary>
        public string bc_Label { get; set; }
        /// <summary>
        /// Gets and sets the bc_DisplayLAbel property
        /// </summary>
        public string bc_DisplayLabel { get; set; }
        /// <summary>
        /// Gets and sets the bc_DataType property
        /// </summary>
        public string bc_DataType { get; set; }
        /// <summary>
        /// Gets and sets the bc_EditStatus property
        /// </summary>
        public int bc_editStatus { get; set; }
        /// <summary>
        /// Gets and sets the bt_Label property
        /// </summary>
        public string bt_Label { get; set; }
        /// <summary>
        /// Gets and sets the bt_Alias property
        /// </summary>
        public string bt_Alias { get; set; }
        /// <summary>
        /// Gets and sets the bc_EditControlType
        /// </summary>
        public byte bc_EditControlType { get; set; }
        /// <summary>
        /// Gets and sets the bc_ControlSource
        /// </summary>
        public byte bc_ControlSource { get; set; }
        /// <summary>
        /// Gets and sets the bc_IdCodeId
        /// </summary>
        public int bc_IdCodeId { get; set; }
        /// <summary>
        /// Gets and sets the bc_DefaultValue
        /// </summary>
        public string bc_DefaultValue { get; set; }
        /// <summary>
        /// Gets and sets the Status property. This property is not a part of the dbImg but is readily available in the ActiveWindow.
        /// During creation of a liso of records from the image collections, this property will be set to the current image value from the
        /// active window record and is therefore not a permanenent property. If the value is "DELETED" - the dependent key is autmatically
        /// cleared. The record cannot be changed through the active window.
        /// </summary>
        public RecordStatus Status { get; set; }

        #region Methods

        /// <summary>
        /// Clear resets only BaseQueryId and Status. The column, table and label fields keep their
        /// values.
        /// </summary>
        public void Clear()
        {
            BaseQueryId = -1;
            Status = RecordStatus.Clean;
        }

        #endregion

        #region Comparison, Compare & 

        public override bool Equals(object struc)
        {
            return this.Equals((BaseQueryStruc)struc);
        }

        public static bool operator ==(BaseQueryStruc leftSide, BaseQueryStruc rightSide)
        {
            //Per the instructions in CA1062 help page, always check leftSide for NULL before calling the .Equals method so that 
            // the second check for NULL happens. Otherwise, a run-time error will occur (Microsoft documentation asserts 
            // -2147467261 == 0x80004003 == E_POINTER == "The pointer is invalid." within the CLR 4.0 This Error - which is a bug).
            if (ReferenceEquals(leftSide, rightSide)) return true;
            if (((object)leftSide == null) || ((object)rightSide == null)) return false;
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(BaseQueryStruc leftSide, BaseQueryStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return String.Format("");
        }

        public override int GetHashCode()
        {
            return BaseQueryId.GetHashCode();
        }

        public bool Equals(BaseQueryStruc struc)
        {
            bool rtn = true;

            // Records with the same BaseQueryId compare equal even when their column fields
            // differ, so rows for different columns of one query are equal.
            if (this.BaseQueryId != struc.BaseQueryId) { return false; }
            return rtn;
        }

        public int CompareTo(BaseQueryStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(BaseQueryStruc ls, BaseQueryStruc rs)
        {
            int rt = 0;

            // The sort is by BaseQueryId only, so columns of one query keep no order among
            // themselves unless Sequence is applied elsewhere.
            if (rt == 0) { rt = ls.BaseQueryId.CompareTo(rs.BaseQueryId); }
            return rt;
        }

        #endregion Comparison, Compare and Equals

    }
}
