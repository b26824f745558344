/*
 * Holds one row that ties a case product stream to a qualifier and a deck, with labels for the
 * deck, stream and product and a RecordStatus. Equality and hashing rest on three ids:
 * ProdStreamDeckId, CaseProductStreamId and CorpQualifierId. Ordering rests on Sequence alone, so
 * two instances can sort as equal while Equals reports them different, and the reverse.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class ProdStreamDeckStruc : IEquatable<ProdStreamDeckStruc>, IComparer<ProdStreamDeckStruc>, IComparable<ProdStreamDeckStruc>
    {
        public ProdStreamDeckStruc()
        {
        }

        public int ProdStreamDeckId { get; set; }
        public int CaseProductStreamId { get; set; }
        public int CorpQualifierId { get; set; }
        public CorpQualifierTypeEnum CorpQualifierType { get; set; }
        public int Sequence { get; set; }

        public int CorpDeckTypesId { get; set; }
        public string CorpDeckLabel { get; set; }

        public int CorpStreamId { get; set; }
        public string CorpStreamLabel { get; set; }

        public int CorpProductId { get; set; }
        public string CorpProductLabel { get; set; }
        public Product_TypesEnum ProductType { get; set; }

        private RecordStatus status;
        public RecordStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        #region need to merge

        private int nextInsertedId;

        public int NextInsertedId
        {
            get { return nextInsertedId; }
            set { nextInsertedId = value; }
        }
        #endregion

        #region Clear
        public void Clear()
        {
            // ProdStreamDeckId resets to -1 while the other ids reset to 0; the deck, stream and
            // product ids, labels and ProductType keep their values.
            ProdStreamDeckId = -1;
            CaseProductStreamId = 0;
            CorpQualifierId = 0;
            NextInsertedId = 0;
            Sequence = 0;
            Status = RecordStatus.Clean;
        }
        #endregion

        #region public/overriden methods

        /// <summary>
        /// The as cast turns null or any object of another type into null, which the typed Equals
        /// answers with false.
        /// </summary>
        public override bool Equals(object struc)
        {
            return Equals(struc as ProdStreamDeckStruc);
        }

        /// <summary>
        /// A null left side is handled here, so two nulls are equal and null against an instance is
        /// not; any other case defers to the typed Equals, which handles a null right side.
        /// </summary>
        public static bool operator ==(ProdStreamDeckStruc leftSide, ProdStreamDeckStruc rightSide)
        {
            if (ReferenceEquals(leftSide, null))
            {
                return ReferenceEquals(rightSide, null);
            }
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(ProdStreamDeckStruc leftSide, ProdStreamDeckStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Uses the same three ids as Equals, so equal instances hash alike; unchecked lets the
        /// multiply-add wrap instead of throwing. With ids 5, 2 and 3: 17*31+5=532, 532*31+2=16494,
        /// 16494*31+3=511317.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + ProdStreamDeckId;
                hash = hash * 31 + CaseProductStreamId;
                hash = hash * 31 + CorpQualifierId;
                return hash;
            }
        }
        #endregion

        #region IEquatable<ProdStreamDeckStruc> Members
        /// <summary>
        /// Returns false at the first id that differs; Sequence, labels and Status play no part.
        /// </summary>
        public bool Equals(ProdStreamDeckStruc struc)
        {
            bool isEqual = true;

            if (ReferenceEquals(struc, null))
            {
                return false;
            }
            if (ProdStreamDeckId != struc.ProdStreamDeckId)
            {
                return false;
            }
            if (CaseProductStreamId != struc.CaseProductStreamId)
            {
                return false;
            }
            if (CorpQualifierId != struc.CorpQualifierId)
            {
                return false;
            }

            return isEqual;
        }
        #endregion

        #region IComparer<ProdStreamDeckStruc> Members

        public int CompareTo(ProdStreamDeckStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Orders by Sequence ascending: Sequence 2 against 5 gives a negative result.
        /// </summary>
        public int Compare(ProdStreamDeckStruc ls, ProdStreamDeckStruc rs)
        {
            return ls.Sequence.CompareTo(rs.Sequence);
        }

        public PRIVARA.PhdSql.Tables.CurrentCase.ModelDeckListListCl modelDeckList;

        #endregion
    }
}
