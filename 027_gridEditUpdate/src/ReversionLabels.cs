using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace gridEditUpdate
{
    /// <summary>
    /// The reversion type labels and their ids; id 0 is the initial reversion. Labels are matched
    /// through the compareString comparer, so letter case does not matter.
    /// </summary>
    public class ReversionLabels
    {
        private List<ownerProduct> labels = new List<ownerProduct>();

        public void Clear()
        {
            labels.Clear();
        }

        /// <summary>
        /// Opens and always closes conn; a failed read gives false.
        /// </summary>
        public bool LoadLabels(SqlCommand cmd, SqlConnection conn)
        {
            bool retVal = true;

            cmd.Parameters.Clear();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = @"select rt.ReversionTypeId, rt.Label
          from PhdDefaults.labels.ReversionTypes rt; ";
            try
            {
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ownerProduct label = new ownerProduct();
                        label.productId = reader.GetInt32(0);
                        label.label = reader.GetString(1).Trim();
                        labels.Add(label);
                    }
                }
            }
            catch (Exception)
            {
                retVal = false;
            }
            finally
            {
                conn.Close();
            }
            return retVal;
        }

        public bool validReversionLabel(string label, compareString compare)
        {
            return getReversionId(label, compare) >= 0;
        }

        /// <summary>
        /// The id of the label, or -1 when the label is not known.
        /// </summary>
        public int getReversionId(string label, compareString compare)
        {
            ownerProduct find = new ownerProduct();
            find.label = label == null ? null : label.Trim();
            ownerProduct found = labels.Find(l => compare.Compare(l, find) == 0);
            return found == null ? -1 : found.productId;
        }

        /// <summary>
        /// Net and Gross apply to every reversion; N/A only to the initial one.
        /// </summary>
        public bool validInterestType(string reversionType, string interestType)
        {
            string type = interestType == null ? string.Empty : interestType.Trim();

            if (string.Compare(type, "Net", true) == 0 || string.Compare(type, "Gross", true) == 0)
            {
                return true;
            }
            return string.Compare(type, "N/A", true) == 0 && getReversionId(reversionType, new compareString()) == 0;
        }
    }
}
