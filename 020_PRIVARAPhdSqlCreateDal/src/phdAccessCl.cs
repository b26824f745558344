#region Using directives

using System.Collections.Generic;

#endregion Using directives

namespace PRIVARA.PhdSql.CreateDal
{
    #region Using directives

    using PRIVARA.PhdSql.Framework.Dal;

    using PRIVARA.Constants;

    #endregion Using directives

    /// <summary>
    /// This class provides access to PHD data stored in Access.
    /// </summary>
    public static class PhdAccessCl
    {
        /// <summary>
        /// the list of instances.
        /// </summary>
        static private List<AdoInstances> adoList = new List<AdoInstances>();

        /// <summary>
        /// The the default dall.
        /// </summary>
        public static string DefaultDal = "PhdAccessDal";

        /// <summary>
        /// The list of dal instances.
        /// </summary>
        static private Dictionary<string, connectionCount> DalList = new Dictionary<string, connectionCount>();

        #region Static Methods

        /// <summary>
        /// Create an Access DB DAL instance
        /// </summary>
        /// <param name="phdConnStr">the OLE connection string</param>
        /// <returns>the new dal</returns>
        public static IPhdAdo CreatePhdOleDal(OleDbConnectionString phdConnStr)
        {
            new connectionCount();

            return new AccessDbCl(phdConnStr);
        }

        /// <summary>
        /// Removes the accessor whose id matches from this class's own list. BinarySearch only
        /// finds the entry if the list is kept sorted by the same comparison that AdoInstances
        /// uses. Otherwise a negative index comes back and nothing is removed.
        /// </summary>
        public static void RemoveFromList(string id)
        {
            // remove the specified dal

            // build a dummy entry for the dal
            AdoInstances key = new AdoInstances();
            // Only the id is set, because the search compares entries by id. The other fields of
            // this dummy entry stay at their defaults.
            key.id = id;

            // remove the dal from our list
            int idx = adoList.BinarySearch(key);
            // A negative index means no match. The list is left unchanged, so an unknown or
            // repeated id is a no-op.
            if (0 <= idx)
            {
                adoList.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Destroy an instance of the DAL.
        /// </summary>
        /// <param name="dalLabel">the id of the dal to destroy.
        /// This id is the name used to identify the dal when "CreatePhdSqlDAL" was called.</param>
        public static void DestroyPhdSqlDal(string dalLabel)
        {
            // set the search label
            if (dalLabel == string.Empty)
            {
                // An empty label stands for the default accessor, so the default entry is the one
                // that gets released.
                dalLabel = DefaultDal;
            }

            // create a dummy connectionCount object to do the search
            connectionCount key = null;

            // see if the dal has been constructed
            if (DalList.TryGetValue(dalLabel, out key))
            {
                // we just removed the last instance
                if (key.count == 1)
                {
                    // After the last user is released, the label is gone from the dictionary, and
                    // a later lookup of it finds nothing.
                    DalList.Remove(dalLabel);
                }
                else
                {
                    // decrement the usage count
                    // The entry object stays in the dictionary and is decremented in place, so
                    // later lookups of this label see the new count.
                    key.count--;
                }
            }
        }
        #endregion Static Methods
    }

}
