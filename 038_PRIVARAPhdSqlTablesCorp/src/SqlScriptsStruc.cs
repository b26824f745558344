using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// One script row. Equality compares the four text fields, and ordering is by group, then
    /// label, ignoring case.
    /// </summary>
    public class SqlScriptsStruc : IEquatable<SqlScriptsStruc>, IComparer<SqlScriptsStruc>, IComparable<SqlScriptsStruc>
    {
        /// <summary>
        /// Clear leaves OrigCodeGroup and OrigCodeLabel as they were.
        /// </summary>
        public void Clear()
        {
            this.CodeGroup = string.Empty;
            this.CodeLabel = string.Empty;
            this.Description = string.Empty;
            this.SqlStatement = string.Empty;
            this.Status = RecordStatus.Clean;
        }

        public string CodeGroup { get; set; }
        public string CodeLabel { get; set; }
        public string Description { get; set; }
        public string SqlStatement { get; set; }

        /// <summary>
        /// These hold the keys as last read from the database. They are empty or null on a record
        /// that has not been saved yet.
        /// </summary>
        public string OrigCodeGroup { get; set; }
        public string OrigCodeLabel { get; set; }
        /// <summary>
        /// add process the status field, this will be set on a data read 
        /// and remain the same until it is otherwise set by user. It will
        /// not change by user actions until it is set to DeleteMe and the
        /// write to the database has completed.
        /// </summary>
        public RecordStatus Status { get; set; }

        #region IEquatable<SqlScriptsStruc> Members

        #region IEquatable<SqlScriptsStruc> Members

        /// <summary>
        /// NEEDED FOR IEQUATABLE
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public override bool Equals(object struc)
        {
            return this.Equals((SqlScriptsStruc)struc);
        }

        /// <summary>
        /// Needed for IEquatable
        /// </summary>
        /// <param name="leftSide"></param>
        /// <param name="rightSide"></param>
        /// <returns></returns>
        public static bool operator ==(SqlScriptsStruc leftSide, SqlScriptsStruc rightSide)
        {
            // The reference check comes first, so two nulls compare equal and Equals is never
            // called on null.
            if ((object)leftSide == (object)rightSide)
            {
                return true;
            }

            if ((object)leftSide == null || (object)rightSide == null)
            {
                return false;
            }

            return leftSide.Equals(rightSide);
        }

        /// <summary>
        /// Needed for IEquatable
        /// </summary>
        /// <param name="leftSide"></param>
        /// <param name="rightSide"></param>
        /// <returns></returns>
        public static bool operator !=(SqlScriptsStruc leftSide, SqlScriptsStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// NEEDED FOR IEQUATABLE
        /// gets the hash code
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Status and the Orig fields play no part in equality.
        /// </summary>
        public bool Equals(SqlScriptsStruc struc)
        {
            bool retVal = true;
            if (this.CodeGroup != struc.CodeGroup)
                return false;
            if (this.CodeLabel != struc.CodeLabel)
                return false;
            if (this.Description != struc.Description)
                return false;
            if (this.SqlStatement != struc.SqlStatement)
                return false;

            return retVal;
        }

        #region IComparable Members

        public int CompareTo(SqlScriptsStruc ls)
        {
            return this.Compare(this, ls);
        }

        #endregion



        /// <summary>
        /// The comparison ignores case, so "abc" and "ABC" with the same label compare as 0.
        /// </summary>
        public int Compare(SqlScriptsStruc ls, SqlScriptsStruc rs)
        {
            int retVal = 0;
            retVal = String.Compare(ls.CodeGroup, rs.CodeGroup, true);
            if (retVal == 0)
                retVal = String.Compare(ls.CodeLabel, rs.CodeLabel, true);

            return retVal;
        }
        #endregion
        #endregion
    }
}
