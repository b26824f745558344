#region Using directives

using System;
using System.Collections.Generic;

#endregion Using directives

namespace PRIVARA.PhdSql.CreateDal
{
    #region Using directives

    using PRIVARA.PhdSql.Framework.Dal;

    using PRIVARA.Constants;

    #endregion Using directives

    /// <summary>
    /// the class to manage dals in phd.
    /// </summary>
    public static class phdSqlDalCl
    {
        /// <summary>
        /// the object to use for locking
        /// </summary>
        static private object _lockObj = new object();

        /// <summary>
        /// The the default dall.
        /// </summary>
        public static string DefaultDal = "PhdSqlDal";

        /// <summary>
        /// The list of dal instances.
        /// </summary>
        static private Dictionary<string, connectionCount> DalList = new Dictionary<string, connectionCount>();

        #region Static Methods

        /// <summary>
        /// create a Sql dall from the connection string
        /// </summary>
        /// <param name="dalLabel">the dal label</param>
        /// <param name="phdConnStr">the connection string object</param>
        /// <returns></returns>
        public static IPhdAdo CreatePhdSqlDal(string dalLabel, PhdSqlConnStrCl phdConnStr)
        {
            IPhdAdo result = null;
            connectionCount count = null;

            // The default label is reserved for the overloads that take no label. Using it here
            // raises an exception.
            if (DefaultDal == dalLabel)
            {
                throw new Exception("Attempt to create a DAL instance with the default name.");
            }

            // All changes to the dictionary happen under _lockObj, so two callers creating the
            // same label cannot both take the first-creation path.
            lock (_lockObj)
            {
                // if the dal has not been created yet
                if (false == DalList.TryGetValue(dalLabel, out count))
                {
                    // create a new dal instance
                    count = new connectionCount();
                    // The first creator counts as one user.
                    count.count = 1;
                    count.connStr = phdConnStr;

                    // add to our dictionary
                    DalList.Add(dalLabel, count);

                    // create the new dal
                    result = new sqlDbCl(count.connStr);

                    // keep track of who made us
                    result.ActiveDalLabel = dalLabel;
                }
                else
                {
                    // The label is released first and then stored again below.
                    // DestroyPhdSqlDal also changes count, so the net count after
                    // this branch depends on its value before. From 1, the entry is removed
                    // without a decrement and then goes to 2. From 3, it goes to 2 and back to 3.
                    DestroyPhdSqlDal(dalLabel);
                    count.count++;
                    // The newest connection string for a label replaces the stored one. Accessors
                    // built earlier keep whatever they were built with.
                    count.connStr = phdConnStr;
                    DalList[dalLabel] = count;
                    result = new sqlDbCl(phdConnStr);
                }
            }

            // This is never null when no exception was thrown. Both branches build an accessor.
            return result;
        }

        /// <summary>
        /// This function will return the connection string of the
        /// a sqldal instance. Why would you need to access this info?
        /// For example, we want to create a special user/password combination
        /// to be used for mxGateway data access.
        /// </summary>
        /// <param name="dalLabel">this is the keyword where the connection string was
        /// saved when the dal was created. This parameter is optional, but you should use
        /// the dals label as a best practice. If the dal label is not specified, then we
        /// will return the connection string on the default dal.</param>
        /// <returns>the connect string object</returns>
        public static PhdSqlConnStrCl getPhdSqlDalConnection(string dalLabel = "")
        {
            PhdSqlConnStrCl connStr = null;
            connectionCount count = null;
            // An empty or omitted label reads the default entry. Null is not mapped to the default
            // and goes straight to TryGetValue.
            if (dalLabel == string.Empty)
            {
                if (DalList.TryGetValue(DefaultDal, out count))
                {
                    connStr = count.connStr;
                }
            }
            else if (DalList.TryGetValue(dalLabel, out count))
            {
                connStr = count.connStr;
            }

            // Null when no accessor has been created under the label.
            return connStr;
        }

