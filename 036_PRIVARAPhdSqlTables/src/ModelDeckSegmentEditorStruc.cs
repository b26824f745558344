using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    // This class represents the ModelDeckSegment editor record structure of the currently selected model deck from the editor list.
    /// </summary>
    public class ModelDeckSegmentEditorStruc : IEquatable<ModelDeckSegmentEditorStruc>, IComparer<ModelDeckSegmentEditorStruc>, IComparable<ModelDeckSegmentEditorStruc>, IModelDeckSegmentEditor
    {
        //snake Class: ModelDeckSegmentEditorStruc

        /// <summary>
        /// Gets sets the ModelDeckSegmentId property
        /// </summary>
        public Int32 ModelDeckSegmentId { get;set; }
        /// <summary>
        /// Gets sets the ModelDeckId property
        /// </summary>
        public Int32 ModelDeckId { get;set; }
        /// <summary>
        /// Gets sets the Sequence property
        /// </summary>
        public Int32 Sequence { get;set; }
        /// <summary>
        /// Gets sets the Length property
        /// </summary>
        public Int32 Length { get;set; }
        /// <summary>
        /// Gets sets the SegmentValue property
        /// </summary>
        public Double SegmentValue { get;set; }
        /// <summary>
        /// Gets and sets the Status property. This property is not a part of the dbImg but is readily available in the ActiveWindow.
        /// During creation of a list of records from the image collections, this property will be set to the current image value from the 
        /// active window record and is therefore not a permanent property. If the value is "Deleted", the dependent key will be cleared.
        /// The record is changed through the active window.
        /// </summary>
        public RecordStatus Status { get;set;}


        #region Methods

        /// <summary>
        /// Clear resets the segment to the values of a new segment: an id of -1, zeroes elsewhere
        /// and Current status.
        /// </summary>
        public void Clear()
        {
            ModelDeckSegmentId = -1;
			ModelDeckId = 0;
			Sequence = 0;
			Length = 0;
			SegmentValue = 0.0;
            Status = RecordStatus.Clean;
        }

        #endregion

        #region Comparison, Compare & Equals

        public override bool Equals(object struc)
        {
            return this.Equals((ModelDeckSegmentEditorStruc)struc);
        }

        public static bool operator ==(ModelDeckSegmentEditorStruc leftSide, ModelDeckSegmentEditorStruc rightSide)
        {
            //Per the instructions in CA1062 help page, always check leftSide for NULL before calling the .Equals method so that 
            // the second check for NULL happens. Otherwise, a run-time error will occur (Microsoft documentation asserts 
            // -2147467261 == 0x80004003 == E_POINTER == "The pointer is invalid." within the CLR 4.0 This Error - which is a bug).
            if (ReferenceEquals(leftSide, rightSide)) return true;
            if (((object)leftSide == null) || ((object)rightSide == null)) return false;
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(ModelDeckSegmentEditorStruc leftSide, ModelDeckSegmentEditorStruc rightSide)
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

        public bool Equals(ModelDeckSegmentEditorStruc struc)
        {
            bool rtn = true;

            // This is the only typed Equals in these files that checks for null. A null argument
            // returns false instead of throwing.
            if ((object)this == (object)struc) { return true; }
            if ((object)this == null || (object)struc == null) { return false; }
            if (this.ModelDeckSegmentId != struc.ModelDeckSegmentId) { return false; }
            if (this.ModelDeckId != struc.ModelDeckId) { return false; }
            if (this.Sequence != struc.Sequence) { return false; }
            if (this.Length != struc.Length) { return false; }
            // SegmentValue is compared as an exact double, so values that differ only by rounding
            // count as unequal.
            if (this.SegmentValue != struc.SegmentValue) { return false; }
            return rtn;
        }

        public int CompareTo(ModelDeckSegmentEditorStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Segments sort by Sequence only. Two segments with the same Sequence compare as 0 even
        /// when their other fields differ.
        /// </summary>
        public int Compare(ModelDeckSegmentEditorStruc ls, ModelDeckSegmentEditorStruc rs)
        {
            int rt = 0;

            if (rt == 0) { rt = ls.Sequence.CompareTo(rs.Sequence); }
            return rt;
        }

        #endregion Comparison, Compare and Equals

    }
}
