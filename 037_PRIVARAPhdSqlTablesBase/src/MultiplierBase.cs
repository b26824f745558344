/*
 * Shares the reading and writing of scenario multipliers between subclasses that supply the column
 * mapping. A read sets up a stored procedure with the current user's scenario and case, executes
 * it, asks the subclass for ordinals, and fills multiplierList one row at a time through
 * FillWorkStruc. A write turns the entries into a DataTable, built by BuildTable and filled by
 * FillTable, and sends it as one table-valued parameter. The connection is opened and closed only
 * when it was not already open, and a write runs inside a transaction only in that case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Base
{
    public class MultiplierBase
    {
        /// <summary>
        /// Static, so every instance and both subclasses share these positions. PrimeOrdinals
        /// resets them right before each read, so rows are mapped with the current result set.
        /// </summary>
        static protected int CaseIdPos;
        static protected int ScenarioIdPos;
        static protected int MultiplierPos;

        protected IPhdAdo phdAdo;
        public phdBaseListCl<caseVolumeMultiStruc> multiplierList;
        protected CurrentUserClass currentUser;

        protected MultiplierBase(IPhdAdo ado)
        {
            phdAdo = ado;
            currentUser = CurrentUserClass.Instance;
        }

        /// <summary>
        /// Determines whether the multipliers will load
        /// </summary>
        public bool LoadMultipliers
        {
            get;
            set;
        }

        /// <summary>
        /// Empties the list in place and keeps the instance; does nothing before a list exists.
        /// </summary>
        public void Clear()
        {
            if(multiplierList != null)
            {
                multiplierList.Clear();
            }
        }

        /// <summary>List of multipliers</summary>
        protected phdBaseListCl<caseVolumeMultiStruc> VolumeMultiplierList
        {
            get
            {
                if (LoadMultipliers)
                {
                    // When loading is on and the list is missing or empty, the list is created and
                    // filled using whatever command is already set on phdAdo, since setupRead is
                    // not called here.
                    if ((multiplierList == null) || (multiplierList.Count <= 0))
                    {
                        NewVolumeMultiList();
                        ReadVolumeMultipliers();
                    }
                    else
                    {
                        multiplierList = new phdBaseListCl<caseVolumeMultiStruc>();
                    }
                }
                return multiplierList;
            }

            set
            {
                multiplierList = value;
            }
        }

        /// <summary>
        /// Count of multipliers in the list
        /// </summary>
        public int Count
        {
            get
            {
                // Reports 0 whenever LoadMultipliers is false, even if the list holds entries.
                int count = 0;
                if (LoadMultipliers)
                {
                    if (multiplierList != null)
                    {
                        count = multiplierList.Count;
                    }
                }
                return count;
            }

        }

        /// <summary>
        /// One work instance is refilled for every row and passed to AddFromRead. multiplierList
        /// must exist before this runs.
        /// </summary>
        protected void readRows()
        {
            caseVolumeMultiStruc work = new caseVolumeMultiStruc();
            while (phdAdo.Read())
            {
                FillWorkStruc(ref work);
                multiplierList.AddFromRead(work);
            }
        }

        /// <summary>Read multipliers</summary>
        /// <param name="spName">SQL Server stored procedure name</param>
        public virtual void readVolumeMultipliers(string spName)
        {
            // Order matters: the list is reset, then the command and parameters are set, then the
            // query runs.
            NewVolumeMultiList();
            setupRead(spName);
            ReadVolumeMultipliers();
        }

        // Use this when the list is produced prior to this call
        public void ReadVolumeMultipliers()
        {
            bool close = false;
            try
            {
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    close = true;
                }

                phdAdo.ExecuteReader();
                // Ordinals are primed after the reader opens, because they come from its result
                // set.
                PrimeOrdinals();
                readRows();
            }

            catch (Exception ex)
            {
                // Any failure is wrapped with the original as the inner exception; the finally
                // block still closes a connection opened here.
                throw new Exception("Unable to read Case Volume Multipliers.", ex);

            }

            finally
            {
                if (close)
                {
                    if (phdAdo.State != ConnectionState.Closed)
                    {
                        phdAdo.closeConnection();
                    }
                }
            }
        }

        protected virtual void FillWorkStruc(ref caseVolumeMultiStruc struc)
        {
        }

        protected virtual void PrimeOrdinals()
        {
        }

        /// <summary>
        /// Subclass FillTable methods fill rows by column position 0 to 5, so they rely on this
        /// column order.
        /// </summary>
        protected virtual DataTable BuildTable()
        {
            DataTable dt = new DataTable("CutOffs");
            DataColumn dataColumn = new DataColumn("CaseId", Type.GetType("System.Int32"));
            dt.Columns.Add(dataColumn);
            dataColumn = new DataColumn("ScenarioId", Type.GetType("System.Int32"));
            dt.Columns.Add(dataColumn);
            dataColumn = new DataColumn("ProductId", Type.GetType("System.Int32"));
            dataColumn.AllowDBNull = true;
            dt.Columns.Add(dataColumn);
            dataColumn = new DataColumn("MultiplierValue", Type.GetType("System.Double"));
            dt.Columns.Add(dataColumn);
            dataColumn = new DataColumn("DefaultValue", Type.GetType("System.Double"));
            dt.Columns.Add(dataColumn);
            dataColumn = new DataColumn("RowAction", Type.GetType("System.Int32"));
            dt.Columns.Add(dataColumn);

            return dt;
        }

        /// <summary>
        /// Returns without touching the database when there is no list, the list is not dirty, or
        /// FillTable produced no rows.
        /// </summary>
        public virtual void writeMultipliers(string spName, string tableTypeName, string errMsg)
        {
            DataTable dt;
            bool open = false;

            if (multiplierList == null)
            {
                return;
            }

            if (!multiplierList.ListDirty)
            {
                return;
            }

            dt = BuildTable();

            FillTable(dt);

            if (dt.Rows.Count <= 0)
            {
                return;
            }

            try
            {
                // A transaction is begun only when this call opens the connection. When the
                // caller's connection is already open, no transaction is begun here and errors are
                // only rethrown.
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    phdAdo.BeginTransaction();
                    open = true;
                }

                phdAdo.CmdType = CommandType.StoredProcedure;
                phdAdo.CmdText = spName;
                phdAdo.clearParameters();
                phdAdo.AddTableParameterByType("inTable", tableTypeName, dt);
                phdAdo.ExecuteNonQuery();
            }

            catch (Exception ex)
            {
                if (open)
                {
                    phdAdo.TransactionError = true;
                }
                throw new Exception(errMsg, ex);
            }

            finally
            {
                if (open)
                {
                    // Runs after the catch block; the error flag is cleared only after
                    // EndTransaction, so a failed write is rolled back.
                    phdAdo.EndTransaction();
                    phdAdo.TransactionError = false;
                    if (phdAdo.State != ConnectionState.Closed)
                    {
                        phdAdo.closeConnection();
                    }
                }
            }
        }

        protected virtual void FillTable(DataTable dt)
        {
        }

        /// <summary>
        /// Parameters come from the current user: inScenarioId is the scenario and inCaseId is the
        /// current case.
        /// </summary>
        protected virtual void setupRead(string spName)
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenarioId", currentUser.ScenarioId);
            phdAdo.AddInputParameter<int>("inCaseId", currentUser.CurrentCaseId);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = spName;
        }

        /// <summary>
        /// Keeps an existing instance and clears it, so references handed out earlier see the
        /// emptied list.
        /// </summary>
        protected void NewVolumeMultiList()
        {
            if (multiplierList == null)
            {
                multiplierList = new phdBaseListCl<caseVolumeMultiStruc>();
            }
            else
            {
                multiplierList.Clear();
            }
        }
    }
}
