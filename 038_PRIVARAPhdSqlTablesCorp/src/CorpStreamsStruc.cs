using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp {
    /// <summary>
    /// Each test area the customer will have their own stream categories. For example, the Water Treatment
    /// test area is most likely going to have various source water streams as its first stream category.
    /// The second stream category will deal with the treated water. Further stream categories deal with the
    /// waste, of which biosolids will be under it's own category.
    /// Very few actual streams will be in most stream categories unless the user actually creates them,
    /// but at least there are a knowledge base of streams for the user to pick and choose from.
    /// </summary>
    public class CorpStreamCategoryStruc : RecordStatusClass<CorpStreamStruc>, IEquatable<CorpStreamCategoryStruc>, IComparer<CorpStreamCategoryStruc>, IComparable<CorpStreamCategoryStruc> {

        #region fields

        /// <summary>
        /// Holds the abbreviation with underscores in place of spaces. Clear never assigns it; it
        /// starts empty.
        /// </summary>
        internal string abbr = String.Empty;

        internal phdBaseListCl<CorpStreamStruc> streams;

        #endregion


        public int StreamCategoryId { get; set; }       // corp.StudyType

        /// <summary>
        /// set to the StudyType.StudyType value. This is also set to don't delete in the StudyType table.
        /// </summary>
        public int CorpQualifierTypeId { get; set; }

        public string DisplayLabel { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// Spaces are stored as underscores and turned back on read: "Raw Water" is stored as
        /// "Raw_Water". An abbreviation that already holds an underscore reads back with a space.
        /// </summary>
        public string Abbr {
            get { return abbr.Replace('_', ' '); }
            set { abbr = value.Replace(' ', '_'); }
        }

        /// <summary>
        /// A value of 1 means this structure is one of the core structures. If so then the user
        /// can not delete it. Without this value being set to 1 the user can attempt to delete the record.
        /// </summary>
        public bool DoNotDelete { get; set; }

        /// <summary>
        /// There is no setter, and Clear empties this same list rather than replacing it, so a
        /// reference a caller holds stays attached to this category.
        /// </summary>
        public phdBaseListCl<CorpStreamStruc> Streams {
            get { return streams; }
        }


        public RecordStatus Status { get; set; }



        public CorpStreamCategoryStruc() {
            Clear();
        }


        public void Clear() {
            StreamCategoryId = -1;
            DisplayLabel = string.Empty;
            Label = string.Empty;
            DoNotDelete = false;
            Status = RecordStatus.Clean;

            if (streams == null) {
                streams = new phdBaseListCl<CorpStreamStruc>();
            } else 
            {
                streams.Clear();
            }
        }


        /// <summary>
        /// The argument must be a CorpStreamCategoryStruc. Any other type throws
        /// InvalidCastException in the cast.
        /// </summary>
        public override bool Equals(Object struc) {
            return Equals((CorpStreamCategoryStruc)struc);
        }


        /// <summary>
        /// The reference check first makes two nulls equal. The casts to object keep the null tests
        /// from calling this operator again.
        /// </summary>
        public static bool operator ==(CorpStreamCategoryStruc leftSide, CorpStreamCategoryStruc rightSide) {
            if (Object.ReferenceEquals(leftSide, rightSide)) {
                return true;
            }

            if (((object)leftSide == null) || ((object)rightSide == null)) {
                return false;
            }

            return (leftSide.Equals(rightSide));
        }


        public static bool operator !=(CorpStreamCategoryStruc leftSide, CorpStreamCategoryStruc rightSide) {
            return !(leftSide == rightSide);
        }


        /// <summary>
        /// MemberwiseClone copies the streams reference, so the clone and the original share one
        /// Streams list. Adding to one shows in both.
        /// </summary>
        public CorpStreamCategoryStruc ShallowClone() {
            return (CorpStreamCategoryStruc)this.MemberwiseClone();
        }


        public override string ToString() {
            return "";
        }


        public override int GetHashCode() {
            return base.GetHashCode();
        }


        /// <summary>
        /// Compares only the id, both labels and DoNotDelete. Abbr, CorpQualifierTypeId, Status and
        /// Streams are ignored, so categories that differ only in their streams are equal.
        /// </summary>
        public bool Equals(CorpStreamCategoryStruc struc) {
            bool f = true;

            if (StreamCategoryId != struc.StreamCategoryId) { return false; }
            if (DisplayLabel != struc.DisplayLabel) { return false; }
            if (Label != struc.Label) { return false; }
            if (DoNotDelete != struc.DoNotDelete) { return false; }

            return f;
        }


        public int CompareTo(CorpStreamCategoryStruc ls) {
            return Compare(this, ls);
        }


        /// <summary>
        /// Orders by DisplayLabel, ignoring case. "water" and "Water" compare as 0.
        /// </summary>
        public int Compare(CorpStreamCategoryStruc ls, CorpStreamCategoryStruc rs) {
            return string.Compare(ls.DisplayLabel, rs.DisplayLabel, true);
        }


    }



    public class CorpStreamStruc : RecordStatusClass<CorpStreamStruc>, IEquatable<CorpStreamStruc>, IComparer<CorpStreamStruc>, IComparable<CorpStreamStruc> {

        #region fields

        internal string label;
        internal string abbr = String.Empty;

        #endregion


        /// <summary>
        /// PK and autoid for Corp.Stream table
        /// </summary>
        public int StreamId { get; set; }

        public string Label {									// varchar(64)
            get { return label; }
            set { label = value; }
        }

        /// <summary>
        /// Both directions trim. " Raw Water " is stored as "Raw_Water" and read back as "Raw
        /// Water".
        /// </summary>
        public string Abbr {							// varchar(32)
            get { return abbr.Trim().Replace('_', ' '); }
            set { abbr = value.Trim().Replace(' ', '_'); }
        }


        /// <summary>
        /// FK to the CorpStreamCategory table. If this record is one of the standard streams, then this value
        /// will be the StreamCategoryId of the one that is assigned by default to this record. Very few users
        /// will need more than one CorpStreamCategory for their streams. If the user wants more than one, then
        /// the default will be used for those rows that are standard, but others would have to be created for
        /// each stream that can be assigned to more than one category.
        /// </summary>
        public int StreamCategoryId { get; set; }				// int Fk to Corp.StreamCategory


        /// <summary>
        /// Determines if this ECL will be given a value during the sampling stage. Can be changed by the
        /// user on a per sampling location basis. A value of 1 means yes.
        /// </summary>
        public int ECLInterest { get; set; }					// int


        /// <summary>
        /// Determines if this ECL will become part of the Net ECL calculations. Can be changed by the
        /// user on a per sampling location basis. A value of 1 means yes.
        /// </summary>
        public int NetInterest { get; set; }					// int


        /// <summary>
        /// This value is used to "map" the CorpStreamCategory row to the Analytical Designer row. For example,
        /// the Source Water CorpStreamCategory row will be mapped to the AnDesInWaterStreamCategory.
        /// The description of AnDesInWaterStreamCategory is AnDesStreamInWaterCategory, and tells Analytical Designer
        /// to add only rows that have the InputStream set to this value.
        /// </summary>
        public int InputStream { get; set; }					// int from Corp.Stream_InputStream


        /// <summary>
        /// This value is used to determine what typeId the analytical designer will use to add an input stream
        /// per test area.
        /// </summary>
        public int InputInterest { get; set; }					// int ID from Corp.Stream_InputInterest


        /// <summary>
        /// A value of 1 indicates that this stream is part of the standard streams. The user
        /// will not be able to delete these streams unless their role allows it.
        /// </summary>
        public int DoNotDelete { get; set; }					// int


        /// <summary>
        /// This is the corp.StudyType.StudyType value for a standard stream category; otherwise,
        /// the value will be String.Empty. StudyType row has do not delete set to 1 and only
        /// standard data will have a value for that option.
        /// </summary>
        public string TypeLabel { get; set; }					// varchar(16)


        public bool AnnualSum { get; set; }						// tinyInt(1)


        public RecordStatus Status { 
            get { return status; }
            set { SetStatus(this, value); }
        }


        /// <summary>
        /// AnnualSum is not reset here and keeps its earlier value.
        /// </summary>
        public void Clear() {
            StreamId = -1;
            Label = String.Empty;
            // Assigning through the setter makes abbr an empty string rather than null, so Abbr
            // can be read after Clear.
            Abbr = String.Empty;
            StreamCategoryId = -1;
            DoNotDelete = 0;
            TypeLabel = String.Empty;

            ECLInterest = 0;
            NetInterest = 0;
            InputStream = 0;
            InputInterest = 0;
            Status = RecordStatus.Clean;
        }


        public override bool Equals(Object struc) {
            return Equals((CorpStreamStruc)struc);
        }


        public static bool operator ==(CorpStreamStruc leftSide, CorpStreamStruc rightSide) {
            if (Object.ReferenceEquals(leftSide, rightSide)) {
                return true;
            }

            if (((object)leftSide == null) || ((object)rightSide == null)) {
                return false;
            }

            return (leftSide.Equals(rightSide));
        }


        public static bool operator !=(CorpStreamStruc leftSide, CorpStreamStruc rightSide) {
            return !(leftSide == rightSide);
        }


        /// <summary>
        /// Every field declared in this class is an int, a bool or a string, so the clone shares
        /// nothing mutable that is declared here.
        /// </summary>
        public CorpStreamStruc ShallowClone() {
            return (CorpStreamStruc)this.MemberwiseClone();
        }

        public override string ToString() {
            return "";
        }



        public override int GetHashCode() {
            return base.GetHashCode();
        }


        /// <summary>
        /// TypeLabel, AnnualSum and Status are not compared.
        /// </summary>
        public bool Equals(CorpStreamStruc struc) {
            bool f = true;

            if (StreamId != struc.StreamId) { return false; }
            if (Label != struc.Label) { return false; }
            if (Abbr != struc.Abbr) { return false; }
            if (StreamCategoryId != struc.StreamCategoryId) { return false; }
            if (ECLInterest != struc.ECLInterest) { return false; }
            if (NetInterest != struc.NetInterest) { return false; }
            if (InputStream != struc.InputStream) { return false; }
            if (InputInterest != struc.InputInterest) { return false; }
            if (DoNotDelete != struc.DoNotDelete) { return false; }

            return f;
        }


        public int CompareTo(CorpStreamStruc ls) {
            return Compare(this, ls);
        }


        /// <summary>
        /// Orders by StreamId ascending. Rows still holding the -1 set by Clear sort before saved
        /// rows.
        /// </summary>
        public int Compare(CorpStreamStruc ls, CorpStreamStruc rs) {
            return ls.StreamId.CompareTo(rs.StreamId);
        }
    }
}
