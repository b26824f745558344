/*
 * Loads one case from the database into this object's child collections and writes them back, all
 * through the single shared phdAdo connection and command, serialised by lockObj. Both getCase
 * overloads reset the case id, call setupCaseRead to clear state and record the new id, and then
 * call LoadCase. LoadCase opens the connection if needed and runs actualCaseLoad, where one stored
 * procedure reader feeds readCase, readCaseScenario and readChildTables in that order. setCase
 * writes the case row and then each child table in a fixed sequence, inside a transaction it
 * starts only when no connection is open, and afterwards refreshes projections and products.
 * makeObjects must run first, because it builds the child objects, wait handles, lock object and
 * event listeners that every other method uses.
 */
using System;
using System.Linq;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
	public partial class CurrentCaseClass
	{
		#region Save methods
		public void setCase()
		{
			// Set only when this call opened the connection and began the transaction. Only in
			// that case does the finally block end the transaction, close the connection and
			// refresh the products, so an outer caller's transaction is left for that caller to
			// end.
			bool cOpened = false;

			if (readWrite == false)
				return;

			// Saves, loads and the product stream query share one phdAdo parameter list and
			// connection, so they all take this lock.
			lock (lockObj)
			{
				try
				{
					//determines if there is a transaction already in 
					// process.  If there is it will not start it's own
					if (phdAdo.State != ConnectionState.Open)
					{
						phdAdo.openConnection();
						phdAdo.BeginTransaction();
						cOpened = true;
					}

					// The case row is written before every child table; its returned copy is not
					// used here.
					writeCase();

					WriteCaseProperties();
					// SaveCases is handed the same phdAdo, so it runs on the connection opened
					// above.
					TableIdCl.SaveCases(phdAdo);

					writeCaseIdCodes();
					writeCaseScenario();
					writeCaseInvestment(InvestmentQualWd);
					writeCaseOwnership();
					writeCaseNotes();
					caseGravity.setGravity();
					writeMonthlyProduction();
					writeDailyProduction();
					caseVolumetrics.writeCaseVolumetrics();
					writeWellBoreCompletions();
					writeTestHistory();
					// makeObjects builds caseProductStreamList but not caseProductStreamCl, so the
					// class is created here on the shared connection before the product stream
					// write.
					if (caseProductStreamCl == null)
						caseProductStreamCl = new CaseProductStreamCl(phdAdo);
					writeCaseProductStream();
					writeCaseProjections();
                    Graph.setGraphFromCase(phdAdo);		
					
					// Cutoffs and both multiplier sets are written only while their objects are
					// not null. The two multiplier writes pass the same table type with different
					// upsert procedures.
					if (CaseCuttoffsCl != null)
						CaseCuttoffsCl.writeCutoffs();
					if (volMultiplier != null)
						volMultiplier.writeMultipliers("cases.upsert_volumeMultipliers", "cases.VolumeMultiplierType", "Unable to save Volume Multipliers.");
					if (multiplier != null)
						multiplier.writeMultipliers("cases.upsert_CaseMultipliers", "cases.VolumeMultiplierType", "Unable to save Case Multipliers.");

					bool fiscalPrimaryClearPending = clearFiscalModelsPrimary;
					// Fiscal model links are rewritten from the tree only when they are not
					// incremental. This consumes the clearFiscalModelsPrimary request; the copy kept
					// above still stops the static variables write below on this save.
					if (FiscalModelsIsIncremental == false)
					{
						FiscalModelsClass.FiscalModelsClassInstance.SetCaseLinksFromTree(phdAdo, clearFiscalModelsPrimary, caseOverRides, fiscalModelsQualId);
						clearFiscalModelsPrimary = false;
					}
					
					WriteCaseoverrides();
					writeCaseReferenceLines();

					// Static variables are written only when no fiscal model primary clear was
					// pending before the fiscal model step. The flag is then reset so it never carries into the
					// next save.
					if (fiscalPrimaryClearPending == false)
						MCTStaticVariablesClass.MCTStaticVariablesClassInstance.setAll(phdAdo);
					clearFiscalModelsPrimary = false;

					// Graph comments are written only when their work list has been edited.
					if (graphComments.WorkList.ListDirty)
						graphComments.setAll();
				}
				catch (PhdDuplicateException)
				{
					// The transaction is flagged as failed before the finally block ends it, and
					// the exception is rethrown unchanged so callers can still catch this type.
					phdAdo.TransactionError = true;
					throw;
				}

				catch (Exception exc)
				{
					phdAdo.TransactionError = true;
					// A message containing this text is rethrown with the same text but without
					// the inner exception; every other failure is wrapped under a general message
					// with the original kept as the inner exception.
					if(exc.Message.Contains("1477"))
						throw new Exception(exc.Message);
					else
						throw new Exception("Save for the Case failed.", exc);
					
				}
				finally
				{
					if (cOpened == true)  //the transaction that was started here need to be commited
					{
						// The transaction is ended and the connection closed only while it is
						// still open, and graph titles are updated only on that path.
						if (phdAdo.State == ConnectionState.Open)
						{
							phdAdo.EndTransaction();
							phdAdo.closeConnection();
							Graph.updateTitleValues();
						}
						// When a disk read is flagged, projections for qualifier 0 are read again
						// and products are refreshed. Otherwise, if projections changed during the
						// save, forecast products are rebuilt from memory. Both branches reset
						// ProjectionsUpdated.
						if (diskReadNeeded == true)
						{
							//need to re-read from the database
							CaseProjections.Clear();
							readCaseProjectionQualifier(0);
							forecastProducts.refreshProductsFromMemory(this);
							TableIdCl.ProjectionsUpdated = false;
						}
						else if (TableIdCl.ProjectionsUpdated == true)
						{
							forecastProducts.readProductsFromMemory(this, false);
							TableIdCl.ProjectionsUpdated = false;
						}
					}
					// These two steps run on every exit, whether or not this call opened the
					// connection, so diskReadNeeded is cleared even when the refresh above was
					// skipped.
					resetQualifiers(currentUser.ScenarioId);
					diskReadNeeded = false;
				}
			}
		}

		/// <summary>
		/// This method copies an existing has data qualifier into the primary qualifier in the database.  
		/// Note that this method does NOT set the qualifier id in the current user class.
		/// </summary>
		/// <returns></returns>
		public String CopyForecastHasDataQualifierToPrimary()
		{
			// A read-only instance makes no database call and returns an empty label.
			if (readWrite == false)
				return String.Empty;

			String label = String.Empty;
			phdAdo.clearParameters();

			phdAdo.AddInputParameter("inCaseId", CaseCaseId);

			phdAdo.AddInputParameter("inScenId", currentUser.ScenarioId);

			phdAdo.AddOutputParameter<string>("outQualifierLabel", 60);

			phdAdo.CmdText = "Cases.SetPrimaryQualiferByCaseId";

			phdAdo.CmdType = CommandType.StoredProcedure;
			try
			{
				phdAdo.openConnection();
				// The argument 2 matches the zero-based position of outQualifierLabel among the
				// three parameters added above.
				label = phdAdo.ExecuteNonQueryOut(2);
			}
			catch (Exception exc)
			{
				throw new Exception("Could not copy the forecast has data qualifier to the primary qualifier.", exc);
			}
			finally
			{
				// The connection is closed on success and on failure.
				if (phdAdo.State != ConnectionState.Closed)
					phdAdo.closeConnection();
			}

			// Surrounding whitespace is removed from the label the procedure returned.
			return label.Trim();
		}

        public void refreshInflation(int qualId = 0)
        {
            // This uses the user's current case id, not CaseCaseId; qualId defaults to 0.
            CaseInvestment.refreshInflation(currentUser.CurrentCaseId, qualId);
        }

		#endregion

		#region getCase
		/// <summary>
		/// The result is readWrite, which reports whether the instance can write, not whether a
		/// load took place.
		/// </summary>
		public bool getCase(bool cancelPressed = false)
		{
			Stopwatch read = new Stopwatch();
			Trace.WriteLine("get case called " + Thread.CurrentThread.ManagedThreadId.ToString());
			read.Start();

			// Because the id is set to -1 before setupCaseRead, its same-case check cannot match a
			// positive id. A positive id therefore always goes on to Clear and a full load.
			CaseCaseId = -1;

			// This check runs after the reset, so a failed call leaves CaseCaseId at -1.
			if (currentUser.CurrentCaseId <= 0)
				throw new Exception("Attempt to read a case without setting the Current User Case ID.");

            OriginalCaseId = -1;

            lock (lockObj)
            {
                if (!setupCaseRead(currentUser.CurrentCaseId))
                    return readWrite;

                LoadCase();
            }

			read.Stop();

			return readWrite;
		}

		/// <summary>
		/// The parameter hides the field, so this.CaseCaseId refers to the field. Unlike the other
		/// overload, this one does not reject non-positive ids before the read.
		/// </summary>
		public bool getCase(Int32 CaseCaseId, bool cancelPressed = false)
		{
			Trace.WriteLine("get case called case id," + CaseCaseId.ToString() + " thread id " + Thread.CurrentThread.ManagedThreadId.ToString());
			Stopwatch read = new Stopwatch();
			read.Start();
			
			this.CaseCaseId = -1;

            OriginalCaseId = -1;


            lock (lockObj)
            {
                if (!setupCaseRead(CaseCaseId))
                    return readWrite;

                LoadCase();
            }

            read.Stop();

			return readWrite;
		}

		/// <summary>
		/// The lock is reentrant, so taking it again while getCase holds it on the same thread does
		/// not block.
		/// </summary>
		private void LoadCase()
		{
			bool cOpened = false;

            lock (lockObj)
            {
                UpdateGuidList.readGuids();
                try
                {
                    // The connection is opened only if it is not already open, and the finally
                    // block closes it only in that case.
                    if (phdAdo.State != ConnectionState.Open)
                    {
                        phdAdo.openConnection();
                        cOpened = true;
                    }

                    readStaticLists();

                    actualCaseLoad();


                    adjustCaseName();
                }
                catch (Exception exc)
                {
                    throw new Exception("Failed to load the requested case.", exc);
                }
                finally
                {
                    if ((cOpened == true) && phdAdo.State != ConnectionState.Closed)
                    {
                        phdAdo.closeConnection();
                        cOpened = false;
                    }
                }
            }
		}

		/// <summary>
		/// Adjusts the case name if the case is an increment.
		/// </summary>
		private void adjustCaseName()
		{
			// Row 0 is read, its name is extended using OrigCaseId, and the row is stored back at
			// index 0. The store-back is what updates the list when the element type is a value
			// type. Row 0 always exists here, because an empty read ends in an exception before
			// this runs.
			CaseCasesStruc struc = CaseGenInfo.WorkList[0];
			IncrCaseNames.readIncrName(struc.OrigCaseId);
			struc.nameWithExtension = IncrCaseNames.updateCaseName(struc.nameWithExtension, struc.OrigCaseId);
			CaseGenInfo.WorkList[0] = struc;
		}
		
		private void CheckInvestmentIncremental()
		{
			// Investments count as incremental only when the case is incremental and the procedure
			// returns another case id. For example, with case 10, a result of 7 sets the flag and
			// a result of 10 leaves it false.
			CaseInvestment.IsIncremental = false;
			if (CaseGenInfo.WorkList[0].isIncremental == false)
				return;

			if (CheckIncrementalStatus("Investments") != CaseCaseId)
				CaseInvestment.IsIncremental = true;
		}
		
		private Int32 CheckIncrementalStatus(string incrType)
		{
			Int32 incrId = 0;

			phdAdo.clearParameters();
			phdAdo.AddInputParameter("inScenId", currentUser.ScenarioId);
			phdAdo.AddInputParameter("inCaseId", CaseCaseId);
			phdAdo.AddInputParameter("inPropertyType", incrType);
			phdAdo.AddOutputParameter<int>("replaceCaseId");

			try
			{
				// The 3 matches the zero-based position of replaceCaseId among the four parameters
				// added above.
				incrId = phdAdo.ExecuteNonQueryOut("dbo.CheckIncrCase", CommandType.StoredProcedure, 3);
			}
			catch (Exception exc)
			{
				throw new Exception("Cannot determine " + incrType + " Incremental status of this case.", exc);
			}

			return incrId;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Builds every child object on the shared phdAdo and sets the Load flags that control what
		/// readChildTables reads. Wellbore completions start switched off and most other parts
		/// start switched on.
		/// </summary>
		private void makeObjects(string dalLabel = "", bool fromGe = false)
		{
			fromGlobalEditor = fromGe;
			wellboreCompletions = WellboreCompletionClass.WellboreCompletionClassInstance;
			LoadWellboreCompletions = false;

			CaseGenInfo = CaseCasesClass.CaseCasesClassInstance;
			CaseGenInfo.AddEventsOff = true;
			CaseGenInfo.ChangeEventsOff = true;
			CaseGenInfo.DeleteEventsOff = true;
			caseGravity = new CaseGravityCl(phdAdo);
			conventionUnitsList = new phdBaseListCl<CorpConventionUnitStruc>();
			CaseIdCodes = new CaseIdCodesCl(phdAdo);
			LoadIdCodes = true;
			CaseScenario = CaseScenarioClass.CaseScenarioClassInstance;
			CaseInvestment = new CaseInvestments(phdAdo);
			LoadInvestments = true;
			caseOwnership = new CaseOwnership(phdAdo);
			LoadOwnership = true;
			caseNotes = new CaseNotes(phdAdo);
			LoadNotes = true;
			// With CaseOnly false, actualCaseLoad reads the child tables as well as the case row.
			CaseOnly = false;
			CaseMonthly = new CaseMonthlyProduction();
			CaseDaily = new CaseDailyProduction();
			LoadVolumetrics = true;
			caseVolumetrics = new CaseVolumetrics(phdAdo);
			CaseZones = new CaseZonesCl(phdAdo);
			LoadCaseProductStreams = true;
			caseProductStreamList = new CaseProductStreamListCl();
			graphProductInfoClass = GraphProductInfoClass.GraphProductInfoClassInstance;
			// CaseTest receives whatever CaseCaseId holds when this runs.
			CaseTest = new CaseTestHistory(CaseCaseId);
			Graph = CurrentGraphClass.CurrentGraphClassInstance;
			Graph.LoadGraphs = true;

			caseProjections = new phdBaseListCl<CaseProjectionQualifierStruc>();
			LoadProjections = true;

			modelProjections = new phdBaseListCl<ModelProjectionStruc>();
			prodDisplay = new CorpProductDisplayCl(phdAdo);
			connStr = phdSqlDalCl.getPhdSqlDalConnection(dalLabel);
			processId = Process.GetCurrentProcess().Id;

			// Named wait handles carry the process id, and the delay handle also carries dalLabel.
			// Separate processes and DAL labels therefore get distinct handles, which other code
			// can open by the same name. The global editor creates neither the handles, the case
			// lock nor the worker.
			if (fromGlobalEditor == false)
			{
				CreateBackgroundWorker();   
				caseRWLockDelay = new EventWaitHandle(false, EventResetMode.ManualReset, evLabel + processId.ToString() + dalLabel);
				caseRWLockPause = new EventWaitHandle(false, EventResetMode.ManualReset, evLabel + processId.ToString() + "pause" + dalLabel);
				caseRWLockPause.Reset();
				caseLockCl = new CaseLockCl(CaseCaseId, processId, evLabel + processId.ToString());                
			}

			caseCashTemplates = new CaseCashTemplateCl(phdAdo);

			graphComments = GraphCommentClass.GraphCommentClassInstance;
			LoadGraphComments = true;
			CaseCuttoffsCl = new CaseCutoffsClass(phdAdo);
			LoadCutoffs = true;
			volMultiplier = new volumeMultiplier(phdAdo);
			LoadMultipliers = true;

			multiplier = new caseMultiplier(phdAdo);

			if (fromGlobalEditor == false)
			{
				bgWorker.RunWorkerAsync(bgWorker);
			}
            lockObj = new object();

            // Both scenario events route to UpdateListDirty through the same handler.
            scnChanged += UpdateListDirty;
			evMgr.addEventListner("CaseScenarioUpdated", scnChanged);
			evMgr.addEventListner("CaseScenarioListChanged", scnChanged);
			// Records the thread that built the instance.
			CreatedThreadId = Thread.CurrentThread.ManagedThreadId;

			phdSqlDalCl.GetDefaultConnStr();
			incrmentalProperties = new CaseIncrProperties();
			caseProducts = new CaseProductsCl();
			caseOverRides = new CaseOverStaticVarClass(phdAdo);

			LoadRibbonProducts = true;
			ribbonProducts = new RibbonProducts();

            LoadForecastProducts = true;
            forecastProducts = new ForecastProducts();

			referenceLines = new CaseReferenceLines(PhdAdo);
		}
		#endregion

		#region get Methods
		private bool readCase()
		{
			CorpCurrencyClass corpCurrencyCl = CorpCurrencyClass.CorpCurrencyClassInstance;
			CorpCurrencyStruc corpCurrencyStruc = new CorpCurrencyStruc();
			bool success_ = true;

			// CaseGenInfo reads the case row from the reader that actualCaseLoad opened.
			CaseGenInfo.readRows(phdAdo);

			if (CaseGenInfo.Count > 0)
			{
				corpCurrencyStruc.CorpCurrencyId = CaseGenInfo.WorkList[0].CorpCurrencyId;
				corpCurrencyStruc = corpCurrencyCl.getSymbolPrefix(corpCurrencyStruc);
				// A non-positive currency id back from the lookup leaves both the symbol and the
				// prefix empty.
				if (corpCurrencyStruc.CorpCurrencyId > 0)
				{
					CurrencySymbol = corpCurrencyStruc.Symbol;
					CurrencyPrefix = corpCurrencyStruc.Prefix;
				}
				else
				{
					CurrencySymbol = String.Empty;
					CurrencyPrefix = String.Empty;
				}
			}
			else
			{
				// With no case row, the reader is closed and CheckForDeleted is called. That
				// method always throws, so false never actually reaches the caller.
				phdAdo.CloseReader();
				success_ = false;

				CheckForDeleted(CaseCaseId);
			}

			// Clearing the dirty flag means writeCase returns the freshly read row without writing
			// it back.
			CaseGenInfo.WorkList.ListDirty = false;

			return success_;
		}

		internal void CheckForDeleted(Int32 caseId)
		{
			int errorNumber = 0;
			phdAdo.clearParameters();
			try
			{
				// The procedure's result is taken as an error code: 1 means deleted, 2 means the
				// case is not in the scenario, 3 means the scenario is not in the project, and any
				// other value gives a general message. Every branch sets a non-empty message, so
				// this block always throws.
				PhdAdo.AddReturnValue("retv", errorNumber);
				PhdAdo.AddInputParameter("inProjectId", 1);
				PhdAdo.AddInputParameter("inScenarioId", currentUser.ScenarioId);
				PhdAdo.AddInputParameter("inCaseId", caseId);
				errorNumber = phdAdo.callScalar<Int32>("CaseLoadFailed");

				String exMsg;

				switch (errorNumber)
				{	
                    case 1:
						exMsg = String.Format("The requested Case: {0} has been marked as deleted and cannot be loaded.", caseId);
						break;
                    case 2:
						exMsg = String.Format("The requested Case: {0} does not exist in the current Scenario: {1} and cannot be loaded.", caseId, currentUser.ScenarioId);
						break;
                    case 3:
						exMsg = String.Format("The requested Scenario: {0} does not exist in the current Project and cannot be loaded.", currentUser.ScenarioId);
						break;
					default:
						exMsg = String.Format("Unable to load the requested case. (Scenario:{0} - Case:{1})", currentUser.ScenarioId, caseId);
						break;
				}

				if (exMsg != String.Empty)
					throw new Exception(exMsg);
			}
			catch (System.Exception exc)
			{
				// Every failure, including the specific message thrown above, is wrapped here, so
				// that message ends up as the inner exception.
				throw new Exception(String.Format("Unable to read the requested case. (Scenario:{0} - Case:{1})", currentUser.ScenarioId, caseId), exc);
			}
			finally
			{
				// The reader is closed whether or not the lookup failed.
				phdAdo.CloseReader();
			}
		}

		/// <summary>
		/// Runs its reads in a fixed order on the shared phdAdo, closing the reader between groups
		/// of steps. Parts whose Load flag is false are skipped.
		/// </summary>
		private void readChildTables()
		{
			readCaseIdCodes();
			readCaseInvestments();
			readCaseOwnership();
			readCaseNotes();
			caseGravity.getGravity(CaseCaseId);
			ReadGraphComments();
			phdAdo.CloseReader();
			if (LoadCutoffs == true)
				CaseCuttoffsCl.readCaseCutoffs();
			Graph.readGraph(phdAdo);
			phdAdo.CloseReader();
			if (LoadCaseProductStreams == true)
			{
				readCaseProductStream();
				phdAdo.CloseReader();
			}
			readCaseProjectionQualifier(0);
			if (modelProjections != null && modelProjections.Count > 0)
				modelProjections.Sort();

			// These steps need the case row, since readTestProducts takes the convention id from
			// row 0.
			if (CaseGenInfo.Count > 0)
			{
				fillConventionUnitList();
				phdAdo.CloseReader();
				ReadPhaseConfig(0);
				caseProducts.readCaseProducts(currentUser.ScenarioId, CaseCaseId);
				readTestProducts(CaseGenInfo.WorkList[0].CorpConventionId);
				phdAdo.CloseReader();
				LoadCaseProperties();
				phdAdo.CloseReader();
				caseCashTemplates.CaseLoadCaseTemplates(phdAdo);
				if (LoadRibbonProducts == true)
					ribbonProducts.LoadProducts(CaseCaseId, phdAdo);
				if (LoadForecastProducts == true)
					forecastProducts.readProductsFromMemory(this, false);
				referenceLines.readReferenceLines();
                CaseInvestment.readInflation(CaseCaseId);
			}
		}

		public void copyGraphQualifier(int ScenId, int qualId, int caseId)
		{
			int caseproductId, casestreamId;
			// Both branches load the projections of qualId and mark the first one inserted under
			// the user's projection qualifier with Insert status. When the primary is not empty,
			// existing projections are first marked deleted and the first row's id is also reset
			// to -1. Either way caseProjections must hold at least one row.
			if (isPrimaryEmpty(caseId, out caseproductId, out casestreamId) == true)
			{
				readCaseProjectionQualifier(qualId);
				markProjectionsInserted(caseId, qualId, caseProjections[0], caseProjections[0].CaseProjectionQualifierId, true);
				CaseProjectionQualifierStruc struc = caseProjections[0];
				struc.CorpQualifierId = currentUser.ProjectionQualifierId;
				struc.Status = Common.RecordStatus.Insert;
				caseProjections[0] = struc;
			}
			else
			{
				markProjectionsDeleted(qualId);
				readCaseProjectionQualifier(qualId);
				markProjectionsInserted(caseId, qualId, caseProjections[0], caseProjections[0].CaseProjectionQualifierId, true);
				CaseProjectionQualifierStruc struc = caseProjections[0];
				struc.CaseProjectionQualifierId = -1;
				struc.CorpQualifierId = currentUser.ProjectionQualifierId;
				struc.Status = Common.RecordStatus.Insert;
				caseProjections[0] = struc;
			}
			// Phase config, case products, ribbon products and forecast products are then reloaded
			// for the same qualifier, and the copy is recorded in projectionsWereCopied.
			ReadPhaseConfig(qualId);
            caseProducts.readCaseProductsByQualifier(ScenId, qualId, caseId);
            ribbonProducts.LoadProducts(caseId, phdAdo, qualId);
            forecastProducts.readProductsFromMemory(this, true);
			projectionsWereCopied = true;
		}

		public ForecastProduct FindForecastProduct(RibbonProduct struc)
		{
			ForecastProduct astruc;
			// Without forecastProducts, an empty new product is returned rather than null.
			if (forecastProducts != null)
				astruc = forecastProducts.FindForecastProduct(struc);
			else
			{
				astruc = new ForecastProduct();
			}

			return astruc;
		}

		public Int32 FindForecastProduct(Int32 productId, Int32 lookupId = 0)
		{
			Int32 index = -1;
			// Without forecastProducts, the result stays -1, meaning not found.
			if (forecastProducts != null)
				index = forecastProducts.FindForecastProduct(productId, lookupId);
			return index;
		}

		#endregion

		#region Update Methods

		#region setup read
		private bool setupCaseRead(Int32 CaseCaseId)
		{
			bool setSuccessful_ = true;
            // The scenario id is taken from the user only once, while it is still 0.
            if(currentScenarioId == 0)
                currentScenarioId = currentUser.ScenarioId;
            if (this.CaseCaseId == CaseCaseId && AnyDirty() == false)  // added for the instance that the Global Editor has closed
				return false;

			// Clear runs before the new id is stored, and the user's current case id is kept in
			// step with it.
			Clear();
			this.CaseCaseId = CaseCaseId;
			if(currentUser.CurrentCaseId != CaseCaseId)
				currentUser.CurrentCaseId = CaseCaseId;
			// This check comes after Clear, so a missing user id leaves the instance emptied.
			if(currentUser.CurrentUserId <= 0)
				throw new Exception("Current User Id is not set, the CurrentCaseClass requires a valid user ID.");
			resetQualifiers(currentUser.ScenarioId); // from the scenario we can determine all of the fallback qualifiers
			return setSuccessful_;
		}
		#endregion

		#region actual Load
		private void actualCaseLoad()
		{
			bool cOpened = false;
			try
			{
				if (phdAdo.State != ConnectionState.Open)
				{
					phdAdo.openConnection();
					cOpened = true;
				}

				// Incremental properties are read on their own reader, which is closed before the
				// main load procedure is set up.
				incrmentalProperties.ReadIncrProperties(phdAdo, currentUser.ScenarioId, CaseCaseId);
				phdAdo.CloseReader();
				addParameters();
				phdAdo.CmdText = "dbo.Load_CurrentCaseData";
				phdAdo.CmdType = CommandType.StoredProcedure;
				phdAdo.ExecuteReader();

				// The reader opened above is left on phdAdo for readCase, readCaseScenario and
				// readChildTables, which consume it in that order.
				if (readCase() == true)
				{
					//set the original Case Id
					CaseCasesStruc struc = CaseGenInfo.WorkList[0];
					// OrigCaseId starts as the loaded id; adjustCaseName later reads it to find an
					// increment name.
					struc.OrigCaseId = CaseCaseId;
					CaseGenInfo.WorkList[0] = struc;

					readCaseScenario();

					if (CaseOnly == false)
					{
						readChildTables();

						if (LoadWellboreCompletions == true)
							wellboreCompletions.GetByCase(CaseCaseId);
					}
					phdAdo.CloseReader();
					// The case is locked only after a case row has been found and read.
					LockCase();
				}
			}
			catch (Exception exc)
			{
				throw new Exception("Case load failed.", exc);
			}
			finally
			{
				if (cOpened && phdAdo.State == ConnectionState.Open)
				{
					phdAdo.closeConnection();
				}
			}
		}

		private void addParameters()
		{
			phdAdo.clearParameters();
			// A non-positive scenario id is replaced by 1 and written back to currentUser, so
			// later calls also see 1.
			if (currentUser.ScenarioId <= 0)
				currentUser.ScenarioId = 1;
			phdAdo.AddInputParameter("inScenId", currentUser.ScenarioId);
			phdAdo.AddInputParameter("inCaseId", CaseCaseId);
		}

		private CaseCasesStruc writeCase()
		{
			CaseCasesStruc struc = new CaseCasesStruc();

			if (CaseGenInfo.WorkList == null)
				return struc;
			// A pending PRMS clear is handled even when the case row itself has not changed.
			if (clearPRMS == true)
				clearPRMSPrimaryQualifier();
			// An unchanged list is not written; row 0 is returned as it is, or a cleared struct
			// when the list is empty.
			if (CaseGenInfo.WorkList.ListDirty == false)
			{
				if (CaseGenInfo.WorkList.Count < 1)
				{
					struc.Clear();
					return struc;
				}
				
				return CaseGenInfo.WorkList[0];
			}
			// Incremental general info passes the current case id to setById, and otherwise 0 is
			// passed. For example, case 42 passes 42 when incremental.
			if (GenInfoIsIncremental)
				struc = CaseGenInfo.setById(phdAdo, CaseGenInfo.WorkList[0], currentUser.CurrentCaseId);
			else
				struc = CaseGenInfo.setById(phdAdo, CaseGenInfo.WorkList[0], 0);

			CaseGenInfo.WorkList.ListDirty = false;

			return struc;
		}


		private void copyPRMSQualifier()
		{
			caseCopyQualifiers copyQuals = new caseCopyQualifiers();
			// After the copy, the PRMS source is deactivated and its id reset, and row 0 takes its
			// sort numbers from statusBarStruc.
			copyQuals.copyAlternateIntoPri("PRMS", CurrentUserClass.Instance.PRMSQualifierId, PRMSSourceQualifierId);
			PRMSQualifierActive = false;
			PRMSSourceQualifierId = 0;

			CaseCasesStruc struc = CaseGenInfo.WorkList[0];
			struc.ClassSortNumber = statusBarStruc.ClassSortNumber;
			struc.RsvCatSortNumber = statusBarStruc.RsvCatSortNumber;
			struc.RsvCatSortNumber = statusBarStruc.RsvCatSortNumber;
			CaseGenInfo.WorkList[0] = struc;
		}
		#endregion

		#region get stream/product price qualifiers
		public CaseProductStreamListCl readStreamProductQualifier(qualifierStatusBarStruc sbStruc)
		{
			return caseProductStreamCl.LoadCasePrices(sbStruc);
		}
		#endregion 
		#region get ribbon products
		public phdBaseListCl<RibbonProduct> getRibbonProducts()
		{
			// Ribbon products are reloaded from the database on every call while the object
			// exists; the list property is returned either way.
			if (ribbonProducts != null)
				ribbonProducts.LoadProducts(CaseCaseId, phdAdo);
			return RibbonProductsList;
		}

		public Int32 AddTestProduct(Int32 productId)
		{
			Int32 testProductId = 0;
			// Returns 0 when there is no ribbon products object.
			if (ribbonProducts != null)
				testProductId = ribbonProducts.AddTestProduct(CaseCaseId, productId, phdAdo);
			return testProductId;
		}
		#endregion
		#region get forecast products
		public phdBaseListCl<ForecastProduct> getForecaseProducts()
		{
			if (forecastProducts != null)
				forecastProducts.readProductsFromMemory(this, false);
			return ForecastProductsList;
		}
		#endregion
		#region get cash templates
		public phdBaseListCl<MM_CaseCashTemplateStruc> CaseTemplateLinks
		{
			get { return caseCashTemplates.CaseTemplateLinks; }
		}

		public phdBaseListCl<ModelCashTemplateStruc> getCashTemplates(bool loadIt = false)
		{
			// The scenario must already be loaded. With loadIt false, an empty new list is
			// returned without touching caseCashTemplates.
			if (CaseScenarioList.Count < 1)
				throw new Exception("Case Scenario has not been loaded.");

			phdBaseListCl<ModelCashTemplateStruc> rtnList;
			
			if (loadIt == false)
				rtnList = new phdBaseListCl<ModelCashTemplateStruc>();
			else
				rtnList = caseCashTemplates.getCashTemplates(loadIt);

			return rtnList;
		}

		public phdBaseListCl<MM_CaseCashTemplateStruc> getCashTemplates(qualifierStatusBarStruc sbStruc)
		{
			return caseCashTemplates.getCaseTemplates(sbStruc);
		}

		public void getFormulaByTemplateId(ref ModelCashTemplateStruc struc)
		{
			//struc is passed by reference because the actually formula list is located in 
			//the database.  So this method needs to get the formulas that share the same 
			//template.

			ModelCashFormulaClass modelFormulaCl = ModelCashFormulaClass.ModelCashFormulaClassInstance;
			// FormulaList is reset to empty so the lookup below fills it from scratch.
			if (struc.FormulaList == null)
				struc.FormulaList = new phdBaseListCl<ModelCashFormulaStruc>();
			else
				struc.FormulaList.Clear();

			modelFormulaCl.getFormulaByTemplateId(ref struc);

			if (caseCashTemplates.CashTemplateList == null)
				caseCashTemplates.CashTemplateList = new phdBaseListCl<ModelCashTemplateStruc>();

			// A negative result is the bitwise complement of the insertion point, so -3 inserts at
			// index 2, keeping the list in search order. A template already present is left in
			// place.
			Int32 index = caseCashTemplates.CashTemplateList.BinarySearch(struc);

			if (index < 0)
				caseCashTemplates.CashTemplateList.Insert(~index, struc);
		}

		public bool AddTemplateToList(Int32 modelTemplateId)
		{
			return false;
		}

		public bool IsTemplateInList(Int32 modelTemplateId)
		{
			return caseCashTemplates.IsTemplateInList(modelTemplateId);
		}

		public bool DeleteTemplateFromList(Int32 modelTemplateId)
		{
			return caseCashTemplates.DeleteTemplateFromList(modelTemplateId);
		}
		#endregion


		public bool ChangeCaseConvention(int newConvId)
		{
			return true;
		}
		
		#endregion

		#region New Case Product Streams

		public phdBaseListCl<CaseProductStreamStruc> AvailableCaseProductStreams(ref CaseCasesStruc struc)
		{
			// Only the case id is read from the ref argument.
			return AvailableCaseProductStreams(struc.CaseCaseId);
		}

		public phdBaseListCl<CaseProductStreamStruc> AvailableCaseProductStreams(Int32 caseId = 0)
		{
			int[] ids = new int[7];

			phdBaseListCl<CaseProductStreamStruc> rtvList = new phdBaseListCl<CaseProductStreamStruc>();
			CaseProductStreamStruc struc;
			bool cOpened = false;
			lock (lockObj)
			{
				phdAdo.clearParameters();
				// A non-positive caseId falls back to the user's current case.
				if (caseId > 0)
					phdAdo.AddInputParameter("inCaseId", caseId);
				else
					phdAdo.AddInputParameter("inCaseId", currentUser.CurrentCaseId);

				phdAdo.CmdType = CommandType.Text;
				// Streams are joined with their category labels and ordered by product id. The
				// bracketed aliases are the names primeAvalOrdinals looks up.
				phdAdo.CmdText = @"select cps.CaseProductStreamId, cps.CaseId, cps.CorpProductId, cps.CorpStreamId,
                   st.Label [Stream Label], st.StreamType, sg.Label [Cat Label]  
           from Cases.ProductStream cps
           inner join corp.Stream st on 
             st.StreamId = cps.CorpStreamId
            inner join corp.StreamCategory sg on 
              st.StreamType = sg.StreamCategoryId
            where (cps.CaseId = @inCaseId)
            order by cps.CorpProductId";

				
				try
				{
					if (phdAdo.State != ConnectionState.Open)
					{
						phdAdo.openConnection();
						cOpened = true;
					}

					phdAdo.ExecuteReader();

					// Column ordinals are looked up once, before the row loop, and stored in the
					// seven slots in query order.
					primeAvalOrdinals(ids);

					while (phdAdo.Read())
					{
						struc = new CaseProductStreamStruc();
						struc.CaseProductStreamId = phdAdo.GetInt32(ids[0]);
						struc.CaseId = phdAdo.GetInt32(ids[1]);
						// The CorpProductId column is stored in CaseProductId.
						struc.CaseProductId = phdAdo.GetInt32(ids[2]);
						struc.CorpStreamId = phdAdo.GetInt32(ids[3]);
						struc.StreamLabel = phdAdo.GetString(ids[4]).Trim();
						struc.StreamType = phdAdo.GetInt32(ids[5]);
						struc.StreamCategoryLabel = phdAdo.GetString(ids[6]).Trim();
						rtvList.Add(struc);
					}
				}
				catch (Exception exc)
				{
					throw new Exception("Unable to load the available case product streams.", exc);
				}
				finally
				{
					// The connection is closed only if this method opened it.
					if (cOpened == true && phdAdo.State != ConnectionState.Closed)
					{
						phdAdo.closeConnection();
					}
				}
			}
			return rtvList;
		}

		private void primeAvalOrdinals(Int32[] ids)
		{
			// Each slot index must match how the row loop above reads it, and the array must hold
			// all seven slots.
			ids[0] = phdAdo.GetOrdinal("CaseProductStreamId");
			ids[1] = phdAdo.GetOrdinal("CaseId");
			ids[2] = phdAdo.GetOrdinal("CorpProductId");
			ids[3] = phdAdo.GetOrdinal("CorpStreamId");
			ids[4] = phdAdo.GetOrdinal("Stream Label");
			ids[5] = phdAdo.GetOrdinal("StreamType");
			ids[6] = phdAdo.GetOrdinal("Cat Label");
		}

		#endregion


	}
}
