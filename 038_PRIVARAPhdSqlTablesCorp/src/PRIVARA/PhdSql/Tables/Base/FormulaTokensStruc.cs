/*
 * Holds one formula token (a label, a type, an id, an argument count and three flags) plus a
 * record status, and defines how tokens compare. Equality compares every field except Status.
 * Ordering looks only at TypeOf and then EcoId, so two tokens with different labels can sort as
 * equal yet not be Equal.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Base
	{
    /// <summary>
    /// A class, not a struct, so instances are shared by reference and may be null; the == operator
    /// below handles null.
    /// </summary>
    public class FormulaTokensStruc : IEquatable<FormulaTokensStruc>,
                                      IComparer<FormulaTokensStruc>,
                                      IComparable<FormulaTokensStruc>
        {
        public string Label { get; set; }
        public TokenTypeOf TypeOf { get; set; }
        public int EcoId { get; set; }
        public int Arguments { get; set; }
		public bool NeedsIdxMonth { get; set; }
        public bool RefrencesEcl { get; set; }
        public bool CashFormula { get; set; }
        public PRIVARA.Common.RecordStatus Status { get; set; }

        /// <summary>
        /// Resets to blank values: EcoId -1, empty label, TypeOf None, zero arguments, all flags
        /// false and status Clean.
        /// </summary>
        public void Clear()
            {
            Label = String.Empty;
            TypeOf = TokenTypeOf.None;
            EcoId = -1;
            Arguments = 0;
            NeedsIdxMonth = false;
            RefrencesEcl = false;
			CashFormula = false;
            Status = PRIVARA.Common.RecordStatus.Clean;
            }

        public override bool Equals(object struc)
            {
            return Equals((FormulaTokensStruc)struc);
            }

        /// <summary>
        /// The same reference, including two nulls, is equal; exactly one null is unequal;
        /// otherwise field equality decides.
        /// </summary>
        public static bool operator == (FormulaTokensStruc leftSide, FormulaTokensStruc rightSide)
            {
            if (ReferenceEquals(leftSide, rightSide))
                {
                return true;
                }
            if (ReferenceEquals(leftSide, null) || ReferenceEquals(rightSide, null)) return false;
            return leftSide.Equals(rightSide);
            }

        public static bool operator != (FormulaTokensStruc leftSide, FormulaTokensStruc rightSide)
            {
            return !(leftSide == rightSide);
            }

        public override string ToString()
            {
            return "";
            }

        public override int GetHashCode()
            {
            return base.GetHashCode();
            }

        /// <summary>
        /// Status is left out, so a token marked as changed still equals its clean copy.
        /// </summary>
        public bool Equals(FormulaTokensStruc struc)
            {
            bool retVal = true;
            if (Label != struc.Label) { return false; }
            if (TypeOf != struc.TypeOf) { return false; }
            if (EcoId != struc.EcoId) { return false; }
            if (Arguments != struc.Arguments) { return false; }
            if (NeedsIdxMonth != struc.NeedsIdxMonth) { return false; }
            if (RefrencesEcl != struc.RefrencesEcl) { return false; }
			if (CashFormula != struc.CashFormula) { return false; }
            return retVal;
            }

        public int CompareTo(FormulaTokensStruc ls)
            {
            return Compare(this, ls);
            }

        /// <summary>
        /// Orders by TypeOf, then by EcoId when the types match: for two tokens of the same type
        /// with EcoIds 3 and 8, comparing the first to the second gives a negative result. The
        /// label is never compared.
        /// </summary>
        public int Compare(FormulaTokensStruc ls, FormulaTokensStruc rs)
            {
            int i = 0;
            i = ls.TypeOf.CompareTo( rs.TypeOf);
            if (i == 0)
                i = ls.EcoId.CompareTo(rs.EcoId);
            return i;
            }
        }
    }
