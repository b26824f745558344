using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Corp
	{
    /// <summary>
    /// A value type, so assignment copies the fields. Image is an array, however, so the copies
    /// share the same bytes.
    /// </summary>
    public struct CorpBitmapsStruc : IEquatable<CorpBitmapsStruc>,
		                             IComparer<CorpBitmapsStruc>,
		                             IComparable<CorpBitmapsStruc>
		{      
        public int CorpBitMapId { get; set; }
        public string Label { get; set; }
        public int NumberBytes { get; set; }
        public byte[] Image { get; set; }
        public int Align { get; set; }
        public int TypeOf { get; set; }
        public string DefaultOutPath { get; set; }
        public RecordStatus Status {get; set; }
        public int NextInsertedId { get; set; }

        /// <summary>
        /// The record is initilized to unknown will passed to the server.
        /// Set the server values for a blank struc to the following:
        /// primary key (int) = -1
        /// strings = "" (can just fall through, default is empty)
        /// numeric fields = 0
        /// </summary>
        public void Clear()
            {
            // An id of -1 means no id, and a select then applies no id filter. NextInsertedId is
            // not reset.
            CorpBitMapId = -1;
            Label = string.Empty;
            NumberBytes = 0;
            Image = null;
            Align = 0;
            TypeOf = 0;
            DefaultOutPath = string.Empty;
            Status = RecordStatus.Clean;
            }

        #region EQUAL FUNCTIONS
        /// <summary>
        /// Using required because the Equals in the Interface IEquatable 
        /// is different from the one in the Object class.
        /// </summary>
        public override bool Equals(object struc)// required because of the Interface IEquatable
            {
            return Equals((CorpBitmapsStruc)struc);
            }

        public static bool operator == (CorpBitmapsStruc leftSide, CorpBitmapsStruc rightSide)
            {
            return leftSide.Equals(rightSide);
            }

        public static bool operator != (CorpBitmapsStruc leftSide, CorpBitmapsStruc rightSide)
            {
            return !leftSide.Equals(rightSide);
            }

        public override string ToString()
            {
            return "";
            }

        /// <summary>
        /// Required because the get hash definition is used to help equate one instance with another.
        /// </summary>
        public override int GetHashCode()
            {
            return base.GetHashCode();
            }

        /// <summary>
        /// Status and NextInsertedId are not compared. Image is compared by reference, so two
        /// arrays holding the same bytes are unequal.
        /// </summary>
        public bool Equals(CorpBitmapsStruc struc)
            {
            bool retVal = true;
            if ( CorpBitMapId != struc.CorpBitMapId ) { return false; }
            if (Label != struc.Label ) { return false; }
            if ( NumberBytes != struc.NumberBytes ) { return false; }
            if (Image != struc.Image ) { return false; }
            if (Align != struc.Align) { return false; }
            if (TypeOf != struc.TypeOf) { return false; }
            if (DefaultOutPath != struc.DefaultOutPath) { return false; }
            return retVal;
            }
        #endregion
        #region IComparable and IComparer FUNCTIONS
        /// <summary>
        /// Compares two structures by their Label, ignoring case.
        /// 0 = equal, -1 = lesss than, +1 greater than.
        /// </summary>
        public int CompareTo(CorpBitmapsStruc ls)
            {
            return Compare(this, ls);
            }

        /// <summary>
        /// A "static" comparison called by the generic list to sort.
        /// </summary>
        public int Compare(CorpBitmapsStruc ls, CorpBitmapsStruc rs)
            {
            // Case-insensitive, so "Logo" and "logo" compare as 0. This is the order findByLabel's
            // BinarySearch depends on.
            return string.Compare(ls.Label, rs.Label, true);
            }
        #endregion
        }
    }
