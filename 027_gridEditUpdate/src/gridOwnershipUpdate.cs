/*
 * Applies grid edits from a work table to stored case ownership, one case at a time, until the
 * table is empty or a case cannot be removed from it. ProcessTable first loads products, reversion
 * labels, the per-case select text and the scenario's current ownership qualifier. It then
 * repeats: read the top row, load every row of that case, validate, write the case in one
 * transaction, and delete the case from the work table. All SQL goes through one shared command
 * and connection. The fields ownerStruc and ownershipList hold the current row and case between
 * these steps. Errors are gathered per case and written once at the end.
 */
using System;
using PRIVARA.Constants;
using System.Text;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace gridEditUpdate
{
    public class gridOwnershipUpdate
    {
        /// <summary>
        /// Helper bound to the shared command; it adds the case id, qualifier id and output
        /// parameters that several steps need.
        /// </summary>
        private readParameters parameters;

        /// <summary>
        /// The ownership qualifier the scenario uses now, loaded once in ProcessTable. Every
        /// inserted row is written under it, and a row holding a different qualifier is what
        /// triggers a copy or a roll-forward.
        /// </summary>
        private int currentOwnershipQualId;

        /// <summary>
        /// Built once by buildSelectStatment and reused by SetUpRead() for each case.
        /// </summary>
        private string selectStatment;
        private compareString revCompare;
        /// <summary>
        /// Per-case list of original cases whose ownership must be rolled to the current qualifier;
        /// ProcessTable clears it at the start of each case.
        /// </summary>
        private List<OrigCaseIds> origCaseIds;
        /// <summary>
        /// Collects errors keyed by case id; ProcessTable writes them once after the loop. Only the
        /// full constructor creates it.
        /// </summary>
        private gridEditErrorList errorList;

        private SqlConnection conn;
        private SqlConnectionStringBuilder connStr;
        /// <summary>
        /// One command shared by every step. Each helper resets its type, text and parameters
        /// before use, and during ProcessCase it carries the transaction, so every write for a case
        /// commits or rolls back together.
        /// </summary>
        private SqlCommand cmd;
        private gridDataReader reader;

        private OwnerProductsList productList;
        private List<OwnershipStruc> ownershipList;
        /// <summary>
        /// The current row. ReadTopCaseId sets it to the top work-table row, and validation, delete
        /// and insert steps then overwrite it. The insert helpers read their values from it, and
        /// DeleteCase takes the case id from whichever row it last held.
        /// </summary>
        private OwnershipStruc ownerStruc;

        private ReversionLabels revLabels;
        private string tableName;
        private int scenId;
        private int userId;
        private Guid tGuid;


        /// <summary>
        /// Sets up the objects but leaves the connection string and error list unset; ProcessTable
        /// needs both, so callers must use the overload below.
        /// </summary>
        public gridOwnershipUpdate(string tName, int scenId, int userId, System.Guid tGuid)
        {
            tableName = tName;
            this.scenId = scenId;
            this.userId = userId;
            this.tGuid = tGuid;

            conn = new SqlConnection();
            cmd = new SqlCommand();
            connStr = new SqlConnectionStringBuilder();
            parameters = new readParameters(cmd);
            reader = new gridDataReader();
        }

        public gridOwnershipUpdate(string tName, int scenId, int userId, System.Guid tGuid,
        string srvName, string dbName, string user, string pw, bool winAuth) :
        this(tName, scenId, userId, tGuid)
        {
            connStr.DataSource = srvName;
            connStr.InitialCatalog = dbName;
            // Integrated security is the default; winAuth false switches to the supplied SQL
            // login.
            connStr.IntegratedSecurity = true;

            if (winAuth == false)
            {
                connStr.IntegratedSecurity = false;
                connStr.UserID = user;
                connStr.Password = pw;
            }

            conn.ConnectionString = connStr.ConnectionString;
            cmd.Connection = conn;
            // The error list shares this command and connection, so it must be built after the
            // connection string is in place.
            errorList = new gridEditErrorList(cmd, conn, this.tGuid, this.userId);
        }

        /// <summary>
        /// Stops silently at the first setup step that returns false. In that case no rows are
        /// processed and no errors are written.
        /// </summary>
        public void ProcessTable()
        {
            bool nextCase = true;
            gridEditScenQualCl scenRoot = new gridEditScenQualCl(cmd, conn);

            if (LoadProducts() == false)
            {
                return;
            }

            if (loadReversionLabels() == false)
            {
                return;
            }

            if (buildSelectStatment() == false)
            {
                return;
            }

            // Fetches the qualifier that new ownership rows are written under; every later
            // comparison of CorpQualifierId is against this value.
            if (scenRoot.getCurrentQualifier(scenId, "Ownership", out currentOwnershipQualId) == false)
            {
                return;
            }

            origCaseIds = new List<OrigCaseIds>();

            // The work table itself is the queue. Each pass reads one case and deletes it, so the
            // loop ends when the table is empty or a delete fails; a failed delete would otherwise
            // read the same case forever.
            while (nextCase == true)
            {
                origCaseIds.Clear();
                if (ReadTopCaseId() == false)
                {
                    break;
                }

                // Loads the rows even for a case that will be skipped, because caseForUpdate needs
                // them to decide.
                ReadOwnershipRows();
                if (caseForUpdate() == true)
                {
                    ProcessCase();
                }

                // Runs whether or not the case was written, so skipped and failed cases are also
                // removed from the work table.
                if (DeleteCase() == false)
                {
                    nextCase = false;
                }
            }
            errorList.WriteErrors();
        }

        /// <summary>
        /// Reads one arbitrary row of the work table into ownerStruc and returns true when a row
        /// exists. Only its case id, original case id, qualifier and status are read.
        /// </summary>
        public bool ReadTopCaseId()
        {
            bool retVal = false;

            ownerStruc = new OwnershipStruc();
            // There is no ORDER BY, so any case may come first. That order does not matter here
            // because DeleteCase removes every row carrying that case id.
            SetUpRead("select top 1 [Case ID] ,[OrigCaseId], [Qualifier Id], [RecordStatus]\r\n" +
                "      from #tableName# gei; ");

            // -1 marks "no row"; ReadOwnershipRows returns an empty list for any id of zero or
            // less.
            ownerStruc.CaseCaseId = -1;

            try
            {
                conn.Open();
                reader.reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    retVal = true;
                    ownerStruc.CaseCaseId = reader.GetInt32(0);
                    ownerStruc.origcaseid = reader.GetInt32(1);
                    ownerStruc.CorpQualifierId = reader.GetInt32(2);
                    ownerStruc.RecordStatus = reader.GetInt32(3);
                }
            }
            catch(Exception ex)
            {
                // The wrapped exception leaves ProcessTable uncaught, so errors gathered for
                // earlier cases are not written.
                throw new Exception("Reading the top Ownership row failed.", ex);
            }
            finally
            {
                if(conn.State != System.Data.ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Refills ownershipList with every row that the built select returns for ownerStruc's
        /// case, one OwnershipStruc per row.
        /// </summary>
        public void ReadOwnershipRows()
        {
            if(ownershipList == null)
            {
                ownershipList = new List<OwnershipStruc>();
            }
            else
            {
                ownershipList.Clear();
            }

            if (ownerStruc.CaseCaseId <= 0)
            {
                return;
            }

            SetUpRead();
            parameters.AddCaseIdParam(ownerStruc.CaseCaseId);

            try
            {
                conn.Open();
                reader.reader=cmd.ExecuteReader();
                // Ordinals must be primed from this reader before FillWorkStruc, which reads each
                // fixed column by the stored positions.
                ownerwshipConst.PrimeOrdinals(reader.reader);

                while (reader.Read())
                {
                    OwnershipStruc newStruc = FillWorkStruc();
                    ownershipList.Add(newStruc);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Reading the Ownership failed.", ex);
            }
            finally
            {
                if (conn.State != System.Data.ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Builds one row from the current reader position. Fixed columns are read by primed
        /// ordinal, and per-product adjustment columns are located by name.
        /// </summary>
        private OwnershipStruc FillWorkStruc()
        {
            int ordPos;
            string fieldName;
            bool adjustIt;
            adjProducts item;
            OwnershipStruc worStruc = new OwnershipStruc();

            worStruc.CaseCaseId = reader.GetInt32(ownerwshipConst.CaseCaseIdPos);
            worStruc.origcaseid = reader.GetInt32(ownerwshipConst.origcaseidPos);
            worStruc.parentId = reader.GetInt32(ownerwshipConst.parentIdPos);
            worStruc.CaseName = reader.GetString(ownerwshipConst.CaseNamePos);
            worStruc.CaseOwnershipId=reader.GetInt32(ownerwshipConst.CaseOwnershipIdPos);
            worStruc.OwnerCaseId=reader.GetInt32(ownerwshipConst.OwnerCaseIdPos);
            worStruc.CorpQualifierId=reader.GetInt32(ownerwshipConst.CorpQualifierIdPos);
            worStruc.Sequence=reader.GetInt32(ownerwshipConst.SequencePos);
            // String columns are trimmed so that the later case-insensitive comparisons ("true",
            // "gross", "initial") are not upset by padding.
            worStruc.ReversionType=reader.GetString(ownerwshipConst.ReversionTypePos).Trim();
            worStruc.InitialBalance=reader.GetDouble(ownerwshipConst.InitialBalancePos);
            worStruc.WI=reader.GetDouble(ownerwshipConst.WIPos);
            worStruc.RI=reader.GetDouble(ownerwshipConst.RIPos);
            worStruc.NRI=reader.GetDouble(ownerwshipConst.NRIPos);
            worStruc.ORRI=reader.GetDouble(ownerwshipConst.ORRIPos);
            worStruc.NPI=reader.GetDouble(ownerwshipConst.NRIPos);
            worStruc.DiscountRate=reader.GetDouble(ownerwshipConst.DiscountRatePos);
            worStruc.InterestType=reader.GetString(ownerwshipConst.InterestTypePos).Trim();
            worStruc.CorpProductId=reader.GetInt32(ownerwshipConst.CorpProductIdPos);
            worStruc.NPIAdjNetVolume=reader.GetString(ownerwshipConst.NPIAdjNetVolumePos).Trim();
            worStruc.InterestRate=reader.GetDouble(ownerwshipConst.InterestRatePos);
            worStruc.ReversionValue=reader.GetDouble(ownerwshipConst.ReversionValuePos);
            worStruc.IncludeInvestments=reader.GetString(ownerwshipConst.IncludeInvestmentsPos).Trim();
            worStruc.ld_LinkDateId=reader.GetInt32(ownerwshipConst.ld_LinkDateIdPos);
            worStruc.ld_caseCaseId=reader.GetInt32(ownerwshipConst.ld_caseCaseIdPos);
            worStruc.LinkDate=reader.GetString(ownerwshipConst.LinkDatePos);
            worStruc.ld_LinkType=reader.GetInt32(ownerwshipConst.ld_LinkTypePos);
            worStruc.ld_Offset=reader.GetInt32(ownerwshipConst.ld_OffsetPos);
            worStruc.ld_ProductId=reader.GetInt32(ownerwshipConst.ld_ProductIdPos);
            worStruc.ld_LinkSegment=reader.GetInt32(ownerwshipConst.ld_LinkSegmentPos);
            worStruc.ld_cumVal=reader.GetDouble(ownerwshipConst.ld_cumValPos);
            worStruc.ld_Invalid=reader.GetInt32(ownerwshipConst.ld_InvalidPos);
            worStruc.LinkDateStr = reader.GetString(ownerwshipConst.LinkDateStrPos).Trim();
            worStruc.IsLinked = reader.GetInt32(ownerwshipConst.IsLinkedPos);
            worStruc.RecordStatus=reader.GetInt32(ownerwshipConst.RecordStatusPos);

            // Each loaded product contributes four adjacent columns: "<label> WI" followed by RI,
            // NPI and Roy. Only the first is looked up by name, so the select must keep this
            // column order.
            worStruc.adjustmentProducts = new List<adjProducts>();
            if (productList.products.Count > 0)
            {
                for (int i = 0; i < productList.products.Count; i++)
                {
                    fieldName = productList.products[i].label + " WI";
                    ordPos = reader.GetOrdinal(fieldName);

                    adjustIt = false;
                    // A product with no matching column adds no item to the list.
                    if (ordPos >= 0)
                    {
                        item = new adjProducts();
                        item.writeIt = false;
                        item.productLabel = productList.products[i].label;

                        if (reader.IsDBNull(ordPos))
                        {
                            item.WI = null;
                        }
                        else
                        {
                            item.WI = reader.GetDouble(ordPos);
                            item.writeIt = true;
                            adjustIt = true;
                        }

                        if (reader.IsDBNull(ordPos+1))
                        {
                            item.RI = null;
                        }
                        else
                        {
                            item.RI = reader.GetDouble(ordPos + 1);
                            item.writeIt = true;
                            adjustIt = true;
                        }

                        if (reader.IsDBNull(ordPos + 2))
                        {
                            item.NPI = null;
                        }
                        else
                        {
                            item.NPI = reader.GetDouble(ordPos + 2);
                            item.writeIt = true;
                            adjustIt = true;
                        }

                        if (reader.IsDBNull(ordPos + 3))
                        {
                            item.Roy = null;
                        }
                        else
                        {
                            item.Roy = reader.GetDouble(ordPos + 3);
                            item.writeIt = true;
                            adjustIt = true;
                        }

                        // If any of the four values is present, the missing ones become 0.0 and
                        // the item is written. For example, WI 0.5 with RI, NPI and Roy null gives
                        // 0.5, 0, 0, 0 with writeIt true. If all four are null, the item keeps
                        // nulls and writeIt stays false.
                        if(item.writeIt == true || adjustIt == true)
                        {
                            if(!item.WI.HasValue)
                            {
                                item.WI = 0.0;
                            }

                            if(!item.RI.HasValue)
                            {
                                item.RI = 0.0;
                            }

                            if(!item.NPI.HasValue)
                            {
                                item.NPI = 0.0;
                            }

                            if(!item.Roy.HasValue)
                            {
                                item.Roy = 0.0;
                            }
                        }

                        if(adjustIt == true)
                        {
                            item.writeIt = true;
                        }

                        // Items with all values null are still added, so the list stays in product
                        // order; InsertAdustmentRows skips them through writeIt.
                        worStruc.adjustmentProducts.Add(item);
                    }
                }
            }
            return worStruc;
        }

        /// <summary>
        /// Prepares a text command, swapping the #tableName# placeholder for the work table name
        /// and dropping parameters left from the last step.
        /// </summary>
        void SetUpRead(string sqlCode)
        {
            cmd.Parameters.Clear();
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.CommandText = sqlCode.Replace("#tableName#", tableName);
        }

        /// <summary>
        /// Prepares the per-case select built by buildSelectStatment; the caller adds the case id
        /// parameter afterwards.
        /// </summary>
        void SetUpRead()
        {
            cmd.Parameters.Clear();
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.CommandText = selectStatment;
        }
        /// <summary>
        /// Delegates building to UpdSelectStatment, which reads from the database through the
        /// shared command, and keeps the result for every case.
        /// </summary>
        private bool buildSelectStatment()
        {
            bool retVal = true;
            UpdSelectStatment selStatment = new UpdSelectStatment();
            StringBuilder sb = new StringBuilder();
            if (selStatment.buildSelectStatment(cmd, conn, tableName) == false)
            {
                return false;
            }
            selectStatment = selStatment.selectStatement;
            return retVal;
        }

        /// <summary>
        /// Writes one case inside one transaction. Every helper returns true on success, and any
        /// false or any thrown exception rolls back all of the case's writes.
        /// </summary>
        private void ProcessCase()
        {
            bool SQLFailed = false;
            try
            {
               conn.Open();
               // The transaction is set on the shared command, so every helper that runs before
               // commit joins it without further setup.
               cmd.Transaction=conn.BeginTransaction();
                    
               // If any row's case id differs from its original case id, the rows were moved to
               // another case; that path also has to handle the original case's ownership.
               if(NoCaseChange())
               {
                    if(ProcessNoCaseChange() == false)
                    {
                        SQLFailed = true;
                    }
               }
               else
               {
                    // Runs before ProcessCaseChange so that rows moved to cases outside the
                    // scenario are dropped and reported rather than written.
                    checkScenarioStatus();
                    if(ProcessCaseChange() == false)
                    {
                        SQLFailed = true;
                    }
               }
            }
            catch (Exception ex)
            {
                // A thrown error logs against the first row's case, and the finally block rolls
                // back.
                SQLFailed = true;
                errorList.AddError(ownershipList[0].CaseCaseId,
                "Processing the case failed, the entire case will be ignored.");
            }
            finally
            {
                if(conn.State != System.Data.ConnectionState.Closed)
                {
                    // Rollback and commit happen only while the connection is open; after a
                    // failure to open there is no transaction to end.
                    if(SQLFailed == true)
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
        /// Returns true when every row still belongs to its original case; an empty list also
        /// returns true.
        /// </summary>
        private bool NoCaseChange()
        {
            bool sameCase = true;

            for(int i=0;i<ownershipList.Count;i++)
            {
                if(ownershipList[i].CaseCaseId != ownershipList[i].origcaseid)
                {
                    sameCase=false;
                    break;
                }
            }
            return sameCase;
        }

        /// <summary>
        /// For moved rows, first deals with the original case's ownership, then inserts the rows
        /// exactly as the unchanged path does. An empty list returns true and writes nothing.
        /// </summary>
        private bool ProcessCaseChange()
        {
            bool SQLFailed = true;
            if(ownershipList.Count <= 0)
            {
                return SQLFailed;
            }
            // Collects the original cases whose rows carry a qualifier other than the current one;
            // those are rolled forward instead of deleted.
            fillChagedRollForward();
            if (origCaseIds.Count>0)
            {
                SQLFailed = rollForwardChanged();
            }
            else
            {
                SQLFailed = deleteOriginalOwnership();
            }

            // Inserting happens only if the roll-forward or delete step reported success.
            if (SQLFailed == true)
            {
                SQLFailed = ProcessNoCaseChange();
            }

            return SQLFailed;
        }
        /// <summary>
        /// Calls the roll-forward procedure once per collected original case, moving its ownership
        /// from the old qualifier to the current one. It always returns true; a SQL error throws
        /// instead and reaches ProcessCase's catch, which rolls back.
        /// </summary>
        private bool rollForwardChanged()
        {
            bool SQLFailed = true;
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.CommandText = "glbEdit.RollOwnershipForward";

            for(int i=0;i<origCaseIds.Count;i++)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@inCaseId",origCaseIds[i].origCaseId);
                cmd.Parameters.AddWithValue("@inOrigQualId",origCaseIds[i].origOwnerQualId);
                cmd.Parameters.AddWithValue("@inNewQualId",origCaseIds[i].newInvestQualId);
                cmd.ExecuteNonQuery();
            }
            return SQLFailed;
        }
        /// <summary>
        /// Adds one OrigCaseIds per distinct original case whose row's qualifier differs from the
        /// current one. It records the old and new qualifier ids and leaves ownerStruc on the last
        /// row.
        /// </summary>
        private void fillChagedRollForward()
        {
            OrigCaseIds findIt;
            for(int i=0;i< ownershipList.Count;i++)
            {
                ownerStruc = ownershipList[i];
                if(ownerStruc.CorpQualifierId != currentOwnershipQualId)
                {
                    findIt = new OrigCaseIds();
                    findIt.origCaseId = ownerStruc.origcaseid;
                    // BinarySearch finds duplicates through the OrigCaseIds comparison on
                    // origCaseId; a negative result means the case is not yet listed.
                    if (origCaseIds.BinarySearch(findIt) < 0)
                    {
                        findIt.investmentIds = new List<int>();
                        findIt.origOwnerQualId = ownershipList[i].CorpQualifierId;
                        findIt.newInvestQualId = currentOwnershipQualId;
                        origCaseIds.Add(findIt);
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the original ownership record of each row in turn and stops at the first
        /// failure, returning false.
        /// </summary>
        private bool deleteOriginalOwnership()
        {
            bool SQLFailed = true;
            
            for(int i=0;i< ownershipList.Count; i++)
            {
                // DeleteOrigCase returns true without deleting for "initial" reversion rows, so
                // those original records remain.
                if(DeleteOrigCase(ownershipList[i]) == false)
                {
                    SQLFailed = false;
                    break;
                }
            }
            return SQLFailed;
        }

        /// <summary>
        /// Writes the case's rows under the current qualifier. When the first row already uses that
        /// qualifier, the existing rows are deleted and replaced. Otherwise the old rows are kept,
        /// new ones are inserted, and the scenario is pointed at the current qualifier.
        /// </summary>
        private bool ProcessNoCaseChange()
        {
            bool SQLFailed = true;
            bool copyCase = false;

            if(ownershipList.Count > 0)
            {
                // The first row decides for the whole case, so all rows of a case are taken to
                // share one qualifier.
                if(ownershipList[0].CorpQualifierId != currentOwnershipQualId)
                {
                    copyCase = true;
                }
            }
            else
            {
                return SQLFailed;
            }

            // DeleteCaseOwnership's result becomes the gate for the inserts; a failed delete
            // inserts nothing.
            if (copyCase == false)
            {
                SQLFailed = DeleteCaseOwnership();
            }

            if (SQLFailed == true)
            {
                int ownerId;
                for (int i = 0; i < ownershipList.Count; i++)
                {
                    ownerStruc = ownershipList[i];
                    // Rows marked deleted in the grid are simply not reinserted. Since the old
                    // rows were removed above, this is how a row deletion takes effect.
                    if (ownerStruc.RecordStatus != (int)recordStatus.caseDeleted)
                    {
                        if (InsertCaseOwnershipRows(currentOwnershipQualId, out ownerId) == false)
                        {
                            SQLFailed = false;
                            break;
                        }
                    }
                }
            }

            if(SQLFailed == true)
            {
                if(copyCase == true)
                {
                    gridEditScenQualCl scenQual= new gridEditScenQualCl(cmd,conn);
                    // ownerStruc here is the last row from the insert loop; its case id names the
                    // case whose scenario qualifier is updated.
                    scenQual.UpdateQualifiers(scenId,ownerStruc.CaseCaseId,"Ownership", currentOwnershipQualId);
                }
            }

            return SQLFailed;
        }
 
        /// <summary>
        /// Removes every moved row whose target case is outside the scenario and logs an error for
        /// each. The case's other rows still proceed.
        /// </summary>
        private void checkScenarioStatus()
        {
            gridEditScenQualCl scenQual= new gridEditScenQualCl(cmd,conn);
            for(int i=0;i<ownershipList.Count;i++)
            {
                if(ownershipList[i].CaseCaseId != ownershipList[i].origcaseid)
                {
                    if(scenQual.isScenarioMember(scenId,ownershipList[i].CaseCaseId) == false)
                    {
                        errorList.AddError(ownershipList[i].CaseCaseId,
                        "The case entered is not a member of the current Scenario and cannot be edited.");
                        // Stepping i back after RemoveAt keeps the loop from skipping the row that
                        // shifts into slot i.
                        ownershipList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the current row (ownerStruc) in three dependent steps: link date, then ownership
        /// referencing the new link date id, then per-product adjustments under the new owner id.
        /// It returns false and logs an error when the first or second step fails.
        /// </summary>
        private bool InsertCaseOwnershipRows(int ownerQualId, out int ownerId)
        {
            int linkDateId;
            bool SQLFailed=true;

           // Any id of zero or less counts as a failure: -1 is the default and -2 means the
           // procedure threw.
           linkDateId = InsertOwnershipLinkDate();
           if(linkDateId <= 0)
           {
               SQLFailed = false;
               errorList.AddError(ownerStruc.CaseCaseId, 
                   "Updating the link date for the case ownership failed. The entire case will be ignored.");
           }

           ownerId =-1;
           if(linkDateId > 0)
           {
                SQLFailed = InsertCaseOwnership(linkDateId, ownerQualId, out ownerId);
                if(SQLFailed == false)
                {
                    errorList.AddError(ownerStruc.CaseCaseId,
                        "One or more of the ownership updates failed. The entire case will be ignored.");
                }
                else
                {
                    // Adjustments need the new owner id; when the output came back null, ownerId
                    // stays -1 and the adjustments are skipped.
                    if(ownerId > 0)
                    {
                        InsertAdustmentRows(ownerId);
                    }
                }
           }
            return SQLFailed;
        }

        /// <summary>
        /// Calls the adjustment procedure once for each product item whose writeIt is set. The
        /// parameters are built for item 0 and then overwritten by position for the rest. It always
        /// returns true; a SQL error throws to ProcessCase.
        /// </summary>
        private bool InsertAdustmentRows(int ownerId)
        {
            bool SQLFailed = true;
            if (ownerStruc.adjustmentProducts.Count <= 0)
            {
                return SQLFailed;
            }
            cmd.CommandType=System.Data.CommandType.StoredProcedure;
            cmd.CommandText="glbEdit.insertOwnerAdjustments";

            cmd.Parameters.Clear();
            // Position 0 holds the owner id and stays the same for every product; positions 1 to 5
            // are refilled in the loop below.
            cmd.Parameters.AddWithValue("inOwnerId",ownerId);
            cmd.Parameters.AddWithValue("inProduct",ownerStruc.adjustmentProducts[0].productLabel);
            cmd.Parameters.AddWithValue("inWI",ownerStruc.adjustmentProducts[0].WI);
            cmd.Parameters.AddWithValue("inRI",ownerStruc.adjustmentProducts[0].RI);
            cmd.Parameters.AddWithValue("inNPI",ownerStruc.adjustmentProducts[0].NPI);
            cmd.Parameters.AddWithValue("inRoy",ownerStruc.adjustmentProducts[0].Roy);
            // Only items with writeIt can reach the procedure, and FillWorkStruc zero-fills their
            // nulls, so no null value is ever sent.
            if(ownerStruc.adjustmentProducts[0].writeIt == true)
            {
                cmd.ExecuteNonQuery();
            }

            for(int i=1; i<ownerStruc.adjustmentProducts.Count;i++)
            {
                cmd.Parameters[1].Value= ownerStruc.adjustmentProducts[i].productLabel;
                cmd.Parameters[2].Value= ownerStruc.adjustmentProducts[i].WI;
                cmd.Parameters[3].Value= ownerStruc.adjustmentProducts[i].RI;
                cmd.Parameters[4].Value= ownerStruc.adjustmentProducts[i].NPI;
                cmd.Parameters[5].Value= ownerStruc.adjustmentProducts[i].Roy;
                if(ownerStruc.adjustmentProducts[i].writeIt == true)
                {
                    cmd.ExecuteNonQuery();
                }
            }
            return SQLFailed;
        }
        /// <summary>
        /// Inserts one ownership row for ownerStruc through the upsert procedure, passing -1 as the
        /// id. It returns false only when the call throws, and it reports the new id through
        /// newOwnerId.
        /// </summary>
        private bool InsertCaseOwnership(int linkDateId, int ownerQualId, out int newOwnerId)
        {
            bool SQLFailed = true;
            ownerProduct objProduct = new ownerProduct();

            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.CommandText = "dbo.Upsert_CaseOwnership";

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inCaseOwnershipId", -1);
            cmd.Parameters.AddWithValue("@inCaseCaseId",ownerStruc.CaseCaseId);
            cmd.Parameters.AddWithValue("@inCorpQualifierId",ownerQualId);
            cmd.Parameters.AddWithValue("@inSequence",ownerStruc.Sequence);

            // Converts the grid's reversion text to its id through the loaded labels, compared by
            // revCompare.
            int reversionId = revLabels.getReversionId(ownerStruc.ReversionType,revCompare);

            cmd.Parameters.AddWithValue("@inReversionType", reversionId);
            cmd.Parameters.AddWithValue("@inInitialBalance",ownerStruc.InitialBalance);
            cmd.Parameters.AddWithValue("@inWI",ownerStruc.WI);
            cmd.Parameters.AddWithValue("@inRI",ownerStruc.RI);
            cmd.Parameters.AddWithValue("@inNRI",ownerStruc.NRI);
            cmd.Parameters.AddWithValue("@inNPI",ownerStruc.NPI);
            cmd.Parameters.AddWithValue("@inDiscountRate",ownerStruc.DiscountRate);
            cmd.Parameters.AddWithValue("@inInterestRate",ownerStruc.InterestRate);
            // validInputs accepts only "true" or "false" in any case, so anything but "true" maps
            // to false here.
            if(ownerStruc.IncludeInvestments.ToLower() == "true")
            {
                cmd.Parameters.AddWithValue("@inIncludeInvestments",true);
            }
            else
            {
                cmd.Parameters.AddWithValue("@inIncludeInvestments",false);
            }
            cmd.Parameters.AddWithValue("@inReversionValue",ownerStruc.ReversionValue);

            // "gross" in any case sends 0, and every other accepted interest type sends 2.
            if(ownerStruc.InterestType.ToLower() == "gross")
            {
                cmd.Parameters.AddWithValue("@inInterestType",0);
            }
            else
            {
                cmd.Parameters.AddWithValue("@inInterestType",2);
            }

            cmd.Parameters.AddWithValue("@inCorpProductId",ownerStruc.CorpProductId);
            cmd.Parameters.AddWithValue("@inORRI",ownerStruc.ORRI);
            if(ownerStruc.NPIAdjNetVolume.ToLower() == "true")
            {
                cmd.Parameters.AddWithValue("@inNPIAdjNetVolume",true);
            }
            else
            {
                cmd.Parameters.AddWithValue("@inNPIAdjNetVolume",false);
            }
            cmd.Parameters.AddWithValue("@inAction",0);
            cmd.Parameters.AddWithValue("@inCorpLinkDateId",linkDateId);

            // The output parameter is appended last, so its index is always Count - 1 once the
            // inputs are added.
            parameters.AddOutputParameter();
            newOwnerId = -1;

            try
            {
                cmd.ExecuteNonQuery();
                int lastDataPos = cmd.Parameters.Count - 1;
                if (cmd.Parameters[lastDataPos].Value != System.DBNull.Value)
                {
                    newOwnerId = (int)cmd.Parameters[lastDataPos].Value;
                }
            }
            catch (Exception ex)
            {
                // The exception is dropped; the caller turns the false result into the case error.
                SQLFailed=false;
            }
            return SQLFailed;
        }

        /// <summary>
        /// Inserts the row's link date through the upsert procedure and returns the new id from the
        /// output parameter. It returns -2 when the call throws, which also covers a null output
        /// that cannot be cast to int.
        /// </summary>
        private int InsertOwnershipLinkDate()
        {
            int foundVal = -1;

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@inCorpLinkDateId",-1);
            cmd.Parameters.AddWithValue("@inCaseCaseId",ownerStruc.ld_caseCaseId);            
            cmd.Parameters.AddWithValue("@inLinkDate",ownerStruc.LinkDate);
            // Link time is fixed at midnight; only the date comes from the grid.
            cmd.Parameters.AddWithValue("@inLinkTime","00:00");
            cmd.Parameters.AddWithValue("@inLinkType",ownerStruc.ld_LinkType);
            cmd.Parameters.AddWithValue("@inOffset",ownerStruc.ld_Offset);
            cmd.Parameters.AddWithValue("@inCorpProductId",ownerStruc.ld_ProductId);
            cmd.Parameters.AddWithValue("@inLinkSegment",ownerStruc.ld_LinkSegment);
            cmd.Parameters.AddWithValue("@inCumVal",ownerStruc.ld_cumVal);
            cmd.Parameters.AddWithValue("@inTypeOf",0);

            parameters.AddOutputParameter();
            int outPutId=cmd.Parameters.Count - 1;

            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.CommandText="Corp.Upsert_LinkDate";

           try
           {
                cmd.ExecuteNonQuery();
                foundVal = (int)cmd.Parameters[outPutId].Value;
           }
           catch(Exception ex)
           {
               foundVal=-2;
           }
           return foundVal;
        }
        /// <summary>
        /// Deletes every stored ownership record for the case under the first row's qualifier. It
        /// leaves ownerStruc on that first row and logs an error and returns false if the statement
        /// throws.
        /// </summary>
        private bool DeleteCaseOwnership()
        {
            bool SQLOkay = true;
            cmd.Parameters.Clear();
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.CommandText = "delete from Cases.Ownership\r\n"+
                              "          where CaseCaseId = @inCaseId and \r\n"+
                              "                CorpQualifierId = @inQualId; ";

            ownerStruc = ownershipList[0];
            parameters.AddCaseIdParam(ownerStruc.CaseCaseId);
            parameters.AddQualiferIdParam(ownerStruc.CorpQualifierId);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errorList.AddError(ownerStruc.CaseCaseId, 
                "Deleting the old Ownership records for the case failed, the entire case will be ignored.");
                SQLOkay = false;
            }
            return SQLOkay;
        }

        private bool DeleteOrigCase(OwnershipStruc struc)
        {
            bool SQLOkay = true;

            // Rows whose reversion type is "initial", in any case, are skipped and count as
            // success.
            if (struc.ReversionType.ToLower() == "initial")
            {
                return SQLOkay;
            }
            cmd.Parameters.Clear();
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.CommandText = "delete from cases.Ownership\r\n" +
                "          where CaseOwnershipId = @inCaseOwnershipId; ";

            cmd.Parameters.AddWithValue("@inCaseOwnershipId",struc.CaseOwnershipId);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SQLOkay = false;
                // The error is logged under ownerStruc's case, not the passed row's, so it names
                // whichever row ownerStruc last held.
                errorList.AddError(ownerStruc.CaseCaseId,
                "Unable to delete the Original Ownership for the case.");
            }
            return SQLOkay;
        }

        /// <summary>
        /// Removes every work-table row of the case on its own connection open, outside any
        /// transaction, so this runs even after a rollback. A false return stops ProcessTable's
        /// loop.
        /// </summary>
        private bool DeleteCase()
        {
            bool SQLOkay = true;
            cmd.Parameters.Clear();
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.CommandText = ("delete from #tableName#\r\n" +
                "          where [Case Id] = @inCaseId;").Replace("#tableName#", tableName);
            parameters.AddCaseIdParam(ownerStruc.CaseCaseId);
            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                errorList.AddError(ownerStruc.CaseCaseId,
                "Removing the processed case from the edit table failed. The process cannot continue.");
                SQLOkay = false;
            }
            finally
            {
                if (conn.State != System.Data.ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
            return SQLOkay;
        }

        /// <summary>
        /// A case is written only if at least one row is edited and all validation passes;
        /// validInputs runs only after CasehasEdits found a row, so the list is never empty there.
        /// </summary>
        public bool caseForUpdate()
        {
            bool retVal = true;

            retVal = CasehasEdits();
            if (retVal == true)
            {
                retVal = validInputs();
            }

            return retVal;
        }

        /// <summary>
        /// Returns true when any row's status differs from noCaseEdits; an empty list returns
        /// false.
        /// </summary>
        private bool CasehasEdits()
        {
            bool retVal = false;

            for (int i = 0; i < ownershipList.Count; i++)
            {
                if (ownershipList[i].RecordStatus != (int)recordStatus.noCaseEdits)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Runs every check without stopping early, so each problem in the case gets its own error
        /// before the case is rejected.
        /// </summary>
        private bool validInputs()
        {
            InvestCategory wiCat = new InvestCategory();
            bool retVal = true;
            int cnt = 0;

            for (int i = 0; i < ownershipList.Count; i++)
            {
                if (ownershipList[i].Sequence <= 0)
                {
                    errorList.AddError(ownershipList[i].CaseCaseId,
                    "The Sequence value entered must be greater than zero. The edits for this case will be ignored");
                    retVal = false;
                }
            }

            for (int i = 0; i < ownershipList.Count; i++)
            {
                // Rows with a sequence of zero or less already failed the check above, so this one
                // checks the link date only on rows that pass it.
                if (ownershipList[i].ld_Invalid == (int)trueFalseCheck.CheckValue && ownershipList[i].Sequence > 0)
                {
                    errorList.AddError(ownershipList[i].CaseCaseId,
                    "The Link Date entered, " + ownershipList[i].LinkDateStr +
                    ", is not valid." +
                    " The edits for this case will be ignored");
                    retVal = false;
                }
            }

            for (int i = 0; i < ownershipList.Count; i++)
            {
                if (revLabels.validReversionLabel(ownershipList[i].ReversionType, revCompare) == false)
                {
                    errorList.AddError(ownershipList[i].CaseCaseId,
                    "The Reversion Type entered , " + ownershipList[i].ReversionType +
                    ", is not valid." +
                    " The edits for this case will be ignored");
                    retVal = false;
                }
            }

            for (int i = 0; i < ownershipList.Count; i++)
            {
                if (ownershipList[i].RecordStatus != (int)recordStatus.caseDeleted)
                {
                    // Counts non-deleted rows whose reversion id is 0, which the messages call the
                    // Initial Reversion. Exactly one is required; for example, two such rows give
                    // cnt 2 and the "one and only one" error.
                    if (revLabels.getReversionId(ownershipList[i].ReversionType, revCompare) == 0)
                    {
                        cnt++;
                    }
                }
            }

            if (cnt != 1)
            {
                if (cnt > 1)
                {
                    errorList.AddError(ownershipList[0].CaseCaseId,
                    "The Case may have one and only one Initial Reversion, There were " + cnt.ToString() +
                    " entered for this case." +
                    " The edits for this case will be ignored.");
                }
                else
                {
                    errorList.AddError(ownershipList[0].CaseCaseId,
                    "The Case must have one Initial Reversion, There were none" +
                    " entered for this case." +
                    " The edits for this case will be ignored.");
                }
                retVal = false;
            }

            for (int i = 0; i < ownershipList.Count; i++)
            {
                if (revLabels.validInterestType(ownershipList[i].ReversionType, ownershipList[i].InterestType) == false)
                {
                    errorList.AddError(ownershipList[i].CaseCaseId,
                        "The Interest Type entered, " + ownershipList[i].InterestType +
                        ", is not valid for the Reversion type." +
                        " The edits for this case will be ignored");
                    retVal = false;
                }
            }

            for (int i = 0; i < ownershipList.Count; i++)
            {
                ownerStruc = ownershipList[i];
                // The text must be "true" or "false" in any case, matching how InsertCaseOwnership
                // converts it. Note that this loop moves ownerStruc.
                if (ownerStruc.IncludeInvestments.ToLower() != "true" &&
                    ownerStruc.IncludeInvestments.ToLower() != "false")
                {
                    errorList.AddError(ownershipList[i].CaseCaseId,
                    "The Include Investments entered , " + ownershipList[i].IncludeInvestments +
                    ", is not valid." +
                    " The edits for this case will be ignored");
                    retVal = false;
                }
            }

            for (int i = 0; i < ownershipList.Count; i++)
            {
                ownerStruc = ownershipList[i];
                if (ownerStruc.NPIAdjNetVolume.ToLower() != "true" &&
                    ownerStruc.NPIAdjNetVolume.ToLower() != "false")
                {
                    errorList.AddError(ownershipList[i].CaseCaseId,
                    "The NPI Adjust Net Volume entered , " + ownershipList[i].NPIAdjNetVolume +
                    ", is not valid." +
                    " The edits for this case will be ignored");
                    retVal = false;
                }
            }

            // Only the first row is checked for the linked flag, and the case is rejected as a
            // whole.
            if(ownershipList[0].IsLinked ==(int)trueFalseCheck.CheckValue)
            {
                errorList.AddError(ownershipList[0].CaseCaseId, 
                "The Case is an incremental child and linked by Ownership. The edits for this case will be ignored");
                retVal = false;
            }


            return retVal;
        }

        /// <summary>
        /// Reloads the reversion labels through the shared command, reusing the object on a second
        /// run, and creates the comparer that every label lookup passes in.
        /// </summary>
        private bool loadReversionLabels()
        {
            if (revLabels == null)
            {
                revLabels = new ReversionLabels();
            }
            else
            {
                revLabels.Clear();
            }

            bool retVal = revLabels.LoadLabels(cmd, conn);
            revCompare = new compareString();

            return retVal;
        }

        /// <summary>
        /// Reloads the product list, reusing it on a second run. Its labels decide which adjustment
        /// columns FillWorkStruc reads for every row.
        /// </summary>
        private bool LoadProducts()
        {
            OwnerProductsList access = new OwnerProductsList();

            if (productList == null)
            {
                productList = new OwnerProductsList();
            }
            else
            {
                productList.Clear();
            }

            return productList.LoadProducts(cmd, conn);
        }
    }
}
