/*
 * Applies grid edits held in an edit table to the database, one case at a time. ProcessTable reads
 * the top row to pick a case and loads all of that case's rows into deckList. It then checks that
 * the case has edits, passes validation and is not locked. Accepted cases are rewritten in one
 * transaction through stored procedures for product streams, model links, model decks and
 * segments. The case's rows are then deleted from the edit table. Every method shares one
 * SqlConnection and one SqlCommand, plus the current-row field deckStruc, and errors collect in
 * errorList until WriteErrors. BuildValidationLists must run before ProcessTable, because it sets
 * the qualifier, lookup lists and row select that processing uses.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;

namespace gridEditUpdate
{
    /// <summary>
    /// Base class for the deck-specific updaters. DeckTypeForLookup and ValidProductUnit throw
    /// here, so inserting or validating a case needs a derived class that overrides both.
    /// </summary>
    public class gridDeckUpdate
    {
        /// <summary>
        /// Deck kind passed to ProcessTable or BuildValidationLists. It is compared with "Prices",
        /// "Expenses" and "Shrinkage" to pick labels and behaviour, and it is used in error
        /// messages.
        /// </summary>
        private string deckLabel;
        /// <summary>
        /// Lookup lists of models, units, deck types and labels, loaded by BuildValidationLists and
        /// read by the validation and insert steps.
        /// </summary>
        protected DeckModels deckModelLabels;
        /// <summary>
        /// Product of the run currently being collected by setSegmentLength, together with
        /// breakStream and breakDeckType below.
        /// </summary>
        private string breakProduct;
        private string breakStream;
        private string breakDeckType;
        /// <summary>
        /// Qualifier for this scenario and deck label, set by BuildValidationLists. Rows whose
        /// CorpQualifierId differs from it mark a qualifier change.
        /// </summary>
        protected int currentQualId;
        /// <summary>
        /// Helper bound to cmd that adds the case id parameter for the row select and the delete.
        /// </summary>
        protected readParameters parameters;
        /// <summary>
        /// SQL text that reads every row of one case, built by buildSelectStatment. It goes through
        /// SetUpRead, so any #tableName# token is replaced before it runs.
        /// </summary>
        protected String selectStatment;
        /// <summary>
        /// Entries built by fillChagedRollForward, one per original case id, each holding the
        /// investment sequences to roll forward. BuildValidationLists creates the list empty.
        /// </summary>
        protected List<OrigCaseIds> origCaseIds;
        /// <summary>
        /// Case and qualifier passed to the energy factor check for price decks, set per case in
        /// ProcessTable.
        /// </summary>
        private int efCaseId;
        private int efQualifierId;
        /// <summary>
        /// True only while a "Prices" case is being processed, so ProcessCase knows to run the
        /// energy factor check.
        /// </summary>
        private bool IsPriceDeck;

        /// <summary>
        /// Collects errors keyed by case id and writes them once at the end of ProcessTable. Only
        /// the constructor with connection details creates it.
        /// </summary>
        protected gridEditErrorList errorList;
        /// <summary>
        /// One connection and one command serve every method. Each call therefore resets
        /// Parameters, CommandType and CommandText before it executes, and a command set up by one
        /// method must not be assumed by the next.
        /// </summary>
        protected SqlConnection conn;
        protected SqlConnectionStringBuilder connStr;
        protected SqlCommand cmd;
        /// <summary>
        /// Wrapper whose inner reader field is replaced by each query that returns rows.
        /// </summary>
        protected gridDataReader reader;
        /// <summary>
        /// Rows of the case in progress. The list is cleared for each case, and ProcessNoCaseChange
        /// removes model rows from it while it inserts them.
        /// </summary>
        protected List<DeckStruc> deckList;
        /// <summary>
        /// Current row. ReadTopCaseId sets it to the table's top row, and the processing loops then
        /// point it at each list row. The insert methods read their values from here rather than
        /// from parameters.
        /// </summary>
        protected DeckStruc deckStruc;
        /// <summary>
        /// Name of the edit table. It is substituted as text into the SQL that reads and deletes
        /// rows.
        /// </summary>
        protected string tableName;
        protected int scenId;
        protected int userId;
        protected Guid tGuid;

        /// <summary>
        /// Creates the shared command, connection and helpers but sets no connection string and no
        /// errorList, so it is only usable through the second constructor.
        /// </summary>
        public gridDeckUpdate(string tName, int scenId, int userId, Guid tGuid)
        {
            tableName = tName;
            this.scenId = scenId;
            this.userId = userId;
            this.tGuid = tGuid;

            // The command and connection are created first because readParameters and DeckModels
            // are handed these same instances.
            conn = new SqlConnection();
            cmd = new SqlCommand();
            connStr = new SqlConnectionStringBuilder();
            parameters = new readParameters(cmd);
            deckModelLabels = new DeckModels(cmd, conn);
            reader = new gridDataReader();
        }

        /// <summary>
        /// Builds the connection string, binds the command to the connection and creates the error
        /// list, after the base constructor has made the shared objects.
        /// </summary>
        public gridDeckUpdate(string tName, int scenId, int userId, Guid tGuid, string srvName, string dbName, string user, string pw, bool withAuth)
            :this(tName, scenId, userId, tGuid)
        {
            connStr.DataSource = srvName;
            connStr.InitialCatalog = dbName;
            // With withAuth true the login uses integrated security and user and pw are ignored;
            // with false a SQL login is set from them.
            connStr.IntegratedSecurity = withAuth;
            if (!withAuth)
            {
                connStr.UserID = user;
                connStr.Password = pw;
            }
            conn.ConnectionString = connStr.ConnectionString;
            cmd.Connection = conn;

            // Created last, because it receives the command and connection once they are linked.
            errorList = new gridEditErrorList(cmd, conn, this.tGuid, this.userId);
        }

        /// <summary>
        /// Loops until the edit table is empty or a read or delete fails. Each pass reads the top
        /// row, loads that case, processes it if it qualifies, and then deletes the case's rows
        /// whether or not it was processed. Skipped and failed cases are therefore still consumed,
        /// and the next pass sees a different top row.
        /// </summary>
        public virtual void ProcessTable(string deckLabel)
        {
            bool getMore = true;
            this.deckLabel = deckLabel;

            while (getMore)
            {
                // False when the table has no rows or the read failed; either way nothing more can
                // be taken from the table.
                if (!ReadTopCaseId())
                {
                    break;
                }
                // Default ids for the energy factor check come from the top row. For price decks
                // the qualifier is replaced by currentQualId below.
                efCaseId = deckStruc.CaseId;
                efQualifierId = deckStruc.CorpQualifierId;
                bool rowsRead = ReadDeckRows(deckLabel);
                // Short-circuit order matters. caseForUpdate is only true when at least one row
                // exists, since an empty list has no edits. That guarantees deckList[0] exists
                // when isCaseLocked reads it.
                if (rowsRead && caseForUpdate() && !isCaseLocked())
                {
                    if (deckLabel == "Prices")
                    {
                        IsPriceDeck = true;
                        efCaseId = deckStruc.CaseId;
                        efQualifierId = currentQualId;
                    }
                    else
                    {
                        IsPriceDeck = false;
                    }
                    ProcessCase();
                }

                // A failed delete would leave the same case at the top, so ReadTopCaseId would
                // return it again forever; stopping the loop avoids that.
                if (!DeleteCase())
                {
                    getMore = false;
                    continue;
                };
            }
            // Errors from every case are written together once the loop ends.
            errorList.WriteErrors();
        }

        /// <summary>
        /// Runs the energy factor validation procedure on the connection and transaction already
        /// opened by ProcessCase. A database error is rethrown wrapped, so ProcessCase's catch
        /// records it and rolls back the case.
        /// </summary>
        private bool checkEnergyPriceFactors(int CaseId, int qualifierId)
        {
            bool success = true;
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inCaseId", CaseId);
            cmd.Parameters.AddWithValue("@inqualifierId", qualifierId);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "gridEdit.checkEnergyPriceFactors";

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                success = false;
                throw new Exception("Validation of the energy Factor Deck or Decks failed.", ex);
            }
            return success;
        }

        /// <summary>
        /// Runs the cleanup procedure for the whole edit table. It opens the connection if needed
        /// and always closes it in finally, so it must run outside ProcessCase's transaction. Any
        /// exception becomes a false result, which BuildValidationLists reports.
        /// </summary>
        private bool CleanCaseToModel()
        {
            bool success = true;

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@tableName", tableName);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "glbEdit.CleanCaseToModelRows";
            try
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }
                cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                success = false;
            }
            finally
            {
                if (conn.State != ConnectionState.Closed)
                    conn.Close();
            }

            return success;
        }
        /// <summary>
        /// Selects one row from the edit table to pick the next case. With no ORDER BY, the row is
        /// whichever one the server returns. It returns true only if a row was read; an empty table
        /// leaves CaseId at -1 and returns false. A database error is recorded and also returns
        /// false.
        /// </summary>
        private bool ReadTopCaseId()
        {
            bool success = false;
            deckStruc = new DeckStruc();
            String select = @"select top 1 [Case Id] ,[OrigCaseId], [CorpQualifierId] ,[FillerRow], [RecordStatus], [SysId]
      from #tableName# gei; ";
            SetUpRead(select);

            // -1 marks "no case", which makes ReadDeckRows return an empty list.
            deckStruc.CaseId = -1;
            try
            {
                conn.Open();
                reader.reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    success = true;
                    deckStruc.CaseId = reader.GetInt32(0);
                    deckStruc.OrigCaseId = reader.GetInt32(1);
                    deckStruc.CorpQualifierId = reader.GetInt32(2);
                    deckStruc.FillerRow = reader.GetInt32(3);
                    deckStruc.RecordStatus = reader.GetInt32(4);
                }
            }
            catch (Exception ex)
            {
                success = false;
                errorList.AddError(deckStruc.CaseId,
                    "Reading the top " + deckLabel.Trim() + " data row failed, the process cannot continue. Database Error " + ex.ExceptionInfo());
            }
            finally
            {
                if (conn.State != ConnectionState.Closed)
                    conn.Close();
            }
            return success;
        }

        /// <summary>
        /// Refills deckList with every row of the current case using selectStatment and the case id
        /// parameter. A CaseId of zero or below returns true with an empty list. On a read error it
        /// records the error and returns false, and the list keeps whatever rows were read before
        /// the failure.
        /// </summary>
        public bool ReadDeckRows(string deckLabel)
        {
            bool success = true;
            if (deckList == null)
            {
                deckList = new List<DeckStruc>();
            }
            else
            {
                deckList.Clear();
            }

            if (deckStruc.CaseId <= 0)
            {
                return success;
            }
            DeckStruc wDeckStruc;
            int wCaseId = deckStruc.CaseId;
            SetUpRead(selectStatment);
            parameters.AddCaseIdParam(deckStruc.CaseId);

            try
            {
                conn.Open();
                reader.reader = cmd.ExecuteReader();
                // Column positions must be set for this deck label before any row is read, because
                // FillWorkStruc reads by these positions.
                DeckConst.PrimeOrdinals(reader.reader, deckLabel);
                while (reader.Read())
                {

                    wDeckStruc = FillWorkStruc();

                    deckList.Add(wDeckStruc);
                }
            }
            catch (Exception ex)
            {
                success = false;
                errorList.AddError(wCaseId,
                    "Reading the " + this.deckLabel +
                    " failed. Error message " + ex.ExceptionInfo());
            }
            finally
            {
                if (conn.State != ConnectionState.Closed)
                    conn.Close();
            }
            return success;
        }
        /// <summary>
        /// Maps the current reader row to a new DeckStruc by the positions set in PrimeOrdinals;
        /// derived classes may override it. LinkDate is parsed with en-US rules, month first, and
        /// rewritten in the current culture's short date form. Later date parsing in validInputs
        /// and AdjustLengthValues uses the current culture, so it reads this rewritten form.
        /// isEnergy is always set to "False" here.
        /// </summary>
        protected virtual DeckStruc FillWorkStruc()
        {
            return new DeckStruc()
            {
                CaseId = reader.GetInt32(DeckConst.CaseIdPos),
                OrigCaseId = reader.GetInt32(DeckConst.OrigCaseIdPos),
                CaseProductStreamId = reader.GetInt32(DeckConst.CaseProductStreamIdPos),
                psd_sequence = reader.GetInt32(DeckConst.psd_sequencePos),
                CaseName = reader.GetString(DeckConst.CaseNamePos).Trim(),
                Product = reader.GetString(DeckConst.ProductPos),
                Unit = reader.GetString(DeckConst.UnitPos).Trim(),
                isEnergy = "False",
                Stream = reader.GetString(DeckConst.StreamPos).Trim(),
                DeckType = reader.GetString(DeckConst.DeckTypePos).Trim(),
                Model = reader.GetString(DeckConst.ModelPos).Trim(),
                ModelDeckId = reader.GetInt32(DeckConst.ModelDeckIdPos),
                Published = reader.GetString(DeckConst.PublishedPos).Trim(),
                ModelDeckSegmentId = reader.GetInt32(DeckConst.ModelDeckSegmentIdPos),
                Sequence = reader.GetInt32(DeckConst.SequencePos),
                SegmentValue = reader.GetDouble(DeckConst.SegmentValuePos),
                Md_linkDateId = reader.GetInt32(DeckConst.Md_linkDateIdPos),
                Length = reader.GetString(DeckConst.LengthPos).Trim(),
                CapValue = reader.GetDouble(DeckConst.CapValuePos),
                DoNotApplyCap = reader.GetString(DeckConst.DoNotApplyCapPos).Trim(),
                ld_LinkDateId = reader.GetInt32(DeckConst.ld_LinkDateIdPos),
                ld_caseCaseId = reader.GetInt32(DeckConst.ld_caseCaseIdPos),
                LinkDate = DateTime.Parse(reader.GetString(DeckConst.LinkDatePos)
                    .Trim(), new CultureInfo("en-us")).ToString("d", CultureInfo.CurrentCulture),
                ld_LinkType = reader.GetInt32(DeckConst.ld_LinkTypePos),
                ld_Offset = reader.GetInt32(DeckConst.ld_OffsetPos),
                ld_ProductId = reader.GetInt32(DeckConst.ld_ProductIdPos),
                ld_LinkSegment = reader.GetInt32(DeckConst.ld_LinkSegmentPos),
                ld_cumVal = reader.GetDouble(DeckConst.ld_cumValPos),
                ld_Invalid = reader.GetInt32(DeckConst.ld_InvalidPos),
                LinkDateStr = reader.GetString(DeckConst.LinkDateStrPos).Trim(),
                FillerRow = reader.GetInt32(DeckConst.FillerRowPos),
                RecordStatus = reader.GetInt32(DeckConst.RecordStatusPos),
                SysId = reader.GetInt32(DeckConst.SysIdPos),
            };
        }
        /// <summary>
        /// Clears parameters and sets plain SQL text with #tableName# replaced, so callers add
        /// their parameters after this call.
        /// </summary>
        private void SetUpRead(String sqlCode)
        {
            cmd.Parameters.Clear();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlCode.Replace("#tableName#", tableName);
        }

        /// <summary>
        /// Opens the connection and starts a transaction on the shared command, so every procedure
        /// run by ProcessNoCaseChange and the energy check belongs to it. It rolls back when
        /// processing returns false, when the energy check fails or when anything throws; otherwise
        /// it commits. Methods called from here must not close the connection.
        /// </summary>
        private void ProcessCase()
        {
            bool CaseRollBack = false;

            try
            {
                conn.Open();
                cmd.Transaction = conn.BeginTransaction();
                if (!ProcessNoCaseChange())
                {
                    CaseRollBack = true;
                } else if (IsPriceDeck)
                {
                    if (!checkEnergyPriceFactors(efCaseId, efQualifierId))
                    {
                        CaseRollBack = true;
                        // Returning here still passes through finally, which sees CaseRollBack and
                        // rolls back.
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                CaseRollBack = true;
                // deckList may already have had its model rows removed by ProcessNoCaseChange, so
                // the case id is taken from deckStruc rather than from the list.
                errorList.AddError(deckStruc.CaseId, 
                    "Processing the case failed, the entire case will be ignored." + ex.ExceptionInfo());
            }
            finally
            {
                // Commit or rollback happens only while the connection is open, and the connection
                // is closed right after.
                if (conn.State != ConnectionState.Closed)
                {
                    if (CaseRollBack)
                    {
                        cmd.Transaction.Rollback();
                    }
                    else
                    {
                        cmd.Transaction.Commit();
                    }
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// True when every row keeps its original case id; an empty list also gives true.
        /// </summary>
        private bool NoCaseChange()
        {
            bool NoChange = true;
            for (int ixdeck = 0; ixdeck < deckList.Count; ixdeck++)
            {
                if (deckList[ixdeck].CaseId != deckList[ixdeck].OrigCaseId)
                {
                    NoChange = false;
                    break;
                }

            }

            return NoChange;
        }

        /// <summary>
        /// Handles a case whose rows came from another case. Rows with a changed qualifier are
        /// grouped per original case, their investments are rolled forward, and then the normal
        /// rewrite in ProcessNoCaseChange runs. An empty list does nothing and succeeds.
        /// </summary>
        private bool ProcessCaseChange()
        {
            bool success = true;
            if(deckList.Count <= 0)
            {
                return success;
            }

            fillChagedRollForward();
            if (origCaseIds.Count > 0)
            {
                success = rollForwardChanged();
            }

            if (success)
            {
                success = ProcessNoCaseChange();
            }

            return success;
        }

        /// <summary>
        /// Calls the roll-forward procedure once per origCaseIds entry, passing the investment
        /// sequences as one comma-separated string. Database errors are not caught here and
        /// propagate to the caller.
        /// </summary>
        private bool rollForwardChanged()
        {
            StringBuilder wList;
            bool success = true;

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "GlbEdit.RollInvestmentForward";

            for (int origCase = 0; origCase < origCaseIds.Count; origCase++)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@inScenId", scenId);
                cmd.Parameters.AddWithValue("@inOrgCaseId", origCaseIds[origCase].origCaseId);
                cmd.Parameters.AddWithValue("@inOrgQualId", origCaseIds[origCase].origInvestQualId);
                cmd.Parameters.AddWithValue("@inNewQualId", origCaseIds[origCase].newInvestQualId);
                cmd.Parameters.AddWithValue("@inOwnershipQualId", origCaseIds[origCase].origOwnerQualId);
                wList = buildInvestIds(origCaseIds[origCase]);
                cmd.Parameters.AddWithValue("@inInvestIds", wList.ToString());
                cmd.ExecuteNonQuery();
            }
            return success;
        }

        /// <summary>
        /// Joins the investment ids with ", ". For example, ids 3, 7 and 9 give "3, 7, 9", and an
        /// empty list gives an empty string.
        /// </summary>
        private StringBuilder buildInvestIds(OrigCaseIds caseIds)
        {
            StringBuilder wList = new StringBuilder();
            for (int sublist = 0; sublist < caseIds.investmentIds.Count; sublist++)
            {
                if (wList.Length > 0)
                {
                    wList.Append(", ");
                }
                wList.Append(caseIds.investmentIds[sublist].ToString());
            }
            return wList;
        }
        /// <summary>
        /// For each row whose qualifier differs from currentQualId, finds the entry for its
        /// OrigCaseId with List.BinarySearch and the default comparer, where a negative result
        /// means not found. A new entry records the old and new qualifier, the row index and the
        /// first psd_sequence. An existing entry just gains the row's psd_sequence. deckStruc is
        /// left pointing at the last row.
        /// </summary>
        private void fillChagedRollForward()
        {
            OrigCaseIds caseIds;
            int findIx;

            for (int deck = 0; deck < deckList.Count; deck++)
            {
                deckStruc = deckList[deck];
                if (deckStruc.CorpQualifierId != currentQualId)
                {
                    caseIds = new OrigCaseIds();
                    caseIds.origCaseId = deckStruc.OrigCaseId;
                    findIx = origCaseIds.BinarySearch(caseIds);
                    if (findIx < 0)
                    {
                        caseIds.investmentIds = new List<int>();
                        caseIds.investmentIds.Add(deckStruc.psd_sequence);
                        caseIds.newInvestQualId = currentQualId;
                        caseIds.origInvestQualId = deckStruc.CorpQualifierId;
                        caseIds.primaryIndex = deck;
                        origCaseIds.Add(caseIds);
                    }
                    else
                    {
                        origCaseIds[findIx].investmentIds.Add(deckStruc.psd_sequence);

                    }
                }
            }
        }
        /// <summary>
        /// Rewrites the case inside ProcessCase's transaction. If the qualifier is unchanged, the
        /// existing product stream is deleted first. Model rows are then inserted and removed from
        /// the list, and the remaining rows are written as decks with their segments. When the
        /// qualifier changed, the scenario qualifiers are updated at the end. An empty list
        /// succeeds without doing anything.
        /// </summary>
        protected bool ProcessNoCaseChange()
        {
            bool success = true;
            bool qualifierChange = false;

            int prodStreamDeckId, linkDateId;
            int productDeckId = -1;

            if (deckList.Count > 0)
            {
                // Only the first row is checked; a different qualifier means the rows are moved to
                // currentQualId rather than replacing the old stream.
                if (deckList[0].CorpQualifierId != currentQualId)
                {
                    qualifierChange = true;
                }
            }
            else
            {
                return success;
            }

            if (!qualifierChange)
            {
                success = DeleteOrigCaseByStream(deckList[0]);
                if (!success)
                {
                    return success;
                }
            }
            // Walks backwards so RemoveAt does not shift rows that have not been visited yet. Rows
            // marked deleted are dropped without any insert.
            for (int ix = deckList.Count - 1; ix >= 0; ix--)
            {
                if (deckModelLabels.isModel(deckList[ix].Model))
                {
                    deckStruc = deckList[ix];
                    if (deckStruc.RecordStatus == (int)recordStatus.caseDeleted)
                    {
                        deckList.RemoveAt(ix);
                    }
                    else
                    {
                        success = InsertModel();
                        if (!success)
                        {
                            break;
                        }
                        // Removed only after a successful insert, so the deck loop below sees
                        // non-model rows only.
                        deckList.RemoveAt(ix);
                    }
                }
            }
            if (!success)
            {
                return success;
            }

            for (int deck = 0; deck < deckList.Count; deck++)
            {
                deckStruc = deckList[deck];
                if (deckStruc.RecordStatus != (int)recordStatus.caseDeleted)
                {
                    // A row with Sequence above 1 continues the deck started by the latest header
                    // row. For example, with rows of Sequence 1, 2 and 3, the first row calls
                    // InsertCaseDeck and gets, say, model deck 55; rows 2 and 3 then add segments
                    // to 55. Percent deck types use action 2, which divides the value by 100.
                    if (deckStruc.Sequence > 1 && deck > 0)
                    {
                        if (deckStruc.DeckType.ToLower().Contains("percent"))
                        {
                            if (!InsertCaseDeckSegment(productDeckId, 2))
                            {
                                success = false;
                                break;
                            }
                        }
                        else
                        {
                            if (!InsertCaseDeckSegment(productDeckId, deckStruc.Action))
                            {
                                success = false;
                                break;
                            }
                        }
                        continue;
                    }
                    else
                    {
                        // A header row, or a first row with any Sequence, starts a new deck, and
                        // its Sequence is forced to 1 before the insert.
                        deckStruc.Sequence = 1;
                        productDeckId = -1;
                        if (InsertCaseDeck(out prodStreamDeckId, out linkDateId, out productDeckId))
                        {
                            continue;
                        }
                        else
                        {
                            success = false;
                            break;
                        }
                    }
                }
            }

            if (success)
            {
                if (qualifierChange)
                {
                    gridEditScenQualCl qualCl = new gridEditScenQualCl(cmd, conn);
                    // All rows share one case id, so deckStruc's CaseId here is the case's id
                    // whichever row was handled last.
                    qualCl.UpdateQualifiers(scenId, deckStruc.CaseId, deckLabel, currentQualId);
                }
            }
            return success;
        }

        /// <summary>
        /// Asks the lock procedure about the case of the first row for the current user; a first
        /// column of 1 means locked, and an error is recorded. It opens and closes the connection
        /// itself, outside any transaction, and needs a non-empty deckList.
        /// </summary>
        private bool isCaseLocked()
        {
            bool locked = false;
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("inAppId", TableIdCl.AppId);
            cmd.Parameters.AddWithValue("InCaseId", deckList[0].CaseId);
            cmd.Parameters.AddWithValue("inUserId", CurrentUserClass.Instance.CurrentUserId);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "gridEdit.IsCaseLocked";
            conn.Open();
            reader.reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                if (reader.GetInt32(0) == 1)
                {
                    locked = true;
                }
            }
            conn.Close();

            if (locked)
            {
                errorList.AddError(deckList[0].CaseId, "The case is currently locked by another user.");
            }
            return locked;
        }

        /// <summary>
        /// Reads the unit for a case, product and deck type, returning an empty string when no row
        /// comes back. It closes the connection only if it opened it, so it can run inside
        /// ProcessCase's open transaction.
        /// </summary>
        protected string GetUnit(int caseId, string productLabel, string deckType)
        {
            bool wasClosed = false;

            string strRetval = string.Empty;
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("incaseId", caseId);
            cmd.Parameters.AddWithValue("inProduct", productLabel);
            cmd.Parameters.AddWithValue("inDeckType", deckType);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "glbEdit.GetShrinkageUnit";
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
                wasClosed = true;
            }
            reader.reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                strRetval = reader.GetString(0).Trim();
            }
            if (wasClosed)
            {
                conn.Close();
            }

            return strRetval;
        }

        /// <summary>
        /// Splits deckList into runs of equal Product, Stream and DeckType, compared
        /// case-insensitively after trimming, and recomputes the lengths for each run. The last run
        /// is passed to AdjustLengthValues after the loop ends.
        /// </summary>
        protected bool setSegmentLength()
        {
            bool success = true;
            List<DeckStruc> SublistDecks = new List<DeckStruc>();
            int index = 0;
            if (deckList.Count <= 0)
            {
                return success;
            }

            // The first row sets the run key, so index 0 never counts as a break.
            breakProduct = deckList[0].Product;
            breakStream = deckList[0].Stream;
            breakDeckType = deckList[0].DeckType;
            while (index < deckList.Count)
            {
                // On a break the index is not advanced, so continue looks at the same row again
                // with the new key and adds it to the next run. For example, products A, A, B give
                // a run of two A rows, and then B is adjusted after the loop.
                if (checkListBreak(index))
                {
                    AdjustLengthValues(SublistDecks);
                    breakProduct = deckList[index].Product;
                    breakStream = deckList[index].Stream;
                    breakDeckType = deckList[index].DeckType;
                    SublistDecks.Clear();
                    continue;
                }
                SublistDecks.Add(deckList[index]);
                index++;
            }
            AdjustLengthValues(SublistDecks);
            return success;
        }

        /// <summary>
        /// Sets Length on a run of rows from the same deck, but only when the run's first row has
        /// link type 0. DeckStruc is a class, so these changes write through to deckList. A single
        /// row gets "ECL". Otherwise the last row gets "ECL" and each earlier row gets the month
        /// count up to the next row's link date.
        /// </summary>
        private void AdjustLengthValues(List<DeckStruc> workList)
        {
            if (workList == null || workList.Count <= 0)
            {
                return;
            }
            // only adjust for Linkage type of Links
            if (workList[0].ld_LinkType != 0)
            {
                return;
            }
            if (workList.Count == 1)
            {
                workList[0].Length = "ECL";
                return;
            }

            int wMonths;
            DateTime followingValueDate;
            DateTime valueDate;

            workList[workList.Count - 1].Length = "ECL";
            // A link date that fails to parse becomes DateTime.MinValue, which is year 1, month 1.
            DateTime.TryParse(workList[workList.Count-1].LinkDate, out followingValueDate);

            for ( int ix = workList.Count-2; ix >= 0; ix--)
            {
                DateTime.TryParse(workList[ix].LinkDate, out valueDate);
                // Counts calendar months and ignores days. A row in November followed by one in
                // February of the next year gives 1*12 + 2 - 11 = 3.
                wMonths = (followingValueDate.Year - valueDate.Year) * 12 + followingValueDate.Month - valueDate.Month;
                workList[ix].Length = Convert.ToString(wMonths);
                followingValueDate = valueDate;
            }

        }


        /// <summary>
        /// Reports a break when Product, Stream or DeckType differs from the run key, compared
        /// trimmed and ignoring case.
        /// </summary>
        private bool checkListBreak(int rowIndex)
        {
            bool isbreak = false;
            if (string.Compare(breakProduct.Trim(), deckList[rowIndex].Product.Trim(), true) != 0)
            {
                isbreak = true;
            }
            else if (string.Compare(breakStream.Trim(), deckList[rowIndex].Stream.Trim(), true) != 0)
            {
                isbreak = true;
            }
            else if (string.Compare(breakDeckType.Trim(), deckList[rowIndex].DeckType.Trim(), true) != 0)
            {
                isbreak = true;
            }
            return isbreak;
        }
        /// <summary>
        /// Inserts the product stream through a procedure and returns its new id through an output
        /// parameter. The product is trimmed with spaces turned to underscores, so "A B" becomes
        /// "A_B". A DBNull id leaves -1 while still returning true. Errors are logged against
        /// deckStruc.CaseId, not the caseId argument.
        /// </summary>
        public virtual bool InsertCaseProductStream(int caseId, string product, string stream, int qualId,
            int sequence, string deckType, out int prodStreamDeckId)
        {
            bool success = true;

            prodStreamDeckId = -1;

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "glbEdit.Insert_ProductStream";
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inCaseId", caseId);
            cmd.Parameters.AddWithValue("@inProduct", product.Trim().Replace(' ', '_'));
            cmd.Parameters.AddWithValue("@inStream", stream);
            cmd.Parameters.AddWithValue("@inQualId", qualId);
            cmd.Parameters.AddWithValue("@inSequence", sequence);
            cmd.Parameters.AddWithValue("@inDeckType", deckType);
            // The "Energy Factor" deck type takes its own label. Otherwise the deck label maps to
            // a singular form, and any other label sends no @inDeckLabel parameter.
            if (deckType == "Energy Factor")
            {
                cmd.Parameters.AddWithValue("@inDeckLabel", "Energy Factor");
            }
            else
            {
                switch (deckLabel)
                {
                    case "Prices":
                        cmd.Parameters.AddWithValue("@inDeckLabel", "Price");
                        break;
                    case "Expenses":
                        cmd.Parameters.AddWithValue("@inDeckLabel", "Expense");
                        break;
                    case "Shrinkage":
                        cmd.Parameters.AddWithValue("@inDeckLabel", "Shrinkage");
                        break;
                    default:
                        break;
                }
            }
            SqlParameter param = cmd.CreateParameter();
            param.ParameterName = "@prodStreamDeckId";
            param.DbType = DbType.Int32;
            param.Direction = ParameterDirection.Output;
            cmd.Parameters.Add(param);
            // The output parameter was added last, so its index is the final one in the
            // collection.
            int outIx = cmd.Parameters.Count - 1;

            try
            {
                cmd.ExecuteNonQuery();
                if (cmd.Parameters[outIx].Value != DBNull.Value)
                {
                    prodStreamDeckId = (int)cmd.Parameters[outIx].Value;
                }
            }
            catch (Exception ex)
            {
                errorList.AddError(deckStruc.CaseId, "Update of the Product Stream failed. Database Error " + ex.ExceptionInfo());
                success = false;
            }

            return success;
        }
        /// <summary>
        /// Adds a model row: it normalises DeckType through the derived lookup and writes it back
        /// into deckStruc, creates the product stream with the row's Sequence, and links the model
        /// to that stream. Any failure returns false so the caller stops the case.
        /// </summary>
        protected virtual bool InsertModel()
        {
            bool success = true;
            gridInserts insertStream = new gridInserts(cmd);

            deckStruc.DeckType = DeckTypeForLookup(deckStruc.DeckType);

            success = InsertCaseProductStream(deckStruc.CaseId, deckStruc.Product,
                deckStruc.Stream, currentQualId, deckStruc.Sequence, deckStruc.DeckType, out int prodStreamDeckId);
            if (!success)
            {
                errorList.AddError(deckStruc.CaseId, "One or more of the Deck updates failed. The entire Case will be ignored.");
            }
            else
            {
                success = LinkModel(prodStreamDeckId, deckStruc.Model, deckStruc.DeckType, deckStruc.Product);
            }

            return success;
        }
        /// <summary>
        /// Links a model to a product stream through a procedure, with the product trimmed and
        /// spaces turned to underscores; a database error is logged and returns false.
        /// </summary>
        public bool LinkModel(int prodDeckStreamId, string model, string deckType, string product)
        {
            bool success = true;
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inProdStreamDeckId", prodDeckStreamId);
            cmd.Parameters.AddWithValue("@inModel", model);
            cmd.Parameters.AddWithValue("@inDeckType", deckType);
            cmd.Parameters.AddWithValue("@inProduct", product.Trim().Replace(' ', '_'));

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "glbEdit.LinkModel";
            try
            {
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                errorList.AddError(deckStruc.CaseId, "Linking of the model " + model.Trim() + " failed. Database Error " + ex.ExceptionInfo());
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Writes one deck header row in dependency order. It creates the link date, then the
        /// product stream with psd_sequence, then the model deck, and finally the row's own first
        /// segment. The modelDeckId output becomes the parent for the later segment rows in
        /// ProcessNoCaseChange. A link date id of zero or below fails the case.
        /// </summary>
        public virtual bool InsertCaseDeck(out int prodStreamDeckId, out int linkDateId, out int modelDeckId)
        {
            bool success = true;

            gridInserts insertDeck = new gridInserts(cmd);

            prodStreamDeckId = -1;
            modelDeckId = -1;

            linkDateId = insertDeck.InsertLinkDate(deckStruc.ld_caseCaseId, deckStruc.LinkDate,
                deckStruc.ld_LinkType, deckStruc.ld_Offset, deckStruc.ld_ProductId,
                deckStruc.ld_LinkSegment, deckStruc.ld_cumVal);
            if (linkDateId <= 0)
            {
                success = false;
                errorList.AddError(deckStruc.CaseId, "Updating the link date for the Case Deck failed. The entire Case will be ignored.");
            }
            else
            {
                deckStruc.DeckType = DeckTypeForLookup(deckStruc.DeckType);

                success = InsertCaseProductStream(deckStruc.CaseId, deckStruc.Product, deckStruc.Stream, currentQualId,
                    deckStruc.psd_sequence, deckStruc.DeckType, out prodStreamDeckId);
                if (success)
                {
                    success = insertModelDeck(prodStreamDeckId, linkDateId, out modelDeckId);
                }
            }
            if (success && modelDeckId > 0)
            {
                if (deckStruc.DeckType.ToLower().Contains("percent"))
                {
                    // Percent decks always use action 2, stored on deckStruc so the segment insert
                    // divides the value.
                    deckStruc.Action = 2;
                }
                if (!InsertCaseDeckSegment(modelDeckId, deckStruc.Action))
                {
                    success = false;
                }
            }

            return success;

        }   // end InsertCaseDeck()

        /// <summary>
        /// Inserts one segment of the model deck from deckStruc. A Length of "ECL", trimmed and in
        /// any case, is sent as -1. A non-integer Length returns false without logging an error.
        /// With action 2 the value is divided by 100 and written back into deckStruc, so 12.5
        /// becomes 0.125.
        /// </summary>
        protected bool InsertCaseDeckSegment(int modelDeckId, int action = 0)
        {
            bool success = true;
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inModelDeckId", modelDeckId);
            cmd.Parameters.AddWithValue("@inSequence", deckStruc.Sequence);
            int wMonth;
            if (deckStruc.Length.Trim().ToLower() == "ecl")
            {
                wMonth = -1;
            }
            else if (!int.TryParse(deckStruc.Length, out wMonth))
            {
                return false;
            }
            cmd.Parameters.AddWithValue("@inLength", wMonth);
            if (action == 2)
            {
                deckStruc.SegmentValue = deckStruc.SegmentValue / 100.0;
            }
            cmd.Parameters.AddWithValue("@inSegmentValue", deckStruc.SegmentValue);

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "glbEdit.Insert_ModelDeckSegment";
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errorList.AddError(deckStruc.CaseId, "Update of segment value failed. Database Error " + ex.ExceptionInfo());
                success = false;
            }

            return success;
        }
        /// <summary>
        /// Inserts the model deck and returns its id. The units come from a lookup by case and
        /// product when Unit is empty, or are split from the Unit text otherwise. An Action of zero
        /// or below becomes 1 and is written back. IsEnergy is true when DeckType contains the
        /// energy factor label, ignoring case. A DBNull id returns false with id 0 and logs no
        /// error.
        /// </summary>
        protected virtual bool insertModelDeck(int prodStreamDeckId, int linkDateId,
            out int modelDeckId)
        {
            bool success = true;
            string numeraterRateDateLabel;
            string denominatorRateDateLabel;

            if (deckStruc.Unit == null || deckStruc.Unit == string.Empty)
            {
                deckModelLabels.lookupUnitLabel(deckStruc.CaseId, deckStruc.Product,
                    out numeraterRateDateLabel, out denominatorRateDateLabel);
            }
            else
            {
                deckModelLabels.parseUnitLabel(deckStruc.Unit, out numeraterRateDateLabel, out denominatorRateDateLabel);
            }
            modelDeckId = 0;

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "glbEdit.Insert_ModelDeck";
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@InProdStreamDeckId", prodStreamDeckId);
            cmd.Parameters.AddWithValue("@InProduct", deckStruc.Product.Trim().Replace(" ", "_"));
            cmd.Parameters.AddWithValue("@inNUnit", numeraterRateDateLabel);
            cmd.Parameters.AddWithValue("@inDUnit", denominatorRateDateLabel);
            cmd.Parameters.AddWithValue("@inCapValue", deckStruc.CapValue);
            cmd.Parameters.AddWithValue("@inLinkDateId", linkDateId);
            cmd.Parameters.AddWithValue("@inQualTypeLabel", deckLabel);
            if (deckStruc.Action <= 0)
            {
                deckStruc.Action = 1;
            }
            cmd.Parameters.AddWithValue("@inAction", deckStruc.Action);
            if (deckStruc.DeckType.ToLower().Contains(deckModelLabels.energyFactorLbl.ToLower()))
            {
                cmd.Parameters.AddWithValue("@inIsEnergy", true);
            }
            else
            {
                cmd.Parameters.AddWithValue("@inIsEnergy", false);
            }
            SqlParameter param = cmd.CreateParameter();
            param.Direction = ParameterDirection.Output;
            param.DbType = DbType.Int32;
            param.ParameterName = "@outAutoId";
            cmd.Parameters.Add(param);
            int outIx = cmd.Parameters.Count - 1;

            try
            {
                cmd.ExecuteNonQuery();
                if (cmd.Parameters[outIx].Value != DBNull.Value)
                {
                    modelDeckId = (int)cmd.Parameters[outIx].Value;
                }
                else
                {
                    success = false;
                    modelDeckId = 0;
                }
            }
            catch (Exception ex)
            {
                errorList.AddError(deckStruc.CaseId, "Update of the Deck record failed. Database Error " + ex.ExceptionInfo());
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Deletes the existing product stream matching the given row's case, stream and qualifier,
        /// for the current app and user, so the rewritten decks replace it.
        /// </summary>
        protected virtual bool DeleteOrigCaseByStream(DeckStruc struc)
        {
            bool success = true;

            cmd.Parameters.Clear();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "gridEdit.DeleteCaseProductStream";

            cmd.Parameters.AddWithValue("@inAppId", TableIdCl.AppId);
            cmd.Parameters.AddWithValue("@inUserId", CurrentUserClass.Instance.CurrentUserId);
            cmd.Parameters.AddWithValue("@inCaseId", struc.CaseId);
            cmd.Parameters.AddWithValue("@inStream", struc.Stream);
            cmd.Parameters.AddWithValue("@inQualId", struc.CorpQualifierId);

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                success = false;
                errorList.AddError(deckStruc.CaseId, "Unable to delete the Original Product Stream for the case. " + ex.ExceptionInfo());
            }

            return success;
        }

        /// <summary>
        /// Removes every edit-table row of deckStruc's case, on its own connection after
        /// ProcessCase has closed, so it is not part of the case transaction.
        /// </summary>
        protected virtual bool DeleteCase()
        {
            bool success = true;
            cmd.Parameters.Clear();
            cmd.CommandType = CommandType.Text;
            String select = @"delete from #tableName#
          where [Case Id] = @inCaseId;".Replace("#tableName#", tableName);
            cmd.CommandText = select;
            parameters.AddCaseIdParam(deckStruc.CaseId);

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                errorList.AddError(deckStruc.CaseId,
                    "Removing the processed case from the edit table failed. The process cannot continue.");
                success = false;
            }
            finally
            {
                if (conn.State != ConnectionState.Closed)
                    conn.Close();
            }
            return success;
        }

        /// <summary>
        /// Validation only runs for cases that have edits, so unedited or linked cases produce no
        /// validation errors.
        /// </summary>
        private bool caseForUpdate()
        {
            bool valid = true;

            valid = CasehasEdits();
            if (valid)
            {
                valid = validInputs();
            }
            return valid;
        }

        /// <summary>
        /// False for linked cases. Otherwise true when any row's RecordStatus differs from
        /// noCaseEdits; an empty list gives false.
        /// </summary>
        protected bool CasehasEdits()
        {
            bool hasEdits = false;
            if (IsLinked())
            {
                return false;
            }

            for (int ix = 0; ix < deckList.Count; ix++)
            {
                if (deckList[ix].RecordStatus != (int)recordStatus.noCaseEdits)
                {
                    hasEdits = true;
                    break;
                }
            }

            return hasEdits;

        }

        /// <summary>
        /// Shrinkage decks are never treated as linked. For other decks, any row whose CaseId
        /// differs from its ParentId marks the case as linked.
        /// </summary>
        protected virtual bool IsLinked()
        {
            bool isLinked = false;
            if (deckLabel == "Shrinkage")
            {
                return isLinked;
            }

            for (int ix = 0; ix < deckList.Count; ix++)
            {
                if (deckList[ix].CaseId != deckList[ix].ParentId)
                {
                    isLinked = true;
                    break;
                }
            }

            return isLinked;
        }

        /// <summary>
        /// Hook that maps a deck type to the form used in lookups; InsertModel and InsertCaseDeck
        /// call it, and the base version throws.
        /// </summary>
        protected virtual string DeckTypeForLookup(string deckType)
        {
            throw new NotImplementedException("Implement this function in the derived class.");
        }

        /// <summary>
        /// Hook for the product and unit check in validInputs; the base version throws.
        /// </summary>
        protected virtual bool ValidProductUnit()
        {
            throw new NotImplementedException("Implement this function in the derived class.");
        }

        /// <summary>
        /// Runs checks in order and stops at the first failure, each adding one error. Rows with
        /// RecordStatus 3 are exempt. A row that is unchanged (status 0) with a bad model type
        /// is skipped by the last check without making the case invalid.
        /// </summary>
        protected virtual bool validInputs()
        {
            string product = "'";
            string model = "";
            int EfCount = 0;

            bool valid = true;


            // The first four loops run whatever valid holds. From checkNumberMonths on, each check
            // runs only while valid is still true.
            for (int ixrow = 0; ixrow < deckList.Count; ixrow++)
            {
                // Counts non-deleted "Energy Factor" rows and fails on the second one.
                if (deckList[ixrow].RecordStatus != (int)recordStatus.caseDeleted && deckList[ixrow].DeckType == "Energy Factor")
                {
                    EfCount++;
                    if(EfCount > 1)
                    {
                        errorList.AddError(deckList[ixrow].CaseId,
                            "A case may have only one Energy Factor assigned. The edits for this case will be ignored.");
                        valid = false;
                        break;
                    }
                }
            }
            // The product and model pair is captured only when row 0 is a non-deleted model row.
            // Later model rows are compared with that pair by exact, untrimmed text.
            for (int ixrow = 0; ixrow < deckList.Count; ixrow++)
            {
                if(deckList[ixrow].RecordStatus != (int)recordStatus.caseDeleted && deckModelLabels.isModel(deckList[ixrow].Model))
                {
                    if ( ixrow == 0)
                    {
                        product = deckList[ixrow].Product;
                        model = deckList[ixrow].Model;
                    }
                    else
                    {
                        if(product == deckList[ixrow].Product && model == deckList[ixrow].Model)
                        {
                            errorList.AddError(deckList[ixrow].CaseId, "The model " + deckList[ixrow].Model.Trim() +
                                " cannot be assigned twice for a product. The edits for this case will be ignored.");
                            valid = false;
                            break;
                        }
                    }
                }
            }

            for (int ixrow = 0; ixrow < deckList.Count; ixrow++)
            {
                // Only first-segment, non-model rows flagged with an invalid link date fail. The
                // message quotes the entered text when there is any.
                if (deckList[ixrow].RecordStatus != (int)recordStatus.caseDeleted && deckList[ixrow].ld_Invalid == (int)trueFalseCheck.CheckValue
                    && deckList[ixrow].Sequence <= 1 && !deckModelLabels.isModel(deckList[ixrow].Model))
                {
                    if (deckList[ixrow].LinkDateStr == null || deckList[ixrow].LinkDateStr == string.Empty)
                    {
                        errorList.AddError(deckList[ixrow].CaseId, "The Link Date is not valid. The edits for this case will be ignored");
                    }
                    else
                    {
                        errorList.AddError(deckList[ixrow].CaseId, "The Link Date entered, " +
                        deckList[ixrow].LinkDateStr + ", is not valid. The edits for this case will be ignored");
                    }
                    valid = false;
                    break;
                }
            }
            for (int ixrow = 0; ixrow < deckList.Count; ixrow++)
            {
                // Rows with link type 0 need a LinkDate that parses in the current culture, which
                // AdjustLengthValues relies on.
                if (deckList[ixrow].RecordStatus != (int)recordStatus.caseDeleted && deckList[ixrow].ld_LinkType == 0 
                    && !DateTime.TryParse(deckList[ixrow].LinkDate, out DateTime chkDate))
                {
                    errorList.AddError(deckList[ixrow].CaseId, "The Date entered, " +
                    deckList[ixrow].LinkDate + ", is not valid. The edits for this case will be ignored");
                    valid = false;
                    break;
                }
            }

            if (valid)
            {
                valid = checkNumberMonths();
            }

            if (valid)
            {
                for (int ixrow = 0; ixrow < deckList.Count; ixrow++)
                {
                    // The model must equal the case-specific label, trimmed and ignoring case, or
                    // be found by BinarySearch in modelLabels; a blank model gets its own message.
                    if ( deckList[ixrow].RecordStatus != (int)recordStatus.caseDeleted &&
                        string.Compare(deckList[ixrow].Model.Trim(), deckModelLabels.caseSpecificLbl, true) != 0 &&
                        deckModelLabels.modelLabels.BinarySearch(deckList[ixrow].Model) < 0)
                    {
                        if (deckList[ixrow].Model == null || deckList[ixrow].Model == string.Empty)
                        {
                            errorList.AddError(deckList[ixrow].CaseId, "The Model Name cannot be blank. The edits for this case will be ignored");
                        }
                        else
                        {
                            errorList.AddError(deckList[ixrow].CaseId, "The Model Name entered, " +
                                deckList[ixrow].Model + ", is not valid. The edits for this case will be ignored");
                        }
                        valid = false;
                        break;
                    }
                }
            }

            if (valid)
            {
                valid = ValidProductUnit();
            }

            if (valid)
            {
                for (int ixrow = 0; ixrow < deckList.Count; ixrow++)
                {
                    if (deckList[ixrow].RecordStatus != (int)recordStatus.caseDeleted && deckModelLabels.isModel(deckList[ixrow].Model))
                    {

                        // Blank stream and blank product each add an error without breaking, so
                        // both can be reported for the same row.
                        if (deckList[ixrow].Stream == null || deckList[ixrow].Stream.Trim() == string.Empty)
                        {
                            errorList.AddError(deckList[ixrow].CaseId, "The Stream cannot be blank. The edits for this case will be ignored");
                            valid = false;
                        }

                        if (deckList[ixrow].Product == null || deckList[ixrow].Product.Trim() == string.Empty)
                        {
                            errorList.AddError(deckList[ixrow].CaseId, "The Product cannot be blank. The edits for this case will be ignored");
                            valid = false;
                        }

                        if (!deckModelLabels.ValidModelType(deckList[ixrow].DeckType.Trim(), deckList[ixrow].Product.Trim(), deckList[ixrow].Model.Trim()))
                        {
                            if ( deckList[ixrow].RecordStatus == (int)recordStatus.noCaseEdits)
                            {
                                continue;
                            }
                            errorList.AddError(deckList[ixrow].CaseId, "The Model Type entered, that is made up from the Model, the Deck Type and the Product is not valid. The edits for this case will be ignored");
                            valid = false;
                            break;
                        }
                    }
                }
            }

            return valid;
        }  // End of validInputs()

        /// <summary>
        /// Checks non-deleted, non-model rows. Length must be "ECL" in any case or a whole number
        /// of zero or more. For example, "ecl" and "0" pass, "-3" fails as negative and "abc" fails
        /// as invalid. The first failure logs one error and stops.
        /// </summary>
        protected bool checkNumberMonths()
        {
            bool success = true;
            int chkValue;
            for (int ixrow = 0; ixrow < deckList.Count; ixrow++)
            {
                if (deckList[ixrow].RecordStatus != (int)recordStatus.caseDeleted && !deckModelLabels.isModel(deckList[ixrow].Model))
                {
                    if (deckList[ixrow].Length == null || deckList[ixrow].Length == string.Empty)
                    {
                        errorList.AddError(deckList[ixrow].CaseId,
                            "The number of months must contain a positive value or the text ECL. The edits for this case will be ignored");
                        success = false;
                        break;
                    }
                    else
                    {
                        if (deckList[ixrow].Length.ToLower() != "ecl")
                        {
                            if (int.TryParse(deckList[ixrow].Length.Trim(), out chkValue))
                            {
                                if (chkValue < 0)
                                {
                                    errorList.AddError(deckList[ixrow].CaseId,
                                        "The number of months cannot be negative. The edits for this case will be ignored");
                                    success = false;
                                    break;
                                }
                            }
                            else
                            {
                                errorList.AddError(deckList[ixrow].CaseId,
                                    "The number of months entered is not valid. Enter a positive value or the text ECL. The edits for this case will be ignored");
                                success = false;
                                break;
                            }

                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Looks in the edit table for Product, Stream and Deck Type combinations that have more
        /// than one sequence-1 row in the first row's case. It returns false and outputs the first
        /// such combination, or true with empty strings when none exist.
        /// </summary>
        protected bool countTypes(out string product, out string stream, out string deck)
        {
            bool success = true;

            product = string.Empty;
            stream = string.Empty;
            deck = string.Empty;

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inCaseId", deckList[0].CaseId);
            cmd.CommandType = CommandType.Text;
            String select = @"select [Case ID], Product, stream, [Deck Type] 
          from " + tableName + @" where [Case ID] = @inCaseid and 
                   sequence = 1
          group by [Case ID], Product, Stream, [Deck Type]
          having count(*) > 1; ";
            cmd.CommandText = select;
            conn.Open();
            reader.reader = cmd.ExecuteReader();
            if (reader.reader.Read())
            {
                product = reader.GetString(1).Trim();
                stream = reader.GetString(2).Trim();
                deck = reader.GetString(3).Trim();
                success = false;
            }
            conn.Close();


            return success;
        }


        /// <summary>
        /// Builds the per-case row select and stores it in the field. The local variable shares the
        /// field's name, so the field is assigned through this.
        /// </summary>
        protected virtual bool buildSelectStatment()
        {
            bool success = true;
            UpdSelectStatment selectStatment = new UpdSelectStatment();
            StringBuilder unitlist = new StringBuilder();

            if (!selectStatment.buildSelectStatment(cmd, conn, tableName))
            {
                return false;
            }
            this.selectStatment = selectStatment.selectStatement;

            return success;
        }
        /// <summary>
        /// Sets deckLabel and currentQualId and starts an empty origCaseIds. It loads every lookup
        /// list, runs the table cleanup and builds the row select. Each failure logs an error with
        /// case id 0 and continues, so every failed step is reported; the result is false if any
        /// step failed.
        /// </summary>
        protected virtual bool BuildValidationLists(string deckLabel)
        {
            bool success = true;
            gridEditScenQualCl qualCl = new gridEditScenQualCl(cmd, conn);
            this.deckLabel = deckLabel;
            // A qualifier lookup failure marks the result false but logs no error here.
            if (!qualCl.getCurrentQualifier(scenId, this.deckLabel, out currentQualId))
            {
                success = false;
            }
            origCaseIds = new List<OrigCaseIds>();
            if (!deckModelLabels.ReadModelLabels())
            {
                errorList.AddError(0, "Unable to load the Model labels for the validations.");
                success = false;
            }
            if (!deckModelLabels.readCaseSpecificLbl())
            {
                errorList.AddError(0, "Unable to load the Labels used for the validations.");
                success = false;
            }

            if (!deckModelLabels.ReadUnits())
            {
                errorList.AddError(0, "Unable to load the Unit labels for the validations.");
                success = false;
            }
            if (!deckModelLabels.ReadDeckTypes(deckLabel))
            {
                errorList.AddError(0, "Unable to load the Deck Type labels for the validations.");
                success = false;
            }
            if (!deckModelLabels.ReadModels(deckLabel))
            {
                errorList.AddError(0, "Unable to validate the Model Types.");
                success = false;
            }
            deckModelLabels.ReadGasTypes();
            if (!CleanCaseToModel())
            {
                errorList.AddError(0, "Unable to validate the changes for Case Specific Decks to a Model.");
                success = false;
            }

            if (!buildSelectStatment())
                success = false;
            return success;
        }
    }  // End of class definition
}
