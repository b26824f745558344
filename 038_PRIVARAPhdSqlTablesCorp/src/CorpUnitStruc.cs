/*
 * Holds one Corp unit row as a value type, with equality over its stored fields and ordering by
 * CorpUnitId. Status tracks the pending database action, in the same way as the other table
 * structs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public struct CorpUnitStruc : IEquatable<CorpUnitStruc>, IComparer<CorpUnitStruc>, IComparable<CorpUnitStruc>
    {

        public int CorpUnitId { get; set; }
        public string Label { get; set; }
        public int CorpBaseUnitId { get; set; }
        public double Scale { get; set; }
        public int DoNotDelete { get; set; }
        public int CorpConvertId { get; set; }
        /// <summary>
        /// Will be always empty when writing. 
        /// </summary>
        public string BaseLabel { get; set; }
        public RecordStatus Status { get; set; }


        /// <summary>
        /// Resets the stored fields and sets CorpUnitId to -1; BaseLabel keeps its value.
        /// </summary>
        public void Clear( )
        {
            this.CorpUnitId = -1;
            this.Label = string.Empty;
            this.CorpBaseUnitId = 0;
            this.Scale = 0.0F;
            this.DoNotDelete = 0;
            this.CorpConvertId = 0;
            this.Status = RecordStatus.Clean;

        }

        public override bool Equals( object struc )
        {
            return struc is CorpUnitStruc && this.Equals( ( CorpUnitStruc )struc );
        }


        /// <summary>
        /// Falls back to Equals when the two sides are not the same object.
        /// </summary>
        public static bool operator ==( CorpUnitStruc leftSide, CorpUnitStruc rightSide )
        {
            if( ( object )leftSide == ( object )rightSide )
            {
                return true;
            }
            if( ( ( object )leftSide == null ) || ( ( object )rightSide == null ) )
            {
                return false;
            }

            return leftSide.Equals( rightSide );
        }

        /// <summary>
        /// Uses Equals directly, without the object checks of ==.
        /// </summary>
        public static bool operator !=( CorpUnitStruc leftSide, CorpUnitStruc rightSide )
        {
            return !leftSide.Equals( rightSide );
        }

        public override string ToString( )
        {
            return "";
        }

        public override int GetHashCode( )
        {
            return base.GetHashCode( );
        }

        /// <summary>
        /// Compares every field except BaseLabel and Status, and Scale is compared exactly; it
        /// returns false at the first field that differs.
        /// </summary>
        public bool Equals( CorpUnitStruc struc )
        {
            bool result = true;
            if( this.CorpUnitId != struc.CorpUnitId )
            {
                return false;
            }

            if( this.Label != struc.Label )
            {
                return false;
            }
            if( this.CorpBaseUnitId != struc.CorpBaseUnitId )
            {
                return false;
            }
            if( this.Scale != struc.Scale )
            {
                return false;
            }
            if( this.DoNotDelete != struc.DoNotDelete )
            {
                return false;
            }

            if( this.CorpConvertId != struc.CorpConvertId )
            {
                return false;
            }

            return result;
        }

        public int CompareTo( CorpUnitStruc ls )
        {
            return this.Compare( this, ls );
        }



        #region IComparer<CorpUnitStruc> Members

        /// <summary>
        /// Orders by CorpUnitId only, so two units with the same id but different labels compare as
        /// 0 while Equals returns false.
        /// </summary>
        public int Compare( CorpUnitStruc ls, CorpUnitStruc rs )
        {
            return ls.CorpUnitId.CompareTo( rs.CorpUnitId );
        }

        #endregion

    }
}
