/*
 * Holds one product row of a graph template as a mutable record: plotting options, axis limits,
 * stream references, labels, a record status and the id reported after a save. Clear puts a record
 * back to defaults before reuse. Equality and hashing look at the identifying fields and most plot
 * settings, while ordering uses only GraphTemplateId and then ProductOrder, so two records can
 * compare as 0 yet be unequal.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{

    public class GraphTemplateProductStruc : IEquatable<GraphTemplateProductStruc>, IComparer<GraphTemplateProductStruc>, IComparable<GraphTemplateProductStruc>
    {
        public int GraphTemplateProductId { get; set; }
        public int GraphTemplateId { get; set; }
        public int ProductOrder { get; set; }
        public int CorpProductId { get; set; }
        public int xGraphLabel { get; set; }
        public int GraphHistory { get; set; }
        public int GraphForcast { get; set; }
        public int GraphEndLabel { get; set; }
        public int PlotMethod { get; set; }
        public int GYAttrib { get; set; }
        public double AutoScale { get; set; }
        public double MinY { get; set; }
        public double MaxY { get; set; }
        public int PlotDaily { get; set; }
        public int ZoneId { get; set; }
        public int ProdType { get; set; }
        public bool PlotCum { get; set; }
        public int CorpStreamCategoryId { get; set; }
        public int CorpStreamId { get; set; }
        public int StreamInterest { get; set; }
        public int NormalizeId { get; set; }
        public TitlePositionEnum TitlePosition { get; set; }
        public bool ShowLabel { get; set; }
        public RecordStatus Status { get; set; }
        public string ProductLabel { get; set; }
        public string StreamLabel { get; set; }

        /// <summary>
        /// Backing field for NextInsertedId; Clear resets it to 0 through the property.
        /// </summary>
        int nextInsertedId;

        /// <summary>
        /// this contains the next-inserted id after a save();
        /// </summary>
        public int NextInsertedId
        {
            set
            {
                nextInsertedId = value;
            }
            get
            {
                return nextInsertedId;
            }

        }

        /// <summary>
        /// Resets the record to defaults. It leaves xGraphLabel, ZoneId, ProdType, PlotCum,
        /// StreamInterest and NormalizeId unchanged, so those keep whatever value they had.
        /// </summary>
        public void Clear()
        {
            // The id becomes -1 while the other numeric fields become 0, so a cleared record can
            // be told apart from one holding id 0.
            GraphTemplateProductId = -1;  
            GraphTemplateId = 0;
            ProductOrder = 0;
            CorpProductId = 0;
            GraphHistory = 0;
            GraphForcast = 0;
            GraphEndLabel = 0;
            PlotMethod = 0; 
            GYAttrib = 0;
            AutoScale = 0;
            MinY = 0.0;
            MaxY = 0.0;
            PlotDaily =0 ;
            NextInsertedId = 0;
            CorpStreamCategoryId = 0;
            CorpStreamId = 0;
            ShowLabel = false;
            TitlePosition = TitlePositionEnum.Left;
            Status = RecordStatus.Clean;
            ProductLabel = string.Empty;
            StreamLabel = string.Empty;
        }

        public override bool Equals(object struc)
        {
            // The cast throws InvalidCastException when the argument is another type. A null
            // argument reaches the typed Equals, which returns false.
            return this.Equals((GraphTemplateProductStruc)struc);
        }

        public static bool operator ==(GraphTemplateProductStruc leftSide, GraphTemplateProductStruc rightSide)
        {
            // A null left operand is equal only to a null right operand. Writing "x == null" with a
            // non-null x goes on to the typed Equals, which returns false for the null argument.
            if (ReferenceEquals(leftSide, null))
            {
                return ReferenceEquals(rightSide, null);
            }
            return leftSide.Equals(rightSide);
        }

        /// <summary>
        /// Defined as the negation of ==, so null operands are handled the same way.
        /// </summary>
        public static bool operator !=(GraphTemplateProductStruc leftSide, GraphTemplateProductStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        /// <summary>
        /// Every field is a value type, an enum or a string, and strings are immutable, so editing
        /// the clone never changes the original.
        /// </summary>
        public GraphTemplateProductStruc ShallowClone()
        {
            return (GraphTemplateProductStruc)this.MemberwiseClone();
        }

        /// <summary>
        /// Returns an empty string for every record, so formatting a record produces no text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        public override int GetHashCode()
        {
            // The hash combines fields that Equals compares, so two equal records hash alike and
            // hash-based collections treat them as the same key.
            unchecked
            {
                // Each step multiplies by 31 and adds the next field; unchecked lets the product
                // wrap past the int range instead of throwing when overflow checking is on.
                int hash = 17;
                hash = hash * 31 + GraphTemplateProductId;
                hash = hash * 31 + GraphTemplateId;
                hash = hash * 31 + ProductOrder;
                hash = hash * 31 + CorpProductId;
                hash = hash * 31 + (ProductLabel == null ? 0 : ProductLabel.GetHashCode());
                hash = hash * 31 + (StreamLabel == null ? 0 : StreamLabel.GetHashCode());
                return hash;
            }
        }

        /// <summary>
        /// Checks fields in order and returns false at the first difference. Fields not listed
        /// here, such as ZoneId, CorpStreamId, TitlePosition, ShowLabel, Status and NextInsertedId,
        /// do not affect equality. A NaN in AutoScale, MinY or MaxY makes the result false even
        /// against the same instance, since NaN != NaN.
        /// </summary>
        public bool Equals(GraphTemplateProductStruc struc)
        {
            Boolean isEqual = true;
            
            if (ReferenceEquals(struc, null))
            {
                return false;
            }
            
            if( this.GraphTemplateProductId != struc.GraphTemplateProductId )
            {
                return false;
            }
            
            if( this.GraphTemplateId != struc.GraphTemplateId )
            {
                return false;
            }
            
            if( this.ProductOrder != struc.ProductOrder )
            {
                return false;
            }
            
            if( this.CorpProductId != struc.CorpProductId )
            {
                return false;
            }
            
            if( this.GraphHistory != struc.GraphHistory )
            {
                return false;
            }
            
            if( this.GraphForcast != struc.GraphForcast )
            {
                return false;
            }
            
            if( this.GraphEndLabel != struc.GraphEndLabel )
            {
                return false;
            }
            
            if( this.PlotMethod != struc.PlotMethod )
            {
                return false;
            }
            
            if( this.GYAttrib != struc.GYAttrib )
            {
                return false;
            }
            
            if( this.AutoScale != struc.AutoScale )
            {
                return false;
            }
            
            if( this.MinY != struc.MinY )
            {
                return false;
            }
            
            if( this.MaxY != struc.MaxY )
            {
                return false;
            }
            
            if( this.PlotDaily != struc.PlotDaily )
            {
                return false;
            }
            
            // String != compares contents, so two null labels count as equal, and a null label
            // never equals an empty one.
            if (this.ProductLabel != struc.ProductLabel)
            {
                return false;
            }
            
            if (this.StreamLabel != struc.StreamLabel)
            {
                return false;
            }

            return isEqual;
        }

        /// <summary>
        /// Delegates to Compare with this as the left side; a null argument throws
        /// NullReferenceException when Compare reads its fields.
        /// </summary>
        public int CompareTo(GraphTemplateProductStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Orders by GraphTemplateId and breaks ties with ProductOrder. For example,
        /// (GraphTemplateId 5, ProductOrder 2) against (5, 7) gives 0 on the first key, then
        /// 2.CompareTo(7) is negative, so the first sorts earlier. Neither argument may be null.
        /// </summary>
        public int Compare(GraphTemplateProductStruc ls, GraphTemplateProductStruc rs)
        {
            int ret = 0;

            ret = ls.GraphTemplateId.CompareTo(rs.GraphTemplateId);
            if (ret == 0)
            {
                ret = ls.ProductOrder.CompareTo(rs.ProductOrder);
            }


            return ret;

        }
    }

}
