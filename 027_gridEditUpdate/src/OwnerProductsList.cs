/*
 * Loads product id and label pairs from a stored procedure into a list sorted by id, then reports
 * whether a given label is present, matching without regard to case. adjProducts is a separate
 * record that holds a product label, four optional numbers and a write flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;

namespace gridEditUpdate
{
    public class ownerProduct : IComparable<ownerProduct>
    {
        public int productId;
        public String label;

        public int CompareTo(ownerProduct struc)
        {
            return this.productId.CompareTo(struc.productId); 
        }
    }

    /// <summary>
    /// Orders by label, ignoring case. This differs from ownerProduct's own order, which is by id.
    /// validProduct uses this comparer for its lookups.
    /// </summary>
    public class compareString : IComparer<ownerProduct>
    {
        public int Compare(ownerProduct ls, ownerProduct rs)
        {
            return String.Compare(ls.label, rs.label, true);
        }
    }

    public class OwnerProductsList
    {
        public List<ownerProduct> products;

        public OwnerProductsList()
        {
            this.products = new List<ownerProduct>();
        }

        public void Clear()
        {
            if (this.products == null)
                this.products = new List<ownerProduct>();
            else
                this.products.Clear();   
        }

        /// <summary>
        /// Appends to the existing list without clearing it, so call Clear first when reloading or
        /// the rows will be duplicated. Open is called here, so the connection must arrive closed,
        /// and the finally block closes it either way. Any exception returns false and keeps the
        /// rows added before it. That includes a null label in column 1, which GetString cannot
        /// read.
        /// </summary>
        public Boolean LoadProducts(SqlCommand cmd, SqlConnection conn)
        {
            Boolean returnValue = true;
            SqlDataReader reader = null;

            cmd.Parameters.Clear();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "Corp.AdjustedOwnerProductLabels";
             
            try
            {
                conn.Open();
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    ownerProduct ownResults = new ownerProduct();
                    ownResults.productId = reader.GetInt32(0);
                    ownResults.label = reader.GetString(1).Trim();
                    this.products.Add(ownResults);
                }
                // Sorts by productId through ownerProduct.CompareTo.
                this.products.Sort();
            }
            catch (Exception)
            {
                returnValue = false;
            }
            finally
            {
                conn.Close();
            }

            return returnValue;
        }

        /// <summary>
        /// Exists scans the whole list, so the id sort gives no speed-up here. For example, "abc"
        /// matches a stored "ABC".
        /// </summary>
        public Boolean validProduct(String label)
        {
            Boolean returnValue = true;
            ownerProduct checkIt = new ownerProduct();
            checkIt.label = label;
            compareString labelComparer = new compareString();

            if (!this.products.Exists(p => labelComparer.Compare(p, checkIt) == 0))
                returnValue = false;
            return returnValue;
        }
    }

    public class adjProducts
    {
        public String productLabel;
        public double? WI;
        public double? RI;
        public double? NPI;
        public double? Roy;
        public Boolean writeIt;
    }
}
