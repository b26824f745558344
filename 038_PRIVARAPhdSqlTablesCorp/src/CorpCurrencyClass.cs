/*
 * Loads and saves the Corp.Currency table together with the exchange-rate rows that sit under each
 * currency. Reads run the corp.readCurrency procedure and fold its repeated rows into one
 * CorpCurrencyStruc per currency, each with its ExchList. A second result set of ids then sets
 * each entry's InUse flag. Writes walk workList by record status, delete or upsert through
 * Corp.Upsert_Currency, and pass each ExchList to the CorpCurrencyExchangeClass singleton on the
 * same connection, so a newly inserted currency's id reaches its exchange rows. The write paths
 * share lockObj, and the list event handlers fill the deleted list that setAll drains.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp {
    #region Events
    /// <summary>
    /// Events for the List class
    /// </summary>
    public enum CorpCurrencyEvEnum {
        NonEnum,
        /// <summary>
        /// The handlers below fire only the three List values; NonEnum and CorpCurrencyCleared are
        /// never fired by this class.
        /// </summary>
        CorpCurrencyListAdded,
        CorpCurrencyListChanged,
        CorpCurrencyListDeleted,
        CorpCurrencyCleared
    }
    #endregion

    public class CorpCurrencyClass : phdSqlBaseTable<CorpCurrencyStruc> {

        /// <summary>
        /// Shared instance built with the default DAL; callers needing another DAL use
        /// CorpCurrencyClassNewInstance, which returns a separate object with its own lock.
        /// </summary>
        private static readonly CorpCurrencyClass instance = new CorpCurrencyClass();

        /// <summary>
        /// Per-instance lock held by setAll, setById and setAll(IPhdAdo). The reads and
        /// updateCorpDefault do not take it.
        /// </summary>
        private object lockObj;
        public SequenceGenerator seqGenerator;
        /// <summary>
        /// Ids returned by the second result set of corp.readCurrency, kept sorted so SetInUse can
        /// binary-search them; the list is reused and cleared on each read.
        /// </summary>
        private List<int> inUseIds;

        public static CorpCurrencyClass CorpCurrencyClassInstance {
            get { return instance; }
        }

        public static CorpCurrencyClass CorpCurrencyClassNewInstance(string dalLabel) {
            return new CorpCurrencyClass(dalLabel);
        }

        internal CorpCurrencyClass()
            : base() {
            setupSqlStatements();
            lockObj = new object();
        }

        /// <summary>
        /// Created in support of loading the CorpCurrency tables from a CopySpec.
        /// In that situation the connection used to load this table is a different
        /// DAL.
        /// </summary>
        internal CorpCurrencyClass(string dalLabel)
            : base(dalLabel) {
            setupSqlStatements();
            lockObj = new object();
        }



        #region Methods

        /// <summary>
        /// Passes id 0 to PrepRead and returns workList with every currency read, each carrying its
        /// exchange rows and InUse flag.
        /// </summary>
        public override phdBaseListCl<CorpCurrencyStruc> getAll() {
            bool opened = false;

            PrepRead();
            Clear();

            try {
                opened = OpenConn();
                ReadRows();
            } catch (Exception ex) {
                throw new Exception("Unable to read the Corp.Currency table.", ex);
            } finally {
                CloseConn(opened);
            }

            return workList;
        }

        /// <summary>
        /// Reads a single currency by id and returns the first entry read. When no row matches it
        /// returns a new, cleared struc rather than null.
        /// </summary>
        public CorpCurrencyStruc getSymbolPrefix(CorpCurrencyStruc struc) {
            CorpCurrencyStruc outStruc;
            bool opened = false;

            PrepRead(struc.CorpCurrencyId);
            Clear();

            try {
                opened = OpenConn();
                ReadRows();
            } catch (Exception ex) {
                throw new Exception("Unable to read the Corp.Currency table.", ex);
            } finally {
                CloseConn(opened);
            }

            // An unknown id leaves workList empty, so callers get a cleared struc instead of an
            // index error.
            if (workList.Count > 0) {
                outStruc = workList[0];
            } else {
                outStruc = new CorpCurrencyStruc();
                outStruc.Clear();
            }
            return outStruc;
        }

        /// <summary>
        /// Same read as getSymbolPrefix, but returns the whole list, which holds at most the rows
        /// for that id.
        /// </summary>
        public override phdBaseListCl<CorpCurrencyStruc> getByPk(CorpCurrencyStruc struc) {
            bool opened = false;

            PrepRead(struc.CorpCurrencyId);
            Clear();

            try {
                opened = OpenConn();
                ReadRows();
            } catch (Exception ex) {
                throw new Exception("Unable to read the Corp.Currency table.", ex);
            } finally {
                CloseConn(opened);
            }

            return WorkList;
        }


        /// <summary>
        /// Pushes every pending change in workList to the database within one
        /// OpenConn(true)/CloseConn(opened, true) pair. The order is fixed: DeletedList entries,
        /// then entries marked Delete, then Change upserts, then Insert upserts, then exchange
        /// lists under Clean entries. DeletedList is emptied only after all steps succeed. Any
        /// failure sets TransactionError before the exception is rethrown.
        /// </summary>
        public override void setAll() {
            CorpCurrencyExchangeClass exchClass = CorpCurrencyExchangeClass.CorpCurrencyExchangeClassInstance;
            CorpCurrencyStruc struc = new CorpCurrencyStruc();
            bool opened = false;

            lock (lockObj) {
                try {
                    opened = OpenConn(true);

                    for (int rownum = workList.DeletedList.Count - 1; rownum >= 0; rownum--) {
                        struc = workList.DeletedList[rownum];
                        DeleteByPk(ref struc);
                    }

                    for (int rownum = workList.Count - 1; rownum >= 0; rownum--) {
                        struc = workList[rownum];
                        // Entries marked Delete stay in workList after their row is removed; only
                        // setAll(IPhdAdo) also drops them from the list.
                        if (struc.Status == RecordStatus.Delete) {
                            DeleteByPk(ref struc);
                        }
                    }

                    for (int rownum = workList.Count - 1; rownum >= 0; rownum--) {
                        struc = workList[rownum];
                        if (struc.Status == RecordStatus.Change) {
                            UpsertTable(ref struc, PhdAdoClass);
                            // UpsertTable set the struc's Status to Clean, so writing it back
                            // stops the later loops from treating it as Change again.
                            workList[rownum] = struc;
                            if (workList[rownum].ExchList != null) {
                                exchClass.setAll(workList[rownum].ExchList, 0, PhdAdoClass);
                            }
                        }

                    }

                    for (int rownum = workList.Count - 1; rownum >= 0; rownum--) {
                        struc = workList[rownum];
                        if (struc.Status == RecordStatus.Insert) {
                            // For an insert, the id returned by Corp.Upsert_Currency becomes the
                            // entry's CorpCurrencyId. That id is then passed to the exchange save,
                            // whereas the Change and Clean paths pass 0.
                            struc.CorpCurrencyId = UpsertTable(ref struc, PhdAdoClass);
                            workList[rownum] = struc;
                            if (workList[rownum].ExchList != null) {
                                exchClass.setAll(workList[rownum].ExchList, workList[rownum].CorpCurrencyId, PhdAdoClass);
                            }
                        }
                    }

                    for (int rownum = workList.Count - 1; rownum >= 0; rownum--) {
                        struc = workList[rownum];
                        // A currency that is itself unchanged can still carry edited exchange
                        // rows, so its ExchList is saved too. An entry saved in an earlier loop is
                        // Clean by now, so its list is handed over a second time.
                        if (struc.Status == RecordStatus.Clean && struc.ExchList != null) {
                            exchClass.setAll(struc.ExchList, 0, PhdAdoClass);
                        }
                    }

                    workList.DeletedList.Clear();
                } catch (Exception ex) {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                } finally {
                    CloseConn(opened, true);
                }
            }
        }

        /// <summary>
        /// Saves one currency according to its Status and returns it. After an Insert or Change the
        /// returned struc holds Status Clean, and after an Insert it also holds the new id. Delete
        /// removes only the Corp.Currency row and leaves Status as Delete.
        /// </summary>
        public override CorpCurrencyStruc setById(CorpCurrencyStruc struc) {
            CorpCurrencyExchangeClass exchClass = CorpCurrencyExchangeClass.CorpCurrencyExchangeClassInstance;
            bool opened = false;

            lock (lockObj) {
                try {
                    opened = OpenConn(true);
                    switch (struc.Status) {
                        case RecordStatus.Insert:
                            struc.CorpCurrencyId = UpsertTable(ref struc, PhdAdoClass);
                            if (struc.ExchList != null) {
                                exchClass.setAll(struc.ExchList, struc.CorpCurrencyId, PhdAdoClass);
                            }
                            break;

                        case RecordStatus.Change:
                            UpsertTable(ref struc, PhdAdoClass);
                            if (struc.ExchList != null) {
                                exchClass.setAll(struc.ExchList, 0, PhdAdoClass);
                            }
                            break;

                        case RecordStatus.Delete:
                            DeleteByPk(ref struc);
                            break;

                        case RecordStatus.Clean:
                            if (struc.ExchList != null) {
                                exchClass.setAll(struc.ExchList, 0, PhdAdoClass);
                            }
                            break;
                    }

                } catch (Exception ex) {
                    PhdAdoClass.TransactionError = true;
                    if (ex.Message != null) {
                        throw new Exception(ex.Message);
                    } else {
                        throw new Exception("Currency setbyId error");
                    }
                } finally {
                    CloseConn(opened, true);
                }
            }
            return struc;
        }


        /// <summary>
        /// Runs a plain text delete on PhdAdoClass; the caller must already have opened the
        /// connection.
        /// </summary>
        private void DeleteByPk(ref CorpCurrencyStruc struc) {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inId", struc.CorpCurrencyId);
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = "delete from Corp.Currency where CorpCurrencyId = @inId";
            PhdAdoClass.ExecuteNonQuery();
        }


        /// <summary>
        /// Loads the seven column values plus the outAutoId output parameter, in that order, onto
        /// the given IPhdAdo.
        /// </summary>
        private void SetupUpdate(CorpCurrencyStruc struc, IPhdAdo phdAdo) {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inCorpCurrencyId", struc.CorpCurrencyId);
            phdAdo.AddInputParameter<string>("inPrefix", struc.Prefix);
            phdAdo.AddInputParameter<string>("inLabel", struc.Label);
            phdAdo.AddInputParameter<System.DateTime>("inStartDate", struc.StartDate);
            phdAdo.AddInputParameter<int>("inCorpDefault", struc.CorpDefault);
            phdAdo.AddInputParameter<string>("inCurrencyCode", struc.CurrencyCode);
            phdAdo.AddInputParameter<string>("inSymbol", struc.Symbol);
            phdAdo.AddOutputParameter<int>("outAutoId");
        }


        /// <summary>
        /// Runs Corp.Upsert_Currency and returns its auto id. It marks the struc Clean as a side
        /// effect, which is why it takes the struc by ref. The 7 is the zero-based position of
        /// outAutoId among the parameters SetupUpdate adds.
        /// </summary>
        private int UpsertTable(ref CorpCurrencyStruc struc, IPhdAdo phdAdo) {
            int tmpAutoId;

            SetupUpdate(struc, phdAdo);
            tmpAutoId = phdAdo.ExecuteNonQueryOut("Corp.Upsert_Currency", CommandType.StoredProcedure, 7);
            struc.Status = RecordStatus.Clean;

            return tmpAutoId;
        }


        /// <summary>
        /// The default id 0 is what getAll sends; the other reads send a currency id.
        /// </summary>
        private void PrepRead(int id = 0) {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inCurrencyId", id);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.readCurrency";
        }

        /// <summary>
        /// Each reader row holds currency columns 0-6 and optional exchange columns 7-12, so a
        /// currency with three rates arrives as three rows. A new struc starts only when column 0
        /// differs from the previous row, which means rows for one currency must come together. For
        /// example, ids 5, 5, 8 give two entries, with the first two rates under 5. A later row for
        /// 5 would create a duplicate entry.
        /// </summary>
        private void ReadRows() {
            CorpCurrencyStruc struc;
            bool success = false;
            int currId, currIdOld = 0;

            phdBaseListCl<CorpCurrencyExchangeStruc> exchList = null;
            CorpCurrencyExchangeStruc exchStruc = new CorpCurrencyExchangeStruc();

            PhdAdoClass.ExecuteReader();
            success = PhdAdoClass.Read();
            while (success) {
                currId = PhdAdoClass.GetInt32(0);
                // currIdOld starts at 0, so the first row always starts a new entry unless its id
                // is 0.
                if (currId != currIdOld) {
                    struc = fillWorkStruct();
                    workList.AddFromRead(struc);
                    exchList = struc.ExchList;
                    currIdOld = currId;
                }

                exchStruc = fillExchStruc();
                // fillExchStruc returns null for a currency row without a rate, so that currency
                // gets an empty ExchList.
                if (exchStruc != null) {
                    exchList.AddFromRead(exchStruc);
                }

                success = PhdAdoClass.Read();

            }
            // Must run after the loop, because the in-use ids are in the next result set of the
            // same reader.
            SetInUse();
        }


        private void SetInUse() {
            int currCurrId;

            FillInUse();

            for (int i = 0; i < workList.Count; i++) {
                currCurrId = workList[i].CorpCurrencyId;
                // List.BinarySearch only works on the sorted list built by FillInUse; it returns a
                // non-negative index when the id is present.
                if (inUseIds.BinarySearch(currCurrId) >= 0) {
                    workList[i].InUse = true;
                } else {
                    workList[i].InUse = false;
                }
            }
        }


        /// <summary>
        /// Moves the reader to its next result set and collects column 0 of each row. If no further
        /// set exists, the list stays empty and every entry's InUse flag becomes false.
        /// </summary>
        private void FillInUse() {
            if (inUseIds == null) {
                inUseIds = new List<int>();
            } else {
                inUseIds.Clear();
            }

            if (PhdAdoClass.NextResultSet()) {
                while (PhdAdoClass.Read()) {
                    inUseIds.Add(PhdAdoClass.GetInt32(0));
                }
            }

            // Sorting is required by the BinarySearch in SetInUse; an unsorted list could miss ids
            // that are present.
            inUseIds.Sort();

        }


        /// <summary>
        /// Builds a currency from columns 0-6 with trimmed strings. Each currency gets its own
        /// empty ExchList, which ReadRows then fills.
        /// </summary>
        protected CorpCurrencyStruc fillWorkStruct() {
            CorpCurrencyStruc ccStruc;

            ccStruc = new CorpCurrencyStruc() {                                
                CorpCurrencyId = PhdAdoClass.GetInt32(0), 
                Prefix = PhdAdoClass.GetString(1).Trim(), 
                Label = PhdAdoClass.GetString(2).Trim(),
                StartDate = PhdAdoClass.GetDateTime(3), 
                CorpDefault = PhdAdoClass.GetInt32(4), 
                CurrencyCode = PhdAdoClass.GetString(5).Trim(), 
                Symbol = PhdAdoClass.GetString(6).Trim(),
                ExchList = new phdBaseListCl<CorpCurrencyExchangeStruc>(), 
                Status = RecordStatus.Clean
            };

            return ccStruc;
        }


        private CorpCurrencyExchangeStruc fillExchStruc() {
            CorpCurrencyExchangeStruc struc = null;

            // A column 7 value of 0 or below means the row carries no exchange rate.
            if (PhdAdoClass.GetInt32(7) > 0) {
                struc = new CorpCurrencyExchangeStruc();

                struc.CorpCurrencyExchangeId = PhdAdoClass.GetInt32(7);
                struc.CorpCurrencyId = PhdAdoClass.GetInt32(8);
                struc.Sequence = PhdAdoClass.GetInt32(9);
                struc.NumberOfMonths = PhdAdoClass.GetInt32(10);
                struc.ExchangeRate = PhdAdoClass.GetDouble(11);
                struc.CorpCurrencyCode = PhdAdoClass.GetString(12);
            }
            return struc;
        }
      
        /// <summary>
        /// Shared by both constructors. It builds the schema, creates a SequenceGenerator starting
        /// at -1 and assigns DalLabel the default DAL label.
        /// </summary>
        private void setupSqlStatements() {
            buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);
            DalLabel = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DefaultDal;
        }


        #endregion
        #region Event Handlers

        /// <summary>
        /// Every list event fires the matching CorpCurrencyEvEnum value through evMgr and marks
        /// workList dirty.
        /// </summary>
        protected override void ListAddEventHandler(object sender, CorpCurrencyStruc data) {
            PhdDbEventArgs<CorpCurrencyStruc> eventArgs;
            eventArgs = new PhdDbEventArgs<CorpCurrencyStruc>(data, "CorpCurrencyList");

            evMgr.Fire<CorpCurrencyEvEnum, PhdDbEventArgs<CorpCurrencyStruc>>(CorpCurrencyEvEnum.CorpCurrencyListAdded, this, eventArgs);

            workList.ListDirty = true;
        }


        protected override void ListChangeEventHandler(object sender, CorpCurrencyStruc data) {
            PhdDbEventArgs<CorpCurrencyStruc> eventArgs;
            eventArgs = new PhdDbEventArgs<CorpCurrencyStruc>(data, "CorpCurrencyList");

            evMgr.Fire<CorpCurrencyEvEnum, PhdDbEventArgs<CorpCurrencyStruc>>(CorpCurrencyEvEnum.CorpCurrencyListChanged, this, eventArgs);
            // This is how DeletedList gets filled: a change to Delete status copies the entry
            // there so that setAll deletes it.
            if (data.Status == RecordStatus.Delete) {
                WorkList.saveToDeleted(data);
            }

            workList.ListDirty = true;
        }


        protected override void ListDeleteEventHandler(object sender, CorpCurrencyStruc data) {
            PhdDbEventArgs<CorpCurrencyStruc> eventArgs;
            eventArgs = new PhdDbEventArgs<CorpCurrencyStruc>(data, "CorpCurrencyList");

            evMgr.Fire<CorpCurrencyEvEnum, PhdDbEventArgs<CorpCurrencyStruc>>(CorpCurrencyEvEnum.CorpCurrencyListDeleted, this, eventArgs);

            workList.ListDirty = true;
        }
        #endregion
        #region Schema

        /// <summary>
        /// Declares the data table columns in the order the struc exposes them, plus a RowAction
        /// column that the struc does not carry.
        /// </summary>
        protected void buildTableSchema() {
            createDataTable("CorpCurrency");
            buildTableSchema("CorpCurrencyId", "int", true);
            buildTableSchema("Prefix", "string");
            buildTableSchema("Label", "string");
            buildTableSchema("StartDate", "DateTime");
            buildTableSchema("CorpDefault", "int");
            buildTableSchema("CurrencyCode", "string");
            buildTableSchema("Symbol", "string");
            buildTableSchema("RowAction", "int");
        }
        #endregion
        #region AutoMapper methods

        /// <summary>
        /// Same job as setAll(), but run on the IPhdAdo passed in. The instance's own PhdAdoClass
        /// is restored in finally even when saving fails. A single reverse pass handles each entry
        /// by status and removes Delete entries from workList.
        /// </summary>
        public override void setAll(IPhdAdo ado) {


            CorpCurrencyExchangeClass exchClass = CorpCurrencyExchangeClass.CorpCurrencyExchangeClassInstance;
            CorpCurrencyStruc struc = new CorpCurrencyStruc();
            bool opened = false;

            lock (lockObj) {
                IPhdAdo dalHolder = PhdAdoClass;
                PhdAdoClass = ado;
                try {

                    opened = OpenConn(true);

                    for (int rownum = workList.DeletedList.Count - 1; rownum >= 0; rownum--) {
                        struc = workList.DeletedList[rownum];
                        DeleteByPk(ref struc);
                    }
                    // The loop counts down so that RemoveAt in the Delete case does not shift
                    // entries that are still to be visited.
                    for (int rownum = workList.Count - 1; rownum >= 0; rownum--) {
                        struc = workList[rownum];
                        switch (struc.Status) {
                            case RecordStatus.Insert:
                                struc.CorpCurrencyId = UpsertTable(ref struc, PhdAdoClass);
                                workList[rownum] = struc;
                                if (workList[rownum].ExchList != null) {
                                    exchClass.setAll(workList[rownum].ExchList, workList[rownum].CorpCurrencyId, PhdAdoClass);
                                }
                                break;

                            case RecordStatus.Change:
                                UpsertTable(ref struc, PhdAdoClass);
                                workList[rownum] = struc;
                                if (workList[rownum].ExchList != null) {
                                    exchClass.setAll(workList[rownum].ExchList, 0, PhdAdoClass);
                                }
                                break;
                            case RecordStatus.Delete:
                                DeleteByPk(ref struc);
                                workList.RemoveAt(rownum);

                                break;
                            case RecordStatus.Clean:
                                if (struc.ExchList != null) {
                                    // The ado is passed here, as in the Added and Changed
                                    // cases.
                                    exchClass.setAll(struc.ExchList, 0, PhdAdoClass);
                                }
                                break;
                        }
                    }
                    workList.DeletedList.Clear();
                } catch (Exception ex) {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                } finally {
                    CloseConn(opened, true);
                    // Restored after CloseConn so the connection is closed on the passed ado, not
                    // on the instance's own one.
                    PhdAdoClass = dalHolder;
                }
            }

        }
        #endregion


        /// <summary>
        /// Calls corp.updateDefaultCurrency with the given currency id on its own connection; it
        /// takes no lock and does not touch workList.
        /// </summary>
        public void updateCorpDefault(CorpCurrencyStruc currStruct) {
            bool opened = false;

            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inCurrencyId", currStruct.CorpCurrencyId);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.updateDefaultCurrency";

            try {
                opened = OpenConn();
                PhdAdoClass.ExecuteNonQuery();
            } catch (Exception ex) {
                PhdAdoClass.TransactionError = true;
                throw new Exception(ex.Message);
            } finally {
                CloseConn(opened);
            }
        }


        /// <summary>
        /// Returns the scalar from dbo.getExchangeSequenceCount for the struc's currency id and
        /// sequence. PhdDbException is rethrown with its message only; other exceptions pass
        /// through unchanged.
        /// </summary>
        public int ExchSequenceCount(CorpCurrencyExchangeStruc struc) {
            int retCnt = 0;
            try {
                PhdAdoClass.clearParameters();
                PhdAdoClass.AddReturnValue<int>("retv", retCnt);
                PhdAdoClass.AddInputParameter<int>("inId", struc.CorpCurrencyId);
                PhdAdoClass.AddInputParameter<int>("InseqNumber", struc.Sequence);
                retCnt = PhdAdoClass.callScalar<int>("dbo.getExchangeSequenceCount");
            } catch (PhdDbException ex) {
                throw new PhdDbException(ex.Message);
            }
            return retCnt;
        }
    }
}
