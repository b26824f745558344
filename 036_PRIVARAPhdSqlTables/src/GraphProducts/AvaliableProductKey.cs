using System;
using System.Linq;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.GraphProducts
{
    /// <summary>
    /// Used to uniquely identify a product that is available.  It mimics the stream_key
    /// so that all available products have to have product key.
    /// </summary>
    public class AvaliableProductKey : IComparable<AvaliableProductKey>
    {
        /// <summary>
        /// identifies the specific product
        /// </summary>
        public int ProductId { get; set; }
        /// <summary>
        /// Indicates the type of product or if this is a variable
        /// </summary>
        public GraphProdTypeEnum ProductType { get; set; }
        /// <summary>
        /// identifies a category of stream which is used to cluster multiple streams that are the 
        /// same thing for different entities (cumgas, qgas, etc.)
        /// </summary>
        public int StreamCategoryId { get; set; }
        public int StreamId { get; set; }           // uniquely identifies the stream
        public Stream_InterestEnum StreamInterest { get; set; }      // interest type
        public bool PlotCum { get; set; }               // plot cum instead of stream value
        

        /// <summary>
        /// default constructor...sets up empty key
        /// </summary>
        public AvaliableProductKey() { Clear(); }
        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="key"></param>
        public AvaliableProductKey(AvaliableProductKey key)
        {
            // Copies all six key fields, so the copy compares equal to key. key must not be null.
            // A field added to this class must also be set here, in the element constructor, in
            // Clear and in CompareTo, or copies and ordering will no longer match.
            ProductId = key.ProductId;
            ProductType = key.ProductType;
            StreamId = key.StreamId;
            StreamInterest = key.StreamInterest;
            PlotCum = key.PlotCum;
            StreamCategoryId = key.StreamCategoryId;
        }

        /// <summary>
        /// this constructor creates a key from the elements passed to it
        /// </summary>
        /// <param name="prodId">identifies the product itself if known (variable)</param>
        /// <param name="prodType">Identifies the product type </param>
        /// <param name="streamCategoryId">The category of the stream id regardless of case</param>
        /// <param name="streamId"> identifies the actual stream</param>
        /// <param name="interestType">provides the interest type</param>
        /// <param name="plotCum">Indicates whether it plots the cum rather than the stream value</param>
        public AvaliableProductKey(int prodId, GraphProdTypeEnum prodType, int streamCategoryId, int streamId,
                                Stream_InterestEnum interestType, bool plotCum)
        {
            ProductId = prodId;
            ProductType = prodType;
            StreamId = streamId;
            StreamCategoryId = streamCategoryId;
            StreamInterest = interestType;
            PlotCum = plotCum;
        }

        /// <summary>
        /// resets key back to default ... no key set
        /// </summary>
        public void Clear()
        {
            // -1 marks an id as unset, so a cleared key sorts before any key whose ProductId is 0
            // or more.
            ProductId = -1;
            ProductType = GraphProdTypeEnum.None;
            StreamId = -1;
            StreamInterest = Stream_InterestEnum.Int_Gross;
            StreamCategoryId = -1;
            PlotCum = false;
        }

        /// <summary>
        /// compare two keys to see which is less than more than or equal to the other
        /// </summary>
        /// <param name="struc">key to compare to</param>
        /// <returns></returns>
        public int CompareTo(AvaliableProductKey struc)
        {
            int d = 0;

            // Fields are compared in a fixed order, ProductId first and PlotCum last. A later
            // field only decides when all earlier ones are equal. For example, ProductId 3 sorts
            // before ProductId 5 whatever the other fields hold. struc must not be null.
            d = ProductId.CompareTo(struc.ProductId);
            if (d == 0)
            {
                d = ProductType.CompareTo(struc.ProductType);
                if (d == 0)
                {
                    d = StreamCategoryId.CompareTo(struc.StreamCategoryId);
                    if (d == 0)
                    {
                        d = StreamId.CompareTo(struc.StreamId);
                        if (d == 0)
                        {
                            // Enums compare by their underlying values, and for PlotCum false
                            // sorts before true.
                            d = StreamInterest.CompareTo(struc.StreamInterest);
                            if (d == 0)
                            {
                                d = PlotCum.CompareTo(struc.PlotCum);
                            }
                        }
                    }
                }
            }

            return d;
        }
    }
}
