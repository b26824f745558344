/*
 * Moves edited investment rows from a working grid table into Cases.Investment, one case at a
 * time. ProcessTable loads the category list and the current investments qualifier, then loops:
 * ReadTopCaseId picks any remaining case, ReadInvestmentRows loads all of its rows, caseForUpdate
 * validates them, ProcessCase writes them inside one transaction, and DeleteCase removes them from
 * the grid table so the next pass finds another case. Every step shares the single cmd and conn;
 * each step resets the command's parameters and text and opens and closes the connection itself.
 * invStruc is shared as the "current row" and is reassigned by several methods. Errors are
 * collected in errorList and written once the loop ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace gridEditUpdate
{
   public class gridInvestmentUpdate
   {
      /// <summary>
      /// Investments qualifier for the scenario, loaded once in ProcessTable; rows whose
      /// CorpQualifierId differs from it are treated as belonging to an older qualifier.
      /// </summary>
      int currentInvestQualId;
      readParameters parameters;
      /// <summary>
      /// Per-case groups of rows under an older qualifier, keyed by origCaseId and kept sorted;
      /// ProcessTable clears it before each case.
      /// </summary>
      List<OrigCaseIds> origCaseIds;

      gridEditErrorList errorList;

      /// <summary>
      /// Filled by LoadCategories in Label order and searched by label in validInputs.
      /// </summary>
      List<InvestCategory> categoryList;

      SqlConnection conn;
      SqlConnectionStringBuilder connStr;
      SqlCommand    cmd;

      gridDataReader reader;

      List<investmentStruc> investmentsList;
      /// <summary>
      /// Current row: ReadTopCaseId sets it to the case being processed, and later methods reassign
      /// it to whichever row they are working on.
      /// </summary>
      investmentStruc invStruc;
      /// <summary>
      /// Substituted for the #tableName# placeholder in every query against the grid table.
      /// </summary>
      string tableName;
      int scenId;
      int userId;
      Guid tGuid;

      /// <summary>
      /// Only the second constructor sets the connection string and creates errorList, which
      /// ProcessTable and the validators use.
      /// </summary>
      public gridInvestmentUpdate(string tName, int scenId, int userId, Guid tGuid)
      {
         this.tableName = tName;
         this.scenId = scenId;
         this.userId = userId;
         this.tGuid = tGuid;

         this.conn = new SqlConnection();
         this.cmd = new SqlCommand();
         this.connStr = new SqlConnectionStringBuilder();
         this.reader = new gridDataReader();

         this.parameters = new readParameters(this.cmd);
      }

      /// <summary>
      /// User name and password go into the connection string only when Windows authentication is
      /// off.
      /// </summary>
      public gridInvestmentUpdate(string tName, int scenId, int userId, Guid tGuid, string srvName, string dbName, string user, String pw, bool winAuth)
            :this(tName, scenId, userId, tGuid)
      {
         this.connStr.DataSource = srvName;
         this.connStr.InitialCatalog = dbName;
         this.connStr.IntegratedSecurity = winAuth;
         if (!winAuth)
         {
            this.connStr.UserID = user;
            this.connStr.Password = pw;
         }
         this.conn.ConnectionString = this.connStr.ConnectionString;
         this.cmd.Connection = this.conn;

         this.errorList = new gridEditErrorList(this.cmd, this.conn, this.tGuid, this.userId);
      }

      /// <summary>
      /// Stops before the loop if the categories or the current qualifier cannot be loaded; in
      /// those cases WriteErrors is not reached.
      /// </summary>
      public void ProcessTable()
      {
         bool readDone = true;
         gridEditScenQualCl sceQual = new gridEditScenQualCl(cmd, conn);

         // load category list here...
         if (!LoadCategories())
         {
            return;
         }

         if (!sceQual.getCurrentQualifier(scenId, "Investments", out this.currentInvestQualId))
             return;

         this.origCaseIds = new List<OrigCaseIds>();
         // Each pass handles one case. Removing its rows from the grid table is what moves the
         // loop forward; if that removal fails the loop stops, since the same case would otherwise
         // be read again.
         while (readDone)
         {
            origCaseIds.Clear();
            if (!ReadTopCaseId())
               break;
            ReadInvestmentRows();
            if (caseForUpdate())
               ProcessCase();
            if (!this.DeleteCase())
               readDone = false;
         }
         this.errorList.WriteErrors();
      }

      /// <summary>
      /// Returns true when the grid table still has a row. CaseId stays -1 when it is empty, and
      /// ReadInvestmentRows then loads nothing. Only the case fields are read here; the full rows
      /// are loaded afterwards.
      /// </summary>
      public bool ReadTopCaseId()
      {
         bool topCaseFound = false;
         this.invStruc = new investmentStruc();
         // "top 1" has no ORDER BY, so any remaining case may be picked; the order does not matter
         // because each case is deleted after it is handled.
         this.SetUpRead("select top 1 [Case ID] ,[OrigCaseId], [CorpQualifierId] ,[FillerRow], [RecordStatus], [SysId]\r\n" +
                        "      from #tableName# gei; ");
         this.invStruc.CaseId = -1;
         try
         {
            conn.Open();
            reader.reader = cmd.ExecuteReader();
            while (reader.Read())
            {
               topCaseFound = true;
               this.invStruc.CaseId = reader.GetInt32(0);
               this.invStruc.origCaseId = reader.GetInt32(1);
               this.invStruc.CorpQualifierId = reader.GetInt32(2);
               this.invStruc.FillerRow = reader.GetInt32(3);
               this.invStruc.RecordStatus = reader.GetInt32(4);
            }
         }
         catch (Exception ex)
         {
            throw new Exception("Reading the top Investment row failed.", ex);
         }
         finally
         {
            if (this.conn.State != ConnectionState.Closed)
               this.conn.Close();
         }

         return topCaseFound;
      }

      /// <summary>
      /// Reuses the list between cases. A CaseId of 0 or less leaves it empty, and an empty list
      /// has no edits, so caseForUpdate rejects it.
      /// </summary>
      public void ReadInvestmentRows()
      {
         if (this.investmentsList == null)
            this.investmentsList = new List<investmentStruc>();
         else
            this.investmentsList.Clear();
         if (this.invStruc.CaseId <= 0)
            return;

         SetUpRead("select [Case ID] ,[OrigCaseId] ,[ParentId], [Case Name] ,[CaseInvestmentId] ,[ci_CaseCaseId] ,[CorpQualifierId]\r\n" +
                   "              ,[ownershipQid], [DepreciationCatId], [Investment Category], [ci_linkDateId], [Investment Name]\r\n" +
                   "              ,[Eco Indicators], [In Service], [Intangible Amount], [Tangible Amount], [Investment Multiplier]\r\n" +
                   "              ,[Sequence], [Enable Cust. Interest], [Custom Interest], [ld_LinkDateId], [ld_caseCaseId]\r\n" +
                   "              ,[Inv. Date], [ld_LinkType], [ld_Offset], [ld_ProductId], [ld_LinkSegment], [ld_cumVal]\r\n" +
                   "              ,[ld_Invalid], [LinkDateStr], [FillerRow], [IsLinked], [RecordStatus], [SysId]\r\n" +
                   "       from #tableName# gei\r\n" +
                   "       where gei.[Case id] = @inCaseId; ");
         // Added after SetUpRead, because SetUpRead clears the parameters.
         this.parameters.AddCaseIdParam(this.invStruc.CaseId);
         try
         {
            conn.Open();
            reader.reader = cmd.ExecuteReader();
            // Receives the open reader before any row is read; FillWorkStruc then reads columns by
            // the investmentConst positions.
            investmentConst.PrimeOrdinals(reader.reader);
            while (reader.Read())
            {
               investmentStruc iStruct = this.FillWorkStruc();
               this.investmentsList.Add(iStruct);
            }
         }
         catch (Exception ex)
         {
            throw new Exception("Reading the Investments failed.", ex);
         }
         finally
         {
            if (this.conn.State != ConnectionState.Closed)
               this.conn.Close();
         }
      }

      /// <summary>
      /// Builds one investmentStruc from the reader's current row. String columns are trimmed, so
      /// the blank checks in validInputs also catch whitespace-only names and categories.
      /// </summary>
      private investmentStruc FillWorkStruc()
      {
         investmentStruc struc = new investmentStruc()
         {
            CaseId = reader.GetInt32(investmentConst.CaseIdPos),
            origCaseId = reader.GetInt32(investmentConst.origCaseIdPos),
            parentId = reader.GetInt32(investmentConst.parnetIdPos),
            CaseName = reader.GetString(investmentConst.CaseNamePos).Trim(),
            CaseInvestmentId = reader.GetInt32(investmentConst.CaseInvestmentIdPos),
            ci_CaseCaseId = reader.GetInt32(investmentConst.ci_CaseCaseIdPos),
            CorpQualifierId = reader.GetInt32(investmentConst.CorpQualifierIdPos),
            ownershipQid = reader.GetInt32(investmentConst.ownershipQidPos),
            DepreciationCatId = reader.GetInt32(investmentConst.DepreciationCatIdPos),
            InvestmentCategory = reader.GetString(investmentConst.InvestmentCategoryPos).Trim(),
            ci_linkDateId = reader.GetInt32(investmentConst.ci_linkDateIdPos),
            InvestmentName = reader.GetString(investmentConst.InvestmentNamePos).Trim(),
            EcoIndicators = reader.GetInt32(investmentConst.EcoIndicatorsPos),
            InService = reader.GetInt32(investmentConst.InServicePos),
            IntangibleAmount = reader.GetDouble(investmentConst.IntangibleAmountPos),
            TangibleAmount = reader.GetDouble(investmentConst.TangibleAmountPos),
            InvestmentMultiplier = reader.GetDouble(investmentConst.InvestmentMultiplierPos),
            Sequence = reader.GetInt32(investmentConst.SequencePos),
            EnableCustInterest = reader.GetString(investmentConst.EnableCustInterestPos).Trim(),
            CustomInterest = reader.GetDouble(investmentConst.CustomInterestPos),
            ld_LinkDateId = reader.GetInt32(investmentConst.ld_LinkDateIdPos),
            ld_caseCaseId = reader.GetInt32(investmentConst.ld_caseCaseIdPos),
            LinkDate = reader.GetString(investmentConst.LinkDatePos).Trim(),
            ld_LinkType = reader.GetInt32(investmentConst.ld_LinkTypePos),
            ld_Offset = reader.GetInt32(investmentConst.ld_OffsetPos),
            ld_ProductId = reader.GetInt32(investmentConst.ld_ProductIdPos),
            ld_LinkSegment = reader.GetInt32(investmentConst.ld_LinkSegmentPos),
            ld_cumVal = reader.GetDouble(investmentConst.ld_cumValPos),
            ld_Invalid = reader.GetInt32(investmentConst.ld_InvalidPos),
            LinkDateStr = reader.GetString(investmentConst.LinkDateStrPos).Trim(),
            IsLinked = reader.GetInt32(investmentConst.isLinkedPos),
            FillerRow = reader.GetInt32(investmentConst.FillerRowPos),
            RecordStatus = reader.GetInt32(investmentConst.RecordStatusPos),
            SysId = reader.GetInt32(investmentConst.SysIdPos)
         };

         return struc;
      }

      /// <summary>
      /// Clears the parameters, so callers must add theirs afterwards.
      /// </summary>
      private void SetUpRead(string sqlCode)
      {
         this.cmd.Parameters.Clear();
         this.cmd.CommandType = CommandType.Text;
         this.cmd.CommandText = sqlCode.Replace("#tableName#", this.tableName);
      }

      /// <summary>
      /// Assigns one transaction to cmd, so every delete, roll-forward and upsert for the case
      /// commits or rolls back together. A false result or an exception rolls back the whole case.
      /// The grid rows are still removed afterwards by DeleteCase, outside this transaction.
      /// </summary>
      private void ProcessCase()
      {
         bool hasError= false;

         try
         {
            this.conn.Open();
            this.cmd.Transaction = conn.BeginTransaction();
            if (this.NoCaseChange())
            {
               if (!this.ProcessNoCaseChange())
                  hasError = true;
            }
            else
            {
               // Runs before ProcessCaseChange so rows moved to a case outside the scenario are
               // dropped, with an error, before anything is written.
               this.checkScenarioStatus();
               if (!this.ProcessCaseChange())
                  hasError = true;
            }
         }
         catch (Exception)
         {
            hasError = true;
            errorList.AddError(investmentsList[0].CaseId, "Processing the case failed, the entire case will be ignored.");
         }
         finally
         {
            if (this.conn.State != ConnectionState.Closed)
            {
               if (hasError)
               {
                  this.cmd.Transaction.Rollback();
               }
               else
               {
                  this.cmd.Transaction.Commit();
               }
               conn.Close();
            }
         }
      }

      /// <summary>
      /// True when no row has been moved to another case, and also true for an empty list.
      /// </summary>
      private bool NoCaseChange()
      {

         bool equalCaseIds = true;
         for (int i = 0; i < investmentsList.Count; ++i)
         {
            if (investmentsList[i].CaseId != investmentsList[i].origCaseId)
            {
               equalCaseIds = false;
               break;
            }
         }

         return equalCaseIds;
      }

      /// <summary>
      /// Handles rows moved to another case. Rows under an older qualifier are rolled forward per
      /// original case; otherwise each original investment is deleted by id. The rows are then
      /// written again under the current qualifier through ProcessNoCaseChange.
      /// </summary>
      private bool ProcessCaseChange()
      {
         bool noError = true;

         if (investmentsList.Count <= 0)
            return noError;

         this.fillChagedRollForward();
         if (this.origCaseIds.Count > 0)
         {
            noError = this.rollForwardChanged();
         }
         else
         {
            noError = this.deleteOriginalInvestments();
         }

         if (noError)
            noError = this.ProcessNoCaseChange();

         return noError;
      }

      /// <summary>
      /// Calls GlbEdit.RollInvestmentForward once per original-case group with that group's
      /// investment ids. An exception is not caught here; it reaches ProcessCase, which rolls back
      /// the case.
      /// </summary>
      private bool rollForwardChanged()
      {
         StringBuilder invIds;
         bool ok = true;
         cmd.CommandType = CommandType.StoredProcedure;
         cmd.CommandText = "GlbEdit.RollInvestmentForward";
         for (int i = 0; i < this.origCaseIds.Count; ++i)
         {
            this.cmd.Parameters.Clear();
            this.cmd.Parameters.AddWithValue("@inScenId", this.scenId);
            this.cmd.Parameters.AddWithValue("@inOrgCaseId", this.origCaseIds[i].origCaseId);
            this.cmd.Parameters.AddWithValue("@inOrgQualId", this.origCaseIds[i].origInvestQualId);
            this.cmd.Parameters.AddWithValue("@inNewQualId", this.origCaseIds[i].newInvestQualId);
            this.cmd.Parameters.AddWithValue("@inOwnershipQualId", this.origCaseIds[i].origOwnerQualId);
            invIds = this.buildInvestIds(this.origCaseIds[i]);
            this.cmd.Parameters.AddWithValue("@inInvestIds", invIds.ToString());

            this.cmd.ExecuteNonQuery();
         }

         return ok;
      }

      /// <summary>
      /// Joins the group's ids with ", ", for example 5, 9 and 12 become "5, 9, 12"; an empty group
      /// gives an empty string.
      /// </summary>
      private StringBuilder buildInvestIds(OrigCaseIds caseIds)
      {
        StringBuilder invList = new StringBuilder();

         for (int i = 0; i < caseIds.investmentIds.Count; ++i)
         {
            if (invList.Length > 0)
               invList.Append(", ");
            invList.Append(caseIds.investmentIds[i].ToString());
         }

         return invList;
      }
 
      /// <summary>
      /// Groups the rows whose qualifier differs from the current one by origCaseId. The first row
      /// of a group records the qualifier ids and its own index; later rows with the same
      /// origCaseId only add their CaseInvestmentId. invStruc is left pointing at the last row.
      /// </summary>
      private void fillChagedRollForward()
      {
         OrigCaseIds caseIds;
         int pos;
         for (int i = 0; i < investmentsList.Count; ++i)
         {
            this.invStruc = investmentsList[i];
            if (this.invStruc.CorpQualifierId != this.currentInvestQualId)
            {
               caseIds = new OrigCaseIds();
               caseIds.origCaseId = this.invStruc.origCaseId;
               // BinarySearch needs origCaseIds sorted, so new groups are inserted at the
               // position it returns.
               pos = this.origCaseIds.BinarySearch(caseIds);
               if (pos < 0)
               {
                  caseIds.investmentIds = new List<int>();
                  caseIds.investmentIds.Add(this.invStruc.CaseInvestmentId);
                  caseIds.newInvestQualId = this.currentInvestQualId;
                  caseIds.origInvestQualId = this.invStruc.CorpQualifierId;
                  caseIds.primaryIndex = i;

                  // ~pos turns BinarySearch's negative miss into the insertion index; for example,
                  // a result of -3 inserts at index 2.
                  origCaseIds.Insert(~pos, caseIds);
               }
               else
               {
                  origCaseIds[pos].investmentIds.Add(this.invStruc.CaseInvestmentId);
               }
            }
         }
      }

      /// <summary>
      /// Stops at the first failed delete and returns false, so ProcessCaseChange does not go on to
      /// reinsert the rows.
      /// </summary>
      private bool deleteOriginalInvestments()
      {
         bool ok = true;

         for (int i = 0; i < this.investmentsList.Count; i++)
         {
            if (!this.DeleteOrigCase(this.investmentsList[i]))
            {
               ok = false;
               break;
            }
         }

         return ok;
      }

      /// <summary>
      /// Whether the qualifier changed is judged from the first row only. With the same qualifier,
      /// all of the case's investments under it are deleted and the rows are reinserted. With a new
      /// qualifier nothing is deleted, so the old rows stay under the old qualifier, and the case
      /// is then switched to the new one. Rows marked caseDeleted are not reinserted, which is how
      /// deletions take effect.
      /// </summary>
      private bool ProcessNoCaseChange()
      {
         bool ok = true;
         bool qualifierChange = false;

         if (this.investmentsList.Count > 0)
         {
            if (this.investmentsList[0].CorpQualifierId != this.currentInvestQualId)
               qualifierChange = true;
         }
         else
            return ok;

         if (!qualifierChange)
            ok = this.DeleteCaseInvestments();

         if (ok)
         {
            for (int i = 0; i < investmentsList.Count; ++i)
            {
               this.invStruc = investmentsList[i];
               if ((this.invStruc.RecordStatus != (int)recordStatus.caseDeleted) &&
                     !this.InsertCaseInvestments(this.currentInvestQualId, this.invStruc.ownershipQid))
               {
                  ok = false;
                  break;
               }
            }
         }

         if (ok)
         {
            if (qualifierChange)
            {
               gridEditScenQualCl sceQual = new gridEditScenQualCl(cmd, conn);
               // invStruc is the last row visited by the loop above; every row has the same CaseId
               // because they were read for one case.
               sceQual.UpdateQualifiers(this.scenId, this.invStruc.CaseId, "Investments", this.currentInvestQualId);
            }
         }

         return ok;
      }

      /// <summary>
      /// Removes rows moved to a case outside the scenario. The --i after RemoveAt keeps the loop
      /// from skipping the row that shifts into index i.
      /// </summary>
      private void checkScenarioStatus()
      {
         gridEditScenQualCl sceQual = new gridEditScenQualCl(cmd, conn);
         for (int i=0; i < this.investmentsList.Count; ++i)
         {
            if (this.investmentsList[i].CaseId != this.investmentsList[i].origCaseId)
            {
               if (!sceQual.isScenarioMember(this.scenId, this.investmentsList[i].CaseId))
               {
                  this.errorList.AddError(this.investmentsList[i].CaseId, "The case entered is not a member of the current Scenario and cannot be edited.");
                  this.investmentsList.RemoveAt(i);
                  --i;
               }
            }
         }
      }

      /// <summary>
      /// Writes the link date first, because the investment refers to its id. An id of 0 or less
      /// counts as failure: -1 if nothing was read, -2 if the call threw. The two ifs cover
      /// complementary cases, so exactly one error path applies.
      /// </summary>
      private bool InsertCaseInvestments(int investQualId, int ownerQualId)
      {
         int linkDateId;
         bool InsertedCaseInvestments = true;

         linkDateId = this.InsertInvestmentLinkDate();
         if (linkDateId <= 0)
         {
            InsertedCaseInvestments = false;
            this.errorList.AddError(this.invStruc.CaseId, "Updating the link date for the case investment failed. The entire case will be ignored.");
         }
         if (linkDateId > 0)
         {
            InsertedCaseInvestments = this.InsertCaseInvestment(linkDateId, investQualId, ownerQualId);
            if (!InsertedCaseInvestments)
               this.errorList.AddError(this.invStruc.CaseId, "One or more of the investment updates failed. The entire case will be ignored.");
         }

         return InsertedCaseInvestments;
      }

      /// <summary>
      /// Passes -1 as CaseInvestmentId, so the row is always sent as new. Custom interest is used
      /// only when EnableCustInterest is "true" in any letter case; otherwise it is sent as 0.0 and
      /// disabled. The output parameter is added but not read.
      /// </summary>
      private bool InsertCaseInvestment(int linkDateId, int investQualId, int ownerQualId)
      {
         bool InsertedCaseInvestments = true;

         this.cmd.CommandType = CommandType.StoredProcedure;
         this.cmd.CommandText = "dbo.Upsert_CaseInvestment";
         this.cmd.Parameters.Clear();
         this.cmd.Parameters.AddWithValue("@inScenId", scenId);
         this.cmd.Parameters.AddWithValue("@inQualifierId", investQualId);
         this.cmd.Parameters.AddWithValue("@inCaseInvestmentId", -1);
         this.cmd.Parameters.AddWithValue("@inCaseCaseId", this.invStruc.CaseId);
         this.cmd.Parameters.AddWithValue("@inCorpQualifierId", ownerQualId);
         this.cmd.Parameters.AddWithValue("@inCorpLinkDateId", linkDateId);
         this.cmd.Parameters.AddWithValue("@inDepreciationCatId", this.invStruc.DepreciationCatId);
         this.cmd.Parameters.AddWithValue("@inLabel", this.invStruc.InvestmentName);
         this.cmd.Parameters.AddWithValue("@inEcoIndicators", this.invStruc.EcoIndicators);
         this.cmd.Parameters.AddWithValue("@inInService", this.invStruc.InService);
         this.cmd.Parameters.AddWithValue("@inInTangibleValue", this.invStruc.IntangibleAmount);
         this.cmd.Parameters.AddWithValue("@inTangibleValue", this.invStruc.TangibleAmount);
         if (this.invStruc.EnableCustInterest.ToLower() == "true")
         {
            this.cmd.Parameters.AddWithValue("@inCustomInterest", this.invStruc.CustomInterest);
            this.cmd.Parameters.AddWithValue("@inCustomInterestEnabled", true);
         }
         else
         {
            this.cmd.Parameters.AddWithValue("@inCustomInterest", 0.0);
            this.cmd.Parameters.AddWithValue("@inCustomInterestEnabled", false);
         }
         this.cmd.Parameters.AddWithValue("@inInvestmentMultiplier", this.invStruc.InvestmentMultiplier);
         this.parameters.AddOutputParameter();
         try
         {
            this.cmd.ExecuteNonQuery();
         }
         catch (Exception)
         {
            InsertedCaseInvestments = false;
         }

         return InsertedCaseInvestments;
      }

      /// <summary>
      /// Same call as gridInserts.InsertLinkDate, but the values come from invStruc and the date is
      /// passed as the string read from the grid.
      /// </summary>
      private int InsertInvestmentLinkDate()
      {
         int status;
         int linkDateId = -1;

         cmd.Parameters.Clear();
         cmd.Parameters.AddWithValue("@inCorpLinkDateId", -1);
         cmd.Parameters.AddWithValue("@inCaseCaseId", this.invStruc.ld_caseCaseId);
         cmd.Parameters.AddWithValue("@inLinkDate", this.invStruc.LinkDate);
         cmd.Parameters.AddWithValue("@inLinkTime", "00:00");
         cmd.Parameters.AddWithValue("@inLinkType", this.invStruc.ld_LinkType);
         cmd.Parameters.AddWithValue("@inOffset", this.invStruc.ld_Offset);
         cmd.Parameters.AddWithValue("@inCorpProductId", this.invStruc.ld_ProductId);
         cmd.Parameters.AddWithValue("@inLinkSegment", this.invStruc.ld_LinkSegment);
         cmd.Parameters.AddWithValue("@inCumVal", this.invStruc.ld_cumVal);
         cmd.Parameters.AddWithValue("@inTypeOf", 0);
         this.parameters.AddOutputParameter();
         // Index of the output parameter appended by AddOutputParameter just above.
         status = cmd.Parameters.Count - 1;

         cmd.CommandType = CommandType.StoredProcedure;
         cmd.CommandText = "Corp.Upsert_LinkDate";
         try
         {
            cmd.ExecuteNonQuery();
            linkDateId = (int)cmd.Parameters[status].Value;
         }
         catch (Exception)
         {
            linkDateId = -2;
         }

         return linkDateId;
      }

      /// <summary>
      /// Deletes every investment of the case under the first row's qualifier, which
      /// ProcessNoCaseChange has already checked matches the current one. It also moves invStruc to
      /// the first row.
      /// </summary>
      private bool DeleteCaseInvestments()
      {
         bool reply = true;

         cmd.Parameters.Clear();
         cmd.CommandType = CommandType.Text;
         cmd.CommandText = "delete from Cases.Investment\r\n" +
                           "          where CaseCaseId = @inCaseId and \r\n" +
                           "                CorpQualifierId = @inQualId; ";

         this.invStruc = this.investmentsList[0];
         this.parameters.AddCaseIdParam(this.invStruc.CaseId);
         this.parameters.AddQualiferIdParam(this.invStruc.CorpQualifierId);
         try
         {
            cmd.ExecuteNonQuery();
         }
         catch (Exception)
         {
            errorList.AddError(this.invStruc.CaseId, "Deleting the old Investments for the case failed, the entire case will be ignored.");
            reply = false;
         }

         return reply;
      }

      /// <summary>
      /// Deletes by CaseInvestmentId, which is the row's original investment before it was moved to
      /// another case.
      /// </summary>
      private bool DeleteOrigCase(investmentStruc struc)
      {
         bool reply = true;
         this.cmd.Parameters.Clear();
         this.cmd.CommandType = CommandType.Text;
         this.cmd.CommandText = "delete from Cases.Investment \r\n" +
                                "          where CaseinvestmentId = @inCaseInvestment; ";
         this.cmd.Parameters.AddWithValue("@inCaseInvestment", struc.CaseInvestmentId);

         try
         {
            this.cmd.ExecuteNonQuery();
         }
         catch (Exception)
         {
            reply = false;
            this.errorList.AddError(this.invStruc.CaseId, "Unable to delete the Original Investment for the case.");
         }

         return reply;
      }

      /// <summary>
      /// Runs for every case the loop reads, including cases rejected by validation or rolled back,
      /// so those rows leave the grid table too. It opens its own connection outside the case
      /// transaction.
      /// </summary>
      private bool DeleteCase()
      {
         bool ok = true;
         this.cmd.Parameters.Clear();
         this.cmd.CommandType = CommandType.Text;
         this.cmd.CommandText = ("delete from #tableName#\r\n" +
                                 "          where [Case Id] = @inCaseId;").Replace("#tableName#", this.tableName);
         this.parameters.AddCaseIdParam(this.invStruc.CaseId);
         try
         {
            this.conn.Open();
            this.cmd.ExecuteNonQuery();
         }
         catch (Exception)
         {
            this.errorList.AddError(this.invStruc.CaseId, "Removing the processed case from the edit table failed. The process cannot continue.");
            ok = false;
         }
         finally
         {
            if (this.conn.State != ConnectionState.Closed)
            {
               conn.Close();
            }
         }

         return ok;
      }

      /// <summary>
      /// The checks run in order and stop at the first failure, so validCaseandQualId, which
      /// removes rows and fills in ids, runs only for cases with edits and valid inputs.
      /// </summary>
      public bool caseForUpdate()
      {
         bool forUpdate = true;
         forUpdate = this.CasehasEdits();

         if (forUpdate)
            forUpdate = this.validInputs();

         if (forUpdate)
            forUpdate = this.validCaseandQualId();

         return forUpdate;
      }

      /// <summary>
      /// False for an empty list, so a case with no rows is never processed.
      /// </summary>
      private bool CasehasEdits()
      {
         bool edits = false;

         for (int i = 0; i < investmentsList.Count; ++i)
         {
            if (investmentsList[i].RecordStatus != (int)recordStatus.noCaseEdits)
            {
               edits = true;
               break;
            }
         }

         return edits;
      }

      /// <summary>
      /// Drops rows with no valid case id, then handles rows with no qualifier as new rows. Each
      /// must be a scenario member; it gets an ownership qualifier if it lacks one and takes the
      /// current investments qualifier. The result reflects the last such row, and is true if there
      /// is none.
      /// </summary>
      private bool validCaseandQualId()
      {
         bool ok = true;
         gridEditScenQualCl sceQual = new gridEditScenQualCl(cmd, conn);
         findQualifierIds findQual = new findQualifierIds();

         // Iterates backwards so RemoveAt does not shift rows that have not been visited yet.
         for (int i = investmentsList.Count-1; i >= 0; i--)
         {
            if (investmentsList[i].CaseId <= 0)
            {
               this.errorList.AddError(investmentsList[i].CaseId, "The Case Id is not valid and will not be processed.");
               investmentsList.RemoveAt(i);
            }
         }

         for (int i = 0; i < investmentsList.Count; ++i)
         {
            if (this.investmentsList[i].CorpQualifierId <= 0)
            {
               if (!sceQual.isScenarioMember(this.scenId, this.investmentsList[i].CaseId))
               {
                  this.errorList.AddError(this.investmentsList[i].CaseId, "The Case is not a member of the current scenario and will not be processed.");
                  this.investmentsList.RemoveAt(i);
                  --i;
               }
               else
               {
                  if (this.investmentsList[i].ownershipQid <= 0)
                  {
                     // Assigning through investmentsList[i] changes the stored row, which later
                     // steps read.
                     this.investmentsList[i].ownershipQid = findQual.findCurrentOwnershipQualifier(this.cmd, this.conn, this.scenId, this.investmentsList[i].CaseId);
                  }
                  if (this.currentInvestQualId > 0)
                  {
                     this.investmentsList[i].CorpQualifierId = this.currentInvestQualId;
                     ok = true;
                  }
                  else
                     ok = false;
               }
            }
         }

         return ok;
      }

      /// <summary>
      /// True if any row, whatever its record status, is marked as linked.
      /// </summary>
      private bool CaseIsLinked()
      {
        bool indcrementalChild = false;
        for (int i = 0; i < investmentsList.Count; ++i)
         {
            if (investmentsList[i].IsLinked == (int)trueFalseCheck.CheckValue)
            {
               indcrementalChild = true;
            }
         }

         return indcrementalChild;
      }

      /// <summary>
      /// Checks only rows that are neither deleted nor unedited, and collects every problem before
      /// returning, so all errors for the case are reported together. Positions in the messages are
      /// one-based. A linked row rejects the whole case.
      /// </summary>
      private bool validInputs()
      {
         int pos;
         InvestCategory category = new InvestCategory();
         bool inPutsAreGood = true;

         for (int i = 0; i < investmentsList.Count; ++i)
         {
            if (investmentsList[i].RecordStatus != (int)recordStatus.caseDeleted &&
                investmentsList[i].RecordStatus != (int)recordStatus.noCaseEdits)
            {
               if (investmentsList[i].InvestmentName == null || investmentsList[i].InvestmentName == string.Empty)
               {
                  errorList.AddError(investmentsList[i].CaseId, "The investment name, at position " + (i + 1).ToString() + ", cannot be blank. The edits for this case will be ignored");
                  inPutsAreGood = false;
               }
            }
         }

         for (int i = 0; i < investmentsList.Count; i++)
         {
            if (investmentsList[i].RecordStatus != (int)recordStatus.caseDeleted &&
                investmentsList[i].RecordStatus != (int)recordStatus.noCaseEdits)
            {
               if (investmentsList[i].InvestmentCategory == null || investmentsList[i].InvestmentCategory == string.Empty)
               {
                  errorList.AddError(investmentsList[i].CaseId, "The investment category, at position " + (i + 1).ToString() + ", cannot be blank. The edits for this case will be ignored");
                  inPutsAreGood = false;
               }
               else
               {
                  category.label = investmentsList[i].InvestmentCategory;
                  // BinarySearch over categoryList, which LoadCategories fills in Label order; a
                  // hit also sets the row's DepreciationCatId from the category.
                  pos = this.categoryList.BinarySearch(category);
                  if (pos >= 0)
                  {
                     investmentsList[i].DepreciationCatId = this.categoryList[pos].CatId;
                  }
                  else
                  {
                     errorList.AddError(investmentsList[i].CaseId, "The investment category entered, " + investmentsList[i].InvestmentCategory + ", is not valid. The edits for this case will be ignored");
                     inPutsAreGood = false;
                  }
               }
            }
         }

         for (int i = 0; i < investmentsList.Count; ++i)
         {
            if (investmentsList[i].RecordStatus != (int)recordStatus.caseDeleted &&
                investmentsList[i].RecordStatus != (int)recordStatus.noCaseEdits &&
                investmentsList[i].ld_Invalid == (int)trueFalseCheck.CheckValue)
            {
               errorList.AddError(investmentsList[i].CaseId, "The Link Date entered, " + investmentsList[i].LinkDateStr + ", is not valid. The edits for this case will be ignored");
               inPutsAreGood = false;
            }
         }

         if (this.CaseIsLinked())
         {
            this.errorList.AddError(this.investmentsList[0].CaseId, "The Case cannot be edited because it is an incremental child case and is linked by Investments. The edits for this case will be ignored");
            inPutsAreGood = false;
         }

         return inPutsAreGood;
      }

      /// <summary>
      /// Reloads the categories on each call. On failure it logs an error under case id 0 and
      /// returns false, and ProcessTable then does nothing further.
      /// </summary>
      private bool LoadCategories()
      {
         bool ok = true;

         this.cmd.Parameters.Clear();
         this.cmd.Parameters.AddWithValue("@dummy", 0);
         this.cmd.CommandType = CommandType.Text;
         this.cmd.CommandText = "select ic.InvestmentCatId, ic.Label\r\n" +
                                "          from corp.InvestmentCat ic\r\n" +
                                "          order by ic.Label";

         if (this.categoryList == null)
            this.categoryList = new List<InvestCategory>();
         else
            this.categoryList.Clear();

         try
         {
            this.conn.Open();
            this.reader.reader = this.cmd.ExecuteReader();
            while (this.reader.Read())
            {
               InvestCategory category = new InvestCategory();
               category.CatId = this.reader.GetInt32(0);
               category.label = this.reader.GetString(1).Trim();
               this.categoryList.Add(category);
            }
         }
         catch (Exception)
         {
            ok = false;
            errorList.AddError(0, "Unable to load the list of investment categories.  Update process will not be completed.");
         }
         finally
         {
            if (this.conn.State != ConnectionState.Closed)
               this.conn.Close();
         }

         return ok;
      }
   }
}
