/*
 * Holds one Corp.Scenario row as a value type: id, label, abbreviation and do-not-delete flag,
 * plus a RecordStatus that CorpScenarioClass reads in SetRow to choose insert, update or delete.
 * Because it is a struct, each read from a list or each ref pass works on a copy. That is why the
 * table class writes the struct back into its work list after an upsert. Equality covers the four
 * row fields, and ordering is by label, ignoring case.
 */
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
    {
    /// <summary>
    /// Structure for the CorpScenario values and status.  
    /// </summary>
    public struct CorpScenarioStruc : System.IEquatable<CorpScenarioStruc>, IComparer<CorpScenarioStruc>, System.IComparable<CorpScenarioStruc>
        {
        private string labelText;
        private int corpScenarioId;
        private string abbr;
        private bool doNotDelete;
        private RecordStatus status;
        private int nextInsertedId;
        /// <summary>
        /// Internal twin of Label over the same field; CorpScenarioClass reads it directly when
        /// binding the inLabel parameter and when returning the result of getSingleLabel.
        /// </summary>
        internal string label
            {
            get
                {
                return this.labelText;
                }
            set
                {
                this.labelText = value;
                }
            }
        public int CorpScenarioId
            {
            get
                {
                return this.corpScenarioId;
                }
            set
                {
                this.corpScenarioId = value;
                }
            }
        public string Label
            {
            get
                {
                return this.label;
                }
            set
                {
                this.label = value;
                }
            }
        public string Abbr
            {
            get
                {
                return this.abbr;
                }
            set
                {
                this.abbr = value;
                }
            }
        public bool DoNotDelete
            {
            get
                {
                return this.doNotDelete;
                }
            set
                {
                this.doNotDelete = value;
                }
            }
        /// <summary>
        /// Not compared by Equals. UpsertTable sets it to Clean after writing, so a later setAll
        /// skips a struct saved once unless its status is set again.
        /// </summary>
        public RecordStatus Status
            {
            get
                {
                return this.status;
                }
            set
                {
                this.status = value;
                }
            }
        public int NextInsertedId
            {
            get
                {
                return this.nextInsertedId;
                }
            set
                {
                this.nextInsertedId = value;
                }
            }
        /// <summary>
        /// Gives known values in place of a new struct's defaults, whose strings are null and whose
        /// id is 0; primePkFields calls it before setting the id.
        /// </summary>
        public void Clear()
            {
            CorpScenarioId = -1;
            this.Label = string.Empty;
            this.Abbr = string.Empty;
            this.DoNotDelete = false;
            this.NextInsertedId = 0;
            Status = RecordStatus.Clean;
            }

        /// <summary>
        /// The argument is unboxed to this struct, so it must hold a CorpScenarioStruc.
        /// </summary>
        public override bool Equals( System.Object struc )
            {
            return Equals( (CorpScenarioStruc) struc );
            }
        public static bool operator ==( CorpScenarioStruc leftSide, CorpScenarioStruc rightSide )
            {
            return leftSide.Equals( rightSide );
            }
        public static bool operator !=( CorpScenarioStruc leftSide, CorpScenarioStruc rightSide )
            {
            return !leftSide.Equals( rightSide );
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
        /// Test for equality.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public bool Equals( CorpScenarioStruc struc )
            {
            // Example: two copies with the same id, label, abbreviation and flag but with statuses
            // Insert and Clean are equal, and == also returns true for them.
            bool isEqual = true;

            if( CorpScenarioId != struc.CorpScenarioId )
                return false;
            if( Label != struc.Label )
                return false;
            if( Abbr != struc.Abbr )
                return false;
            if( DoNotDelete != struc.DoNotDelete )
                return false;
            return isEqual;
            }

        /// <summary>
        /// comparer function that orders by Label
        /// </summary>
        /// <param name="ls"></param>
        /// <returns></returns>
        public int CompareTo( CorpScenarioStruc ls )
            {
            return Compare( this, ls );
            }

        /// <summary>
        /// comparer function that orders by Label
        /// </summary>
        /// <param name="ls"></param>
        /// <param name="rs"></param>
        /// <returns></returns>
        public int Compare( CorpScenarioStruc ls, CorpScenarioStruc rs )
            {
            // The third argument makes the comparison ignore case, so "Base" and "BASE" give 0; a
            // null label sorts before any other.
            return string.Compare( ls.Label, rs.Label, true );
            }
        }
    }