        /// <summary>
        /// create a Sql dall from the connection string
        /// </summary>
        /// <param name="dalLabel">the dal label</param>
        /// <param name="placeHolder">the connection string object</param>
        /// <returns></returns>
        public static IPhdAdo CreatePhdSqlDal(string dalLabel, string placeHolder)
        {
            // This overload reuses the connection string already stored for the label. The string
            // argument is not read.
            IPhdAdo result = null;
            connectionCount count = null;

            if (DefaultDal == dalLabel)
            {
                throw new Exception("Attempt to create a DAL instance with the default name.");
            }

            lock (_lockObj)
            {
                // if the dal has not been created yet
                if (false == DalList.TryGetValue(dalLabel, out count))
                {
                    // The label must first have been registered through the overload that takes a
                    // connection string.
                    throw new Exception("Attempt to load an instance of the DAL that has not been created with a connection string");
                }
                else
                {
                    // The user count is not changed here, unlike the overload that takes a
                    // connection string.
                    result = new sqlDbCl(count.connStr);
                }
            }

            return result;
        }

        /// <summary>
        /// This function determines if a particular DAL has been created.
        /// </summary>
        /// <param name="dalLabel">the label that identifies the DAL</param>
        /// <returns>True: the dal has been created / Fals: nope</returns>
        public static bool HasDalBeenCreated(string dalLabel)
        {
            connectionCount value = null;

            // The default label counts as an error here too, even though this method only queries.
            if (DefaultDal == dalLabel)
            {
                throw new Exception("Attempt to create a DAL instance with the default name.");
            }

            // This read is not taken under _lockObj.
            return DalList.TryGetValue(dalLabel, out value);
        }

        /// <summary>
        /// create a Sql dall from the connection string
        /// </summary>
        /// <param name="phdConnStr">the connection string object</param>
        /// <returns></returns>
        public static IPhdAdo CreatePhdSqlDal(PhdSqlConnStrCl phdConnStr)
        {
            IPhdAdo result = null;
            connectionCount count;

            // A default entry is created once. After that, the stored default string is kept, and
            // the passed string only goes into the accessor returned here.
            lock (_lockObj)
            {
                // if the dal has not been created yet
                if (false == DalList.TryGetValue(DefaultDal, out count))
                {
                    // create a new dal instance
                    count = new connectionCount();
                    count.count = 1;
                    count.connStr = phdConnStr;

                    // add to our dictionary
                    DalList.Add(DefaultDal, count);

                    // create the new dal
                    result = new sqlDbCl(count.connStr);
                }
                else
                {
                    // Neither the count nor the stored default string changes on this path.
                    result = new sqlDbCl(phdConnStr);
                }
            }

            return result;
        }

