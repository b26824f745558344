using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// This is a class, so assigning it shares one instance. ShallowClone gives an independent
    /// copy.
    /// </summary>
    public class CorpInvestmentCatStruc : IEquatable<CorpInvestmentCatStruc>, IComparer<CorpInvestmentCatStruc>, IComparable<CorpInvestmentCatStruc>
    {
        public int InvestmentCatId {
            get;
            set;
            }
        public string Label {
            get;
            set;
            }
        public int InUse {
            get;
            set;
            }
        public int RunAfterEcl {
            get;
            set;
            }
        public int ReportCategoryId {
            get;
            set;
            }
        public string ReportCategoryLabel {
            get;
            set;
            }
        public RecordStatus Status {
            get;
            set;
            }
        /// <summary>
        /// Blanks out a structure
        /// </summary>
        public void Clear()
            {
            // ReportCategoryId and ReportCategoryLabel keep their values.
            InvestmentCatId = -1;
            Label = string.Empty;
            InUse = 0;
            RunAfterEcl = 0;
            Status = RecordStatus.Clean; // this record
            }
        /// <summary>
        /// Object.Equals override
        ///</summary>
        /// <param name="struc">the object the this gets compared to</param>
        /// <returns>true if they are equal</returns>
        public override bool Equals(object struc)
        {
            return (struc is CorpInvestmentCatStruc && Equals((CorpInvestmentCatStruc)struc));
        }
        public static bool operator ==(CorpInvestmentCatStruc leftSide, CorpInvestmentCatStruc rightSide)
        {
            // The same reference, including two nulls, is equal. Exactly one null is not.
            if (object.ReferenceEquals(leftSide, rightSide)){return true;}
            if ((object)leftSide == null || (object)rightSide == null) { return false; }
            return leftSide.Equals(rightSide);
        }
        public static bool operator !=(CorpInvestmentCatStruc leftSide, CorpInvestmentCatStruc rightSide)
        {
            return (!(leftSide == rightSide));
        }
        public CorpInvestmentCatStruc ShallowClone()
        {
            // Copies all property values into a new instance. Strings are immutable, so later
            // edits to either copy do not affect the other.
            return ((CorpInvestmentCatStruc)this.MemberwiseClone());
        }
        /// <summary>
        /// retrieves an empty string
        /// </summary>
        /// <returns>an empty string</returns>
        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// retrieves the hashed value of the struc
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return InvestmentCatId ^ (Label == null ? 0 : Label.GetHashCode()) ^ (InUse << 8) ^ (RunAfterEcl << 16);
        }
        /// <summary>
        /// does an equals on the individual member variables of the Struc.
        /// </summary>
        /// <param name="struc">the Struc to compare against</param>
        /// <returns>true if they are equal</returns>
        public bool Equals(CorpInvestmentCatStruc struc)
        {
            bool retVal = true;
            // ReportCategoryId, ReportCategoryLabel and Status are not compared.
            if (InvestmentCatId != struc.InvestmentCatId) { return false; }
            if (Label != struc.Label) { return false; }
            if (InUse != struc.InUse) { return false; }
            if (RunAfterEcl != struc.RunAfterEcl){return false;}
            return retVal;
        }
        /// <summary>
        /// Compares this structure tos the passed in structure
        /// </summary>
        /// <param name="ls">the structure to compare agains</param>
        /// <returns>1 if this > ls, 0 if this = ls, -1 if this < ls</returns>
        public int CompareTo(CorpInvestmentCatStruc ls)
        {
            return (Compare(this, ls));
        }
        /// <summary>
        /// Compares 2 structures
        /// </summary>
        /// <param name="ls">leftside structure</param>
        /// <param name="rs">rightside structure</param>
        /// <returns>1 if ls>rs, 0 if ls=rs, -1 if ls<rs</returns>
        public int Compare(CorpInvestmentCatStruc ls, CorpInvestmentCatStruc rs)
        {
            // Orders by Label only, ignoring case. "Drilling" and "drilling" compare 0 yet are
            // unequal under Equals.
            return (string.Compare(ls.Label, rs.Label, true));
        }
        }
    }
