/*
 * Loads, saves and resets the current case's scenario row and the case data around it, working
 * through the shared phdAdo data access object. readCaseScenario moves the open reader to the next
 * result set and calls readRows. readRows reads the scenario rows, then the kill and start date
 * rows, then two optional volume multiplier result sets, in that fixed order. writeCaseScenario
 * writes only the first entry of scenList: link dates first, then the Upsert_CaseScenario stored
 * procedure. The rest of the class exposes lists that load on first use, flags for incrementally
 * linked properties, a dirty check and a Clear that resets every sub-object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.PhdSql.Tables.Projects;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
   public partial class CurrentCaseClass
   {
      #region fields

      /// <summary>
      /// Creates the list on first access, so callers never get null. It shares the scenList field
      /// with readRows and writeCaseScenario.
      /// </summary>
      public phdBaseListCl<CaseScenarioStruc> CaseScenarioList
      {
         get
         {
            if (scenList == null)
            {
               scenList = new phdBaseListCl<CaseScenarioStruc>();
            }
            return scenList;
         }
      }

      /// <summary>
      /// Saves only scenList[0]. It returns without any database call when the list is null or
      /// empty, or when neither the row nor either of its dates is marked Change.
      /// </summary>
      private void writeCaseScenario()
      {
         CaseScenarioStruc x;
         CaseLinkDates ScenDates = new CaseLinkDates();

         if (scenList == null) return;
         if (scenList.Count <= 0) return;

         try
         {
            x = scenList[0];
            if (x.Status == RecordStatus.Change || x.StartDate.Status == RecordStatus.Change
               || x.KillDate.Status == RecordStatus.Change)
            {
               // Ensure that the start date has typeof PointInTime for writing.
               x.KillDate.TypeOf = (byte)DateTypeEnum.RelativeTo;
               // Together with the kill-date line above, these date types are forced on every
               // write, whatever types were read.
               x.StartDate.TypeOf = (byte)DateTypeEnum.PointInTime;

               // Link dates are written before the upsert, and x is passed by ref, so the upsert
               // sends whatever KillDateLinkId and StartDateLinkId x holds after this call.
               ScenDates.writeLinkDates(phdAdo, ref x);

               UpsertCaseScenario(ref x, phdAdo);

               // Stores x back in slot 0, so the list keeps the Clean status set by the upsert and
               // any link ids set while writing.
               scenList[0] = x;
            }
         }
         catch (Exception e)
         {
            // Any failure in the date write or the upsert is rethrown with this message, keeping
            // the original as the inner exception.
            throw new Exception("Current Case, Saving the Case Scenario failed.", e);
         }
      }



      /// <summary>
      /// Inserts or updates the Case Scenario through the stored procedure.
      /// </summary>
      private void UpsertCaseScenario(ref CaseScenarioStruc struc, IPhdAdo phdAdo)
      {
         
         // phdAdo is shared by every query in the class, so parameters left by an earlier call
         // must be cleared first.
         phdAdo.clearParameters();
         Int32 caseId = 0;
         // A linked row is redirected to the case being edited. Example: the row has CaseCaseId
         // 12, the current case is 40 and the case is incremental, so 40 is sent. If the case is
         // not incremental, 12 is sent.
         if (struc.CaseCaseId != currentUser.CurrentCaseId && IsIncremental)
         {
            caseId = currentUser.CurrentCaseId;
         }
         else
         {
            caseId = struc.CaseCaseId;
         }
         phdAdo.AddInputParameter<Int32>("inCorpScenarioId", struc.CorpScenarioId);
         phdAdo.AddInputParameter<Int32>("inCaseCaseId", caseId);
         phdAdo.AddInputParameter<Int32>("inModelPhaseConfigurationId", struc.ModelPhaseConfigurationId);
         phdAdo.AddInputParameter<bool>("inExcludeSum", struc.ExcludeSum);
         // Sent as a byte, which matches how fillWorkStruct reads ordinal 7 with GetByte.
         phdAdo.AddInputParameter<byte>("inExcludeVol", (byte)struc.ExcludeVol);
         phdAdo.AddInputParameter<bool>("inExcludeCash", struc.ExcludeCash);
         phdAdo.AddInputParameter<double>("inCaseDiscountFactor", struc.CaseDiscountFactor);
         phdAdo.AddInputParameter<Int32>("inMaxEcoYears", struc.MaxEcoYears);
         phdAdo.AddInputParameter<Int32>("inCaseAttributes", struc.CaseAttributes);
         phdAdo.AddInputParameter<Int32>("inKillDateLinkId", struc.KillDateLinkId);
         phdAdo.AddInputParameter<Int32>("inStartDateLinkId", struc.StartDateLinkId);
         phdAdo.AddInputParameter<Int32>("inLifeOption", struc.LifeOption);
         phdAdo.AddInputParameter<bool>("inUPDMaxEcoYears", struc.UPDMaxEcoYears);
         phdAdo.AddInputParameter<bool>("inUPDDiscountFactor", struc.UPDDiscountFactor);
         phdAdo.AddInputParameter<Int32>("inMinimumLife", struc.MinimumLife);
         phdAdo.AddInputParameter<Int32>("inExtendedLife", struc.ExtendedLife);

         phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
         phdAdo.CmdText = "cases.Upsert_CaseScenario";
         phdAdo.ExecuteNonQuery();

         // Reached only when ExecuteNonQuery does not throw. On failure the row keeps its previous
         // status and stays eligible for the next write.
         struc.Status = RecordStatus.Clean;
      }

      /// <summary>
      /// Reads Case Scenario
      /// </summary>
      private void readCaseScenario()
      {
         // Expects the reader to sit on the result set before the scenario rows. This exception is
         // thrown outside the try, so it is not wrapped.
         if (!phdAdo.NextResultSet())
         {
            throw new Exception("Call to Next Result failed for the Case Scenario read.");
         }
         try
         {
            // readRows also consumes the date and multiplier result sets that follow.
            scenList = readRows(phdAdo);
            // Loading is not an edit, so the freshly read list starts out not dirty.
            scenList.ListDirty = false;

            // No scenario row is an error. The reader is closed first so the two validation
            // queries can use the same phdAdo. The scenario check's result is ignored. The project
            // check throws when the project is missing; otherwise the general message below is
            // thrown.
            if (scenList.Count <= 0)
            {
               phdAdo.CloseReader();
               checkForValidScenario();
               checkForvalidProject();
               throw new Exception("Unable to load the Case Scenario data because the Case has not been assigned to the Scenario or the Scenario has not been assigned to the Project.");
            }
         }
         catch (Exception e)
         {
            // Every exception from the block, including the validation exceptions above, is
            // wrapped in this message.
            throw new Exception("Current Case, CaseScenario ReadRows failed.", e);
         }
      }

      /// <summary>
      /// Read rows from Case Scenario
      /// </summary>
      internal phdBaseListCl<CaseScenarioStruc> readRows(IPhdAdo ado)
      {
         // With the expected layout of one scenario row, the loop reads that row, moves to the
         // date result set, takes its kill-date row and then its start-date row, and ends when
         // that set has no further row.
         CaseLinkDates caseDates = new CaseLinkDates();
         CaseScenarioStruc workStruct = new CaseScenarioStruc();

         // The existing list is cleared instead of being replaced, so references already handed
         // out through CaseScenarioList stay valid.
         if (scenList == null)
         {
            scenList = new phdBaseListCl<CaseScenarioStruc>();
         }
         else
         {
            scenList.Clear();
         }

         while (ado.Read())
         {
            fillWorkStruct(ref workStruct, ado);

            if (ado.NextResultSet())
            {
               // Column ordinals for the date rows are primed once, before either date row is
               // read.
               caseDates.PrimeOrdinals(ado);
               if (ado.Read())
               {
                  // The kill date comes first and the start date second; this order is required
                  // because the rows are not told apart in any other way.
                  workStruct.KillDate = caseDates.fillWorkStruct(ado);
               }
               else
               {
                  // This shouldn't happen because there should be a default Kill Date.
                  throw new Exception("Kill Date for the Case Scenario is missing.");

               }
               if (ado.Read())
               {
                  workStruct.StartDate = caseDates.fillWorkStruct(ado);
               }
               else
               {
                  // This shouldn't happen because there should be a default Start Date.
                  throw new Exception("Start Date for the Case Scenario is missing.");
               }
            }

            // A single work struct is filled for each row and added through AddFromRead.
            scenList.AddFromRead(workStruct);
         }

         /*
          * Read the volumetric multipliers
          */
         if (ado.NextResultSet())
         {
            // After this read, the multiplier list always has at least one entry. A placeholder is
            // added with ProductId -1, multiplier and default value 1.0, and Clean status, so it
            // is not treated as a new row. DefaultVolumeMultiplier reads index 0.
            multiplier.ReadFromScenario(phdAdo);
            //Always have at least one multiplier in the multiplier list.
            if (multiplier.multiplierList.Count <= 0)
            {
               caseVolumeMultiStruc tmp = new caseVolumeMultiStruc();
               tmp.CaseId = CaseCaseId;
               tmp.ScenarioId = currentUser.ScenarioId;
               tmp.ProductId = -1;
               tmp.MultiplierValue = 1.0;
               tmp.DefaultVolumeValue = 1.0;
               tmp.Status = RecordStatus.Clean;
               multiplier.multiplierList.Add(tmp);
            }
         }

         // Both multiplier result sets are optional. When a set is absent, that multiplier object
         // is not read.
         if (ado.NextResultSet())
         {
            volMultiplier.ReadFromScenario(phdAdo);
         }

         return scenList;
      }

      protected void fillWorkStruct(ref CaseScenarioStruc workStruct, IPhdAdo PhdAdoClass)
      {
         // Fields are read by fixed ordinal, so the procedure's column order must match these
         // indexes. Ordinal 4 is not read.
         workStruct.CaseScenarioId = PhdAdoClass.GetInt32(0);
         workStruct.ProjProjectId = PhdAdoClass.GetInt32(1);
         workStruct.CorpScenarioId = PhdAdoClass.GetInt32(2);
         workStruct.CaseCaseId = PhdAdoClass.GetInt32(3);
         
         workStruct.ModelPhaseConfigurationId = PhdAdoClass.GetInt32(5);
         workStruct.ExcludeSum = PhdAdoClass.GetBoolean(6);
         workStruct.ExcludeVol = (ExcludeVolumesEnum)PhdAdoClass.GetByte(7);
         workStruct.ExcludeCash = PhdAdoClass.GetBoolean(8);
         workStruct.CaseDiscountFactor = PhdAdoClass.GetDouble(9);
         workStruct.MaxEcoYears = PhdAdoClass.GetInt32(10);
         workStruct.EcoStatus = PhdAdoClass.GetInt32(11);
         workStruct.CaseAttributes = PhdAdoClass.GetInt32(12);
         workStruct.LifeOption = PhdAdoClass.GetInt32(13);
         workStruct.EclDate = PhdAdoClass.GetDateTime(14);
         workStruct.KillDateLinkId = PhdAdoClass.GetInt32(15);
         workStruct.StartDateLinkId = PhdAdoClass.GetInt32(16);
         workStruct.UPDMaxEcoYears = PhdAdoClass.GetBoolean(17);
         workStruct.UPDDiscountFactor = PhdAdoClass.GetBoolean(18);
         workStruct.ReportDate = PhdAdoClass.GetDateTime(19);
         workStruct.ParentCaseId = PhdAdoClass.GetInt32(20);
         workStruct.ParentEclDate = PhdAdoClass.GetDateTime(21);
         workStruct.ParentEclStatus = PhdAdoClass.GetInt32(22);
         workStruct.inflationModelId = PhdAdoClass.GetInt32(23);
         workStruct.isRecompletion = PhdAdoClass.GetBoolean(27);
         workStruct.ParentCaseAttributes = PhdAdoClass.GetInt32(24);
         // Minimum and extended life are read only when the column count passes each guard. A
         // database null becomes 0.
         if (PhdAdoClass.NumberColumns() > 27)
            workStruct.MinimumLife = (PhdAdoClass.IsDbNull(25) ? 0 : PhdAdoClass.GetInt32(25));
         if (PhdAdoClass.NumberColumns() > 26)
            workStruct.ExtendedLife = (PhdAdoClass.IsDbNull(26) ? 0 : PhdAdoClass.GetInt32(26));
      }

      /// <summary>
      /// Checks to see if the Project in in the Database
      /// </summary>
      private bool checkForvalidProject()
      {
         // Never returns false: a missing project throws, so any value that is returned is true.
         bool isValidProject = ProjectPropertiesClass.ProjectPropertiesClassInstance.getByPk(currentUser.ProjectId).Count > 0;

         if (!isValidProject)
         {
            throw new Exception("Unable to load the Project data because the Project ID used is not valid.");
         }
         return isValidProject;
      }

      /// <summary>
      /// Checks to see if the Scenario in in the Database
      /// </summary>
      private bool checkForValidScenario()
      {
         // Opens the connection only when it is not already open, and the finally block closes
         // only a connection opened here.
         bool value = false;

         bool connectToDB = false;
         if (phdAdo.State != System.Data.ConnectionState.Open)
         {
            phdAdo.openConnection();
            connectToDB = true;
         }
         try
         {
            phdAdo.clearParameters();

            phdAdo.AddInputParameter<Int32>("inScenId", currentUser.ScenarioId);

            // True only when the Corp.Scenario count for the current user's scenario id is above
            // zero.
            if (phdAdo.ExecuterScalar<Int32>("select count(cs.CorpScenarioId) from Corp.Scenario cs where (cs.CorpScenarioId = @InScenId);", System.Data.CommandType.Text) > 0)
            {
               value = true;
            }

         }
         catch (PRIVARA.PhdSql.Framework.Dal.PhdDbException ex)
         {
            // A PhdDbException is rethrown as a new PhdDbException carrying only the message.
            // Other exceptions pass through unchanged, and the finally block still runs.
            throw new PRIVARA.PhdSql.Framework.Dal.PhdDbException(ex.Message);
         }
         finally
         {
            if (connectToDB)
            {
               phdAdo.closeConnection();
            }
         }
         return value;
      }

      /// <summary>
      /// Event handler that marks the scenario list dirty on any raised event. It goes through
      /// CaseScenarioList, so it also creates the list if none exists.
      /// </summary>
      public void UpdateListDirty(object sender, PhdDbEventArgs<CaseScenarioStruc> args)
      {
         CaseScenarioList.ListDirty = true;
      }
      #endregion fields

      #region Methods

      /// <summary>
      /// ensures that the unit of measure conversions have been read for the
      /// current case convention.
      /// </summary>
      private void fillConventionUnitList()
      {
         // Requires CaseGenInfo to hold at least one row, and conventionUnitsList must already
         // exist here.
         int conventionId = CaseGenInfo.WorkList[0].CorpConventionId;
         // Unit conversions are read once for each convention. They are read again only when the
         // first cached row's convention differs from the current case convention.
         if (conventionUnitsList.Count < 1)
         {
            readConventionUnitList(conventionId);
            holdConventionId = conventionId;
         }
         else
         {
            // Example: the cached rows belong to convention 3 and the case now uses convention 5,
            // so the cache is cleared and convention 5 is read.
            if (conventionUnitsList[0].CorpConventionId != conventionId)
            {
               conventionUnitsList.Clear();
               readConventionUnitList(conventionId);
               holdConventionId = conventionId;
            }
         }
      }

      /// <summary>
      /// Reads the list of unit of measure conversions for the providing convention.
      /// </summary>
      /// <param name="convId">ConventionId for the unit of measure conversion list</param>
      private void readConventionUnitList(int convId)
      {
         // Closes any open reader on the shared phdAdo before the new query. The returned list
         // replaces the field.
         phdAdo.CloseReader();
         conventionUnitsList = conventionUnits.getOneConvention(phdAdo, convId);
      }

      #endregion

      #region Case Volumetrics

      /// <summary>
      /// Read by Clear: when false, the volumetrics list is set to null after clearing.
      /// </summary>
      public bool LoadVolumetrics { get; set; }
      public phdBaseListCl<CaseVolumetricsStruc> CaseVolumetricsList
      {
         get
         {
            // A list that is null or empty triggers a load, so a case with no volumetrics rows
            // loads again on every access.
            if (caseVolumetrics.cvList == null || caseVolumetrics.cvList.Count <= 0)
            {
               caseVolumetrics.LoadCaseVolumetrics();
            }
            return caseVolumetrics.cvList;
         }
      }
      #endregion Case Volumetrics

      #region Case Zone
      public phdBaseListCl<CaseZonesStruc> CaseZonesList
      {
         get
         {
            // Same rule as volumetrics: an empty zone list is loaded again on every access.
            if (CaseZones.zonesList == null || CaseZones.zonesList.Count <= 0)
            {
               CaseZones.LoadCaseZones();
            }
            return CaseZones.zonesList;
         }
      }


      /// <summary>
      /// Writes zone list Store Procedure skipped
      /// </summary>
      private void writeCaseZones()
      {
         // Makes no database write. It only resets the dirty flag, so AnyDirty stops reporting
         // zones.
         CaseZones.zonesList.ListDirty = false;
      }
      /// <summary>
      /// fills the zone list
      /// </summary>
      private void readCaseZones()
      {
         // The zones come from the next result set of the same reader. CaseHasZones is true
         // exactly when at least one zone row was read.
         if (!phdAdo.NextResultSet())
         {
            throw new Exception("Call to Next Result Set for the Case Zone read failed.");
         }
         CaseZones.readCaseZones();
         if (CaseZones.zonesList.Count <= 0)
         {
            CaseHasZones = false;
         }
         else
         {
            CaseHasZones = true;
         }
      }
      #endregion Case Zone 

      #region product display
      /// <summary>
      /// Set by loadCorpProductDisplay and reset by ReloadCorpProductDisplay.
      /// </summary>
      internal bool ProductDisplayLoaded { get; set; }

      public phdBaseListCl<CorpProductDisplayStruc> CorpProductDisplayList
      {
         get
         {
            return prodDisplay.prodDisplayList;
         }
      }

      /// <summary>
      /// returns true if the product display has been loaded.
      /// </summary>
      public bool ProductDisplayHasBeenLoaded
      {
         get
         {
            // Answers from prodDisplay itself, not from ProductDisplayLoaded.
            return prodDisplay.hasBeenLoaded();
         }
      }

      /// <summary>
      /// Reads the static lists for the case
      ///   Products, product streams, product display
      /// </summary>
      private void readStaticLists()
      {
         CorpProductStruc workStruct = new CorpProductStruc();
         workStruct.Clear();

         // Reads products, then streams, then the display. A failure in any of them is reported
         // with the product display message.
         try
         {
            // Read the Corp.Product Table.
            corpProducts.readCorpProducts(phdAdo);

            // Read the Corp.Product Streams Table.
            corpStreams.getAll();

            loadCorpProductDisplay();

         }
         catch (Exception e)
         {
            throw new Exception("Current Case, Load Corp Product Display Failed.", e);
         }

      }

      /// <summary>
      /// Reload Corp Product Display after save settings
      /// </summary>
      public void ReloadCorpProductDisplay()
      {
         // The flag and the list are reset before the read, so a failed read leaves them unloaded
         // and empty.
         ProductDisplayLoaded = false;
         prodDisplay.prodDisplayList.Clear();
         loadCorpProductDisplay();
      }

      public void loadCorpProductDisplay()
      {
         prodDisplay.readCorpProductDisplay();


         ProductDisplayLoaded = true;

      }
      #endregion product display

      #region Started Threads

      /// <summary>
      /// Contains the thread Id of the thread which last created the singleton
      /// so that the thread can be bypassed when saving the data.
      /// </summary>
      public int CreatedThreadId { get; set; }

      #endregion Started Threads
      #region Sub Objects

      /// <summary>
      /// Gets / Sets the property currentUser
      /// </summary>
      public CurrentUserClass currentUser
      {
         get
         {
            // Backed by defaultCurrentUser, which starts as CurrentUserClass.Instance; the
            // overloaded constructor replaces it.
            return defaultCurrentUser;
         }
         set
         {
            defaultCurrentUser = value;
         }
      }

      /// <summary>
      /// Returns the current status bar values
      /// </summary>
      public graphTitleValues StartusBarValues
      {
         get
         {
            // Comes straight from the Graph object's title values.
            return Graph.titleValues;
         }
      }

      public CaseCashTemplateCl CaseCashTemplates
      {
         get
         {
            return caseCashTemplates;
         }
      }

      public phdBaseListCl<MM_CaseCashTemplateStruc> CaseFiscalModelsList
      {
         get
         {
            return caseCashTemplates.CaseTemplateLinks;
         }
      }

      public phdBaseListCl<ModelCashTemplateStruc> CashTemplateList
      {
         get
         {
            return caseCashTemplates.cashTemplateList;
         }
      }
      public phdBaseListCl<CorpConventionUnitStruc> ConventionUnitsList
      {
         get
         {
            // When the field is null, a new empty list is returned but not stored, so anything
            // added to it is lost.
            if (conventionUnitsList == null)
            {
               return new phdBaseListCl<CorpConventionUnitStruc>();
            }
            return conventionUnitsList;
         }
      }

      public phdBaseListCl<CaseInvestmentInflationStruc> InvestmentInflationList
      {
         get
         {
            return CaseInvestment.inflationList;
         }
      }
      #endregion Sub Objects

      #region booleans
      public bool ProjectionHasPrecedence { get; set; }

      #region incremental properties

      /// <summary>
      /// Each incremental flag below returns false unless the case is incremental; otherwise it
      /// asks whether that property group is linked. Unlike IsIncremental, these getters need
      /// incrmentalProperties to be non-null.
      /// </summary>
      public bool EcoOptionsIsIncremental
      {
         get
         {
            if (!incrmentalProperties.IsIncrmental)
            {
               return false;
            }
            return incrmentalProperties.IsLinkedBy(StaticIncrementalPropertyEnum.EcoOptions);
         }
      }

      public bool TestDataIsIncremental
      {
         get
         {
            if (!incrmentalProperties.IsIncrmental)
            {
               return false;
            }
            return incrmentalProperties.IsLinkedBy(StaticIncrementalPropertyEnum.TestData);
         }
      }
      public bool GenInfoIsIncremental
      {
         get
         {
            if (!incrmentalProperties.IsIncrmental)
            {
               return false;
            }
            return incrmentalProperties.IsLinkedBy(StaticIncrementalPropertyEnum.GeneralInfo);
         }
      }
      public bool ShrinkageIsIncremental
      {
         get
         {
            if (!incrmentalProperties.IsIncrmental)
            {
               return false;
            }
            return incrmentalProperties.IsLinkedBy(StaticIncrementalPropertyEnum.Shrinkage);
         }
      }

      public bool OwnershipIsIncremental
      {
         get
         {
            if (!incrmentalProperties.IsIncrmental)
            {
               return false;
            }
            return incrmentalProperties.IsLinkedBy(StaticIncrementalPropertyEnum.Ownership);
         }
      }

      public bool InvestmentIsIncremental
      {
         get
         {
            if (!incrmentalProperties.IsIncrmental)
            {
               return false;
            }
            return incrmentalProperties.IsLinkedBy(StaticIncrementalPropertyEnum.Investments);
         }
      }
      public bool PriceIsIncremental
      {
         get
         {
            if (!incrmentalProperties.IsIncrmental)
            {
               return false;
            }
            return incrmentalProperties.IsLinkedBy(StaticIncrementalPropertyEnum.Prices);
         }
      }

      public bool ExpenseIsIncremental
      {
         get
         {
            if (!incrmentalProperties.IsIncrmental)
            {
               return false;
            }
            return incrmentalProperties.IsLinkedBy(StaticIncrementalPropertyEnum.Expenses);
         }
      }

      public bool MonthlyHistoryIsIncremental
      {
         get
         {
            if (!incrmentalProperties.IsIncrmental)
            {
               return false;
            }
            return incrmentalProperties.IsLinkedBy(StaticIncrementalPropertyEnum.MonthlyHistory);
         }
      }

      public bool DailyHistoryIsIncremental
      {
         get
         {
            if (!incrmentalProperties.IsIncrmental)
            {
               return false;
            }
            return incrmentalProperties.IsLinkedBy(StaticIncrementalPropertyEnum.DailyData);
         }
      }

      public bool FiscalModelsIsIncremental
      {
         get
         {
            if (!incrmentalProperties.IsIncrmental)
            {
               return false;
            }
            return incrmentalProperties.IsLinkedBy(StaticIncrementalPropertyEnum.FiscalModels);
         }
      }

      public bool ProjectionIsIncremental
      {
         get
         {
            if (!incrmentalProperties.IsIncrmental)
            {
               return false;
            }
            return incrmentalProperties.IsLinkedBy(StaticIncrementalPropertyEnum.ProjectionsAll);
         }
      }

      /// <summary>
      /// Uses the linked base case only when projections are incremental, otherwise this case. The
      /// properties array is indexed by the enum value minus one, so its order must follow the
      /// enum, starting at 1.
      /// </summary>
      public int ProjIncrBaseCaseId
      {
         get
         {
            if (!ProjectionIsIncremental)
            {
               return CaseCaseId;
            }
            return incrmentalProperties.properties[(int)StaticIncrementalPropertyEnum.ProjectionsAll - 1].baseCaseId;
         }
      }

      /// <summary>
      /// The only incremental check that tolerates a null incrmentalProperties.
      /// </summary>
      public bool IsIncremental
      {
         get
         {
            if (incrmentalProperties == null)
            {
               return false;
            }
            return incrmentalProperties.IsIncrmental;
         }
      }

      #endregion
      #endregion booleans

      #region Gravity

      public phdBaseListCl<CaseGravityStruc> Gravity
      {
         get
         {
            // Loads gravity for the current user's case only while the work list is empty.
            if (caseGravity.workList.Count <= 0)
            {
               caseGravity.getGravity(currentUser.CurrentCaseId);
            }
            return caseGravity.workList;
         }
      }

      public phdBaseListCl<fluidSolidProduct> GravityProducts
      {
         get
         {
            // Products load when the list is null or empty.
            if (caseGravity.products == null || caseGravity.products.Count <= 0)
            {
               caseGravity.getProducts();
            }
            return caseGravity.products;
         }
      }
      #endregion Gravity


      #region Ribbon Properties
      /// <summary>
      /// Flag for callers; the getter below returns the work list without loading anything.
      /// </summary>
      public bool LoadRibbonProducts { get; set; }
      public phdBaseListCl<RibbonProduct> RibbonProductsList
      {
         get
         {
            return ribbonProducts.WorkList;
         }
      }
      #endregion Ribbon Properties
      #region Forecast Properties
      public bool LoadForecastProducts { get; set; }
      public phdBaseListCl<ForecastProduct> ForecastProductsList
      {
         get
         {
            return forecastProducts.WorkList;
         }
      }
      #endregion Forecast Properties


      public double DefaultVolumeMultiplier
      {
         get
         {
            if (multiplier != null)
            {
               if (multiplier.multiplierList != null && multiplier.multiplierList.Count > 0)
               {
                  // The first multiplier holds the default; readRows makes sure an entry exists
                  // after a read, but after Clear the list is empty and the default is returned.
                  return multiplier.multiplierList[0].DefaultVolumeValue;
               }
            }
            return 1.0;
         }
         // Does nothing when there is no multiplier entry, for example after Clear. An Insert row
         // keeps Insert; any other status becomes Change. For example, the Clean placeholder added
         // by readRows becomes Change.
         set
         {
            if (multiplier != null)
            {
               if (multiplier.multiplierList != null && multiplier.multiplierList.Count > 0)
               {
                  var tmp = multiplier.multiplierList[0];
                  tmp.DefaultVolumeValue = value;
                  if (tmp.Status != RecordStatus.Insert)
                  {
                     tmp.Status = RecordStatus.Change;
                  }
                  // Writes the modified copy back to slot 0, so the new value and status are kept.
                  multiplier.multiplierList[0] = tmp;
               }
            }
         }
      }
      /// <summary>
      /// Only the assembly can set these. CaseHasZones is set by readCaseZones.
      /// </summary>
      public string CurrencySymbol { get; internal set; }
      public string CurrencyPrefix { get; internal set; }
      public bool CaseHasZones { get; internal set; }
      #region Adio
      // Accessor to the Dal so event handlers have access to it.
      public IPhdAdo PhdAdo 
      { 
         get 
         { 
            return phdAdo; 
         }
      }
      #endregion Adio
      #region singleton
      public bool CaseOnly { get; set; }

      public static CurrentCaseClass CurrentCaseClassInstance
      {
         // Returns the stored static instance without creating one.
         get { return instance; }
      }

      /// <summary>
      /// Returns a separate new object built from the given label. It does not replace or return
      /// the static instance.
      /// </summary>
      public static CurrentCaseClass CurrentCaseClassNewInstance(string dalLabel, bool fromGe = false)
      {
                                    // CurrentCase, note overloaded constructor with fromGe
         return new CurrentCaseClass (dalLabel, fromGe);
      }
      #endregion singleton

      public bool ClearPRMSPrimary { get; set; }

      public bool clearFiscalModelsPrimary { get; set; }

      public bool PRMSQualifierActive { get; set; }

      #region fields

      /// <summary>
      /// Public field, created empty with the object.
      /// </summary>
      public phdBaseListCl<CaseGroupPropertyStruc> GroupPropertiesList = new phdBaseListCl<CaseGroupPropertyStruc>();

      /// <summary>
      /// These fields hold the shared instances current when this object is constructed.
      /// </summary>
      private CaseGroupsClass caseGroups = CaseGroupsClass.CaseGroupsClassInstance;
      #endregion fields
      internal CorpProductClass corpProducts = CorpProductClass.CorpProductClassInstance;
      internal CorpConventionUnitClass conventionUnits = CorpConventionUnitClass.CorpConventionUnitClassInstance;
      internal CorpStreamClass corpStreams = CorpStreamClass.CorpStreamClassInstance;

      private string evLabel = "CaseLockDelay";
      private PhdEventMgrCl evMgr = PhdEventMgrCl.EventManager;

      private CurrentUserClass defaultCurrentUser = CurrentUserClass.Instance;

      /// <summary>
      /// Cleared by Clear together with the graph product info lists.
      /// </summary>
      internal List<int> QualifiersLoadedList = new List<int>();

      internal GraphProductInfoClass graphProductInfoClass = GraphProductInfoClass.GraphProductInfoClassInstance;

      // Use: This is a work struct that allows the user interface to transfer
      // data to the data access object  
      // Object: graphSegmentInfo
      // Creator: dialogGraphSegInfo 
      // Consumer: wgt_SegmentList_Business
      internal GraphSegmentInfoClass graphSegmentInfo = GraphSegmentInfoClass.GraphSegmentInfoClassInstance;

      // Use: This is the work struct and the transfer mechanism between
      // the User Interface and the Data Layer for the Graph Segment Info objects.
      // The ListDirty flag is used by the GraphSegmentInfo (class) and the 
      // dialogGraphSegInfo form to indicate the data needs to be updated. 
      internal GraphSegmentInfoStruc graphSegmentInfoStruc = new GraphSegmentInfoStruc();

      // Use: The user interface needs access to the Graph Segment List.
      // Object: graphSegmentInfoList
      // Creator: dialogGraphSegInfo 
      // Consumer: wgt_SegmentList_Business
      // Notes: this object can be  a temporary object just for the forms.
      internal phdBaseListCl<GraphSegmentInfoStruc> graphSegmentInfoList = new phdBaseListCl<GraphSegmentInfoStruc>();

      // Using the ProductionChangedStruct the graphSegmentInfo List for the 
      // specific graph can be retrieved from the List of Lists.  
      // Object: graphSegmentInfoLists
      // Creator: GraphSegmentInfo 
      // Consumer: phdMainForm
      // Notes: This is the true data layer list.  We use this for 
      // posting changes to other dependant forms (graphs). 
      internal SortedList<ProjectionChangedStruct, phdBaseListCl<GraphSegmentInfoStruc>> graphSegmentInfoLists =
         new SortedList<ProjectionChangedStruct, phdBaseListCl<GraphSegmentInfoStruc>>();


      #region Constructor and Destructor

      /// <summary>
      /// Constructor
      /// </summary>
      private CurrentCaseClass()
      {
         // The default constructor builds the data access object, creates the sub-objects with an
         // empty label and fromGe false, and sets up the sequence generator.
         System.Diagnostics.Trace.WriteLine("PHDwin Rel begin current case class constructor.");
         //                                           Part of create a currentCaseClass
         phdAdo = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "CurrentCaseClass");
         makeObjects("", false);
         CurrentProjectionOnly = false;

         seqGen = new SequenceGenerator(-1, -1);

         System.Diagnostics.Trace.WriteLine("PHDwin Rel end current case class constructor.");

      }
      /// <summary>
      /// This overloaded Constructor allows the caller to identify another case
      /// source than the default or an outright empty case.
      /// </summary>
      /// <param name="dalLabel">Identifies which source NULL, "New", "old"</param>
      private CurrentCaseClass(string dalLabel, bool fromGe = false)
      {
                                    // Part of the constructing the currentCase
         phdAdo = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(dalLabel, "current case class");
         // Sub-objects are built with the same label. The current user is replaced with one
         // created for that label, so it does not share the default user.
         makeObjects(dalLabel, fromGe);
         seqGen = new SequenceGenerator(-1, -1);

         currentUser = CurrentUserClass.CreateCurrentUserClass(dalLabel, true);
      }

      /// <summary>
      /// Cancels the background worker and sets both wait handles, so a worker blocked on them can
      /// continue and see the cancellation request.
      /// </summary>
      ~CurrentCaseClass()
      {
         // cancel the background worker.
         if (bgWorker != null)
         {
            bgWorker.CancelAsync();
            caseRWLockPause.Set();
            caseRWLockDelay.Set();
         }
      }
      /// <summary>
      /// Does the same as the finalizer, but when the caller chooses.
      /// </summary>
      public void endPollingThread()
      {
         if (bgWorker != null)
         {
            bgWorker.CancelAsync();
            caseRWLockPause.Set();
            caseRWLockDelay.Set();
         }
      }

      #endregion Constructor and Destructor


      #region Public Methods

      /// <summary>
      /// Checks to see if anything is dirty
      /// </summary>
      /// <remarks>
      /// Added GraphProductInfo because it has easy list dirty
      ///  GraphSegmentInfo doesn't
      /// </remarks>
      public bool AnyDirty()
      {
         // Returns true at the first dirty list. Members without a null check must already exist.
         // Cutoffs count only when LoadCutoffs is true.
         if (CaseGenInfo.WorkList.ListDirty) return true;
         if (CaseIdCodes.idCodeList.ListDirty) return true;
         if (CaseScenario.WorkList.ListDirty) return true;
         if (CaseZones.zonesList.ListDirty) return true;
         if (CaseInvestment.CaseInvestmentList != null && CaseInvestment.CaseInvestmentList.ListDirty) return true;
         if (caseOwnership.ownershipList != null && caseOwnership.ownershipList.ListDirty) return true;
         if (CaseNotesList != null && CaseNotesList.ListDirty) return true;
         if (caseVolumetrics.cvList != null && caseVolumetrics.cvList.ListDirty) return true;
         if (CaseMonthly.IsDirty()) return true;
         if (CaseDaily.IsDirty()) return true;
         if (CaseTest != null && CaseTest.IsDirty()) return true;
         if (caseProductStreamList != null && caseProductStreamList.ListDirty) return true;
         if (GraphProductInfoList.ListDirty) return true;
         if (Graph.graphList != null && Graph.graphList.ListDirty) return true;
         if (caseProjections != null && caseProjections.ListDirty) return true;
         if (modelProjections != null && modelProjections.ListDirty) return true;
         if (CaseCuttoffsCl != null && LoadCutoffs && CaseCuttoffsCl.cutoffsList != null && CaseCuttoffsCl.cutoffsList.ListDirty) return true;
         if (graphComments != null && graphComments.WorkList.ListDirty) return true;

         return false;
      }

      /// <summary>
      /// Resets the struct to a clear state
      /// </summary>
      public void Clear()
      {
         // Empties each section. Lists whose Load flag is false are then set to null, which the
         // getters that test for null treat as not loaded.
         CaseGenInfo.ClearAll();
         CaseIdCodes.Clear();
         CaseScenario.ClearAll();
         caseGravity.Clear();

         if (conventionUnitsList != null)
         {
            conventionUnitsList.Clear();
         }

         CaseInvestment.clearPrimary = false;
         if (CaseInvestment.investmentList != null)
         {
            CaseInvestment.investmentList.Clear();
            if (!LoadInvestments) CaseInvestment.investmentList = null;
         }
         if (CaseInvestment.inflationList != null)
         {
            CaseInvestment.inflationList.Clear();
         }

         caseOwnership.clearPrimary = false;
         if (caseOwnership.ownershipList != null)
         {
            caseOwnership.ownershipList.Clear();
            if (!LoadOwnership) caseOwnership.ownershipList = null;
         }

         if (caseNotes.notesList != null)
         {
            caseNotes.notesList.Clear();
            if (!LoadNotes) caseNotes.notesList = null;
         }

         if (caseNotes.ReportNote != null)
         {
            caseNotes.ReportNote.Note = string.Empty;
         }
         
         if (caseVolumetrics.cvList != null)
         {
            caseVolumetrics.Clear();
            if (!LoadVolumetrics) caseVolumetrics.cvList = null;
         }
         CaseDaily.Clear();
         CaseTest.Clear();
         if (caseProductStreamList != null)
         {
            caseProductStreamList.Clear();
         }
         if (graphProductInfoCl != null && graphProductInfoCl.graphProductInfoLists != null)
         {
            QualifiersLoadedList.Clear();
            graphProductInfoCl.graphProductInfoLists.Clear();
         }
         if (CaseCuttoffsCl != null)
         {
            CaseCuttoffsCl.Clear();
         }
         if (volMultiplier != null)
         {
            volMultiplier.Clear();
         }
         GraphProductInfoList.Clear();
         graphProductInfoStruc.Clear();
         // Clear graphs
         if (graphSegmentInfoLists != null)
         {
            graphSegmentInfoLists.Clear();
         }
         if (graphSegmentInfoList != null)
         {
            graphSegmentInfoList.Clear();
         }


         Graph.Clear();
         if (!Graph.LoadGraphs)
         {
            Graph.graphList = null;
         }

                                 // Being Reset with query capability.
         if (referenceLines != null)
         {
            referenceLines.Clear();
         }
         if (caseProjections != null)
         {
            caseProjections.Clear();
            if (!LoadProjections) caseProjections = null;
         }
         if (modelProjections != null)
         {
            modelProjections.Clear();
            if (!LoadProjections) modelProjections = null;
         }
         if (graphComments != null)
         {
            graphComments.ClearAll();
         }

         if (caseCashTemplates.CashTemplateList != null)
         {
            // Removes unpublished templates. i is stepped back after RemoveAt because the next
            // item shifts into slot i. Example: [published, unpublished, unpublished] removes slot
            // 1, rechecks slot 1 and removes the second one.
            for (int i = 0; i < caseCashTemplates.CashTemplateList.Count; i++)
            {
               if (!caseCashTemplates.CashTemplateList[i].IsPublished)
               {
                  caseCashTemplates.CashTemplateList.RemoveAt(i);
                  i--;
               }
            }
            // Clears DeletedList so the removals above are not left pending as deletions.
            caseCashTemplates.CashTemplateList.DeletedList.Clear();
         }

         if (modelPhaseConfigCl != null)
         {
            modelPhaseConfigCl.WorkList.Clear();
            modelPhaseConfigCl.WorkList.DeletedList.Clear();
         }

         if (caseProducts != null)
         {
            caseProducts.Clear();
         }

         if (caseOverRides != null)
         {
            // Variables are cleared only when override data exists.
            ClearVariables();
         }

         if (wellboreCompletions != null && wellboreCompletions.WorkList != null)
            wellboreCompletions.WorkList.Clear();

         if (multiplier != null && multiplier.multiplierList != null)
            multiplier.multiplierList.Clear();
         if (volMultiplier != null && volMultiplier.multiplierList != null)
            volMultiplier.multiplierList.Clear();

         // These getters return the work lists directly, so the lists themselves are emptied.
         ForecastProductsList.Clear();
         RibbonProductsList.Clear();
         // Causes phdMainForm UpDateTimer to reset
         CaseCaseId = -1;
      }
      #endregion Public Methods
   }
}
