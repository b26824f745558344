/*
 * Holds a single CseQualifierProductId in a value type. Equals and Compare read no field, so every
 * pair of instances counts as equal and sorts as a tie. Clear changes nothing.
 */
using System;
using System.Data.SqlClient;
using System.Data.Common;
using System.Xml.Serialization;

using PRIVARA;
using PRIVARA.Common;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Tables {
    public struct xxCseQualifierProductStruc : IEquatable<xxCseQualifierProductStruc>, System.Collections.Generic.IComparer<xxCseQualifierProductStruc>, IComparable<xxCseQualifierProductStruc> {
        public int CseQualifierProductId { get; set; }

        public void Clear() {
            // NOTE! This method is not overriden as it is a structure
        }

        public override string ToString() {
            return ("");
        }

        public override int GetHashCode() {
            return (base.GetHashCode());
        }

        /// <summary>
        /// Returns true for any argument, whatever CseQualifierProductId holds.
        /// </summary>
        public bool Equals(xxCseQualifierProductStruc struc) {
            bool bRetVal = true;

            return (bRetVal);
        }

        public int CompareTo(xxCseQualifierProductStruc ls) {
            return Compare(this, ls);
        }

        /// <summary>
        /// Returns 0 for any pair, so sorting keeps no order based on the id.
        /// </summary>
        public int Compare(xxCseQualifierProductStruc ls, xxCseQualifierProductStruc rs) {
            int iRetval = 0;

            return iRetval;
        }
    }
}