        /// <summary>
        /// create a Sql dall
        /// </summary>
        /// <param name="saveForRefresh">add the dal instance to an internal list
        /// to be refreshed when a new connection string is recieved. if this value is
        /// not specified, then true is the default</param>
        /// <param name="lbl">sometimes we want to associate the name of the
        /// dal with the dal. for example for logging. if this value is passed in, then
        /// the dal's internal name will be set to this value</param>
        /// <returns></returns>
        public static IPhdAdo CreatePhdSqlDal(bool saveForRefresh = true, string lbl = "")
        {
            IPhdAdo result = null;
            connectionCount count;

            // Without a default entry this returns null and nothing is added to the refresh list.
            lock (_lockObj)
            {
                // if the dal has been created
                if (DalList.TryGetValue(DefaultDal, out count))
                {
                    result = new sqlDbCl(count.connStr);

                    // if there is a label, set it
                    result.ActiveDalLabel = lbl;
                }


                // Only accessors actually built are registered for refresh.
                if (result != null)
                {
                    if (saveForRefresh)
                    {
                        // The list is sorted after every add because RemoveFromList finds entries
                        // with BinarySearch. An unsorted list makes that search miss entries.
                        TableIdCl.addToList(result, lbl);

                        // now sort our list
                        TableIdCl.adoList.Sort();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// remove the specified dal
        /// </summary>
        /// <param name="id">the id of the instance</param>
        public static void RemoveFromList(string id)
        {
            // remove the specified dal

            // build a dummy entry for the dal
            AdoInstances key = new AdoInstances();
            key.id = id;

            // remove the dal from our list
            // v3.1 memory leak
            //   lock our list to prevent this from happening:
            //   Tech support has a theory that the adoList could be destroyed as
            //   the call to BinarySearch is being executed.
            //  only add/remove/search the list in a locked thread
            int idx;
            // Search and removal are done under one lock, so the index cannot go stale between
            // BinarySearch and RemoveAt.
            lock (_lockObj)
            {
                idx = TableIdCl.adoList.BinarySearch(key);

                if (0 <= idx)
                {
                    // An empty entry is only traced. It is still removed, since the id matched.
                    if ((TableIdCl.adoList[idx] == null) ||
                        (TableIdCl.adoList[idx].ado == null))                       
                    {
                        System.Diagnostics.Trace.WriteLine("dal test is null ");
                    }

                    TableIdCl.adoList.RemoveAt(idx);
                }
            }
        }

        /// <summary>
        /// Whenever a refresh occurs, all the current connection strings
        /// have to be reset.
        /// </summary>
        /// <param name="phdConnStr"></param>
        public static void ResetConnectionStrings(PhdSqlConnStrCl phdConnStr)
        {
            // this will cause the dal to keep track of new connection strings
            CreatePhdSqlDal(phdConnStr);

            // lock our list to prevent this from happening:
            //   Tech support has a theory that the adoList could be destroyed as
            //   the foreach statement is being executed.
            // only add/remove/search this list in a locked thread
            lock (_lockObj)
            {
                connectionCount defaultCount;
                if (DalList.TryGetValue(DefaultDal, out defaultCount))
                {
                    defaultCount.connStr = phdConnStr;
                }

                // refresh the instances in the list, dropping the empty ones
                for (int dx = TableIdCl.adoList.Count - 1; 0 <= dx; dx--)
                {
                    // Walking from the end lets RemoveAt drop an entry without shifting the
                    // entries not yet visited. With 5 entries, removing index 3 moves only index
                    // 4, which has already been handled.
                    if ((TableIdCl.adoList[dx] == null) ||
                        (TableIdCl.adoList[dx].ado == null))
                    {
                        System.Diagnostics.Trace.WriteLine("dal test is null ");

                        TableIdCl.adoList.RemoveAt(dx);
                    }
                    else
                    {
                        // Each live accessor is rebuilt in place with the new string. The list is
                        // not re-sorted, because the ids do not change.
                        TableIdCl.adoList[dx].ado.setupSqlObjects(phdConnStr);
                    }
                }
            }
        }

        /// <summary>
        /// get the connection string by its dal name
        /// </summary>
        /// <param name="dalLabel"></param>
        /// <returns></returns>
        public static PhdSqlConnStrCl GetDefaultConnStr(string dalLabel)
        {
            // Unlike getPhdSqlDalConnection, an empty label is not mapped to the default here. It
            // is looked up as written.
            PhdSqlConnStrCl connStr = null;
            connectionCount count;

            if (DalList.TryGetValue(dalLabel, out count))
            {
              connStr = count.connStr;
            }

            return connStr;
        }

        /// <summary>
        /// Retrieves the default connection string currently in memory
        /// </summary>
        /// <returns>the default connection string</returns>
        public static PhdSqlConnStrCl GetDefaultConnStr()
        {
            PhdSqlConnStrCl connStr = null;
            connectionCount count;

            // Null until the default entry has been created, either by CreatePhdSqlDal with a
            // connection string alone or by ResetConnectionStrings.
            if (DalList.TryGetValue(DefaultDal, out count))
            {
                connStr = count.connStr;
            }

            return connStr;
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
                // An empty label releases the default entry.
                dalLabel = DefaultDal;
            }

            // create a dummy connectionCount object to do the search
            connectionCount key = null;

            lock (_lockObj)
            {
                // see if the dal has been constructed
                if (DalList.TryGetValue(dalLabel, out key))
                {
                    // we just removed the last instance
                    if (key.count == 1)
                    {
                        // Once the last user is gone, the label is no longer known to
                        // HasDalBeenCreated or to the label-only CreatePhdSqlDal.
                        DalList.Remove(dalLabel);
                    }
                    else
                    {
                        // decrement the usage count
                        // The entry stays in the dictionary with the lower count.
                        key.count--;
                    }
                }
            }
        }
        #endregion Static Methods
    }

    #region Public Classes

    /// <summary>
    /// The connection count class. This class keeps track of how many clients
    /// are using a dal instance and what connection string it is using.
    /// </summary>
    class connectionCount
    {
        /// <summary>
        /// The connection string that accessors for this label are built with.
        /// </summary>
        internal PhdSqlConnStrCl connStr;
        /// <summary>
        /// How many callers have created an accessor under this label. It starts at 1 on first
        /// creation.
        /// </summary>
        internal int    count;
    }
    #endregion Public Classes
}
