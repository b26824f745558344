/*
 * Keeps the working state of one case: multipliers, override static variables, PRMS
 * classification, reference lines and the product projections edited on a forecast graph. Most
 * methods work through the shared phdAdo object, which takes a fixed order: clear parameters, add
 * inputs, set the command type and stored procedure name, then execute and read columns by
 * position. Scenario and case ids come from the current user settings, so each read or write
 * applies to the user's current case. Graph segment edits go through SegmentWasAdded,
 * SegmentWasChanged and SegmentWasDeleted, which keep element 0 of caseProjections matched to the
 * segments of a ForecastProduct.
 */
namespace PRIVARA.PhdSql.Tables.CurrentCase {
    using System;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using PRIVARA.Common;
    using PRIVARA.Constants;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;
    using PRIVARA.PhdSql.Tables.Corp;
    using PRIVARA.PhdSql.Tables.GraphProducts;

    public partial class CurrentCaseClass {
        /// <summary>
        /// Case multiplier helper. GetCaseMultipliers creates it with phdAdo on first use; Clear,
        /// Count and Write do nothing when it is null.
        /// </summary>
        internal caseMultiplier multiplier;
        internal volumeMultiplier volMultiplier;
        public CaseOverStaticVarClass caseOverRides;
        public PRMSQualifierStruc prmsStruc;
        internal CaseReferenceLines referenceLines;
        private WellboreCompletionClass wellboreCompletions;
        private phdBaseListCl<CaseCompletionStrucSt> completionsList;
        internal CaseCutoffsClass CaseCuttoffsCl;
        private GraphCommentClass graphComments;
        internal CaseProductStreamCl caseProductStreamCl;
        private int ProjectionQualWd;
        internal CaseProductStreamListCl caseProductStreamList;
        private bool linkedByPrices;
        private bool linkedByExpenses;
        private bool linkedByShrikage;
        internal ModelPhaseConfigurationClass modelPhaseConfigCl;
        internal phdBaseListCl<ModelPhaseConfigurationStruc> phaseList;
        internal CaseIdCodesCl CaseIdCodes;
        internal CaseInvestments CaseInvestment;
        private int InvestmentQualWd;
        internal CaseNotes caseNotes;
        private int OwnerQualWd;
        internal CaseOwnership caseOwnership;
        private phdBaseListCl<ModelProjectionStruc> modelProjections;
        internal bool ProjectionUpdateHasData;
        /// <summary>
        /// Set to true by SegmentWasAdded once it has changed the in-memory projections.
        /// </summary>
        internal bool diskReadNeeded;
        private bool projectionsWereCopied;
        /// <summary>
        /// The segment methods below read and change only element 0 of this list and its
        /// productProjectionList.
        /// </summary>
        internal phdBaseListCl<CaseProjectionQualifierStruc> caseProjections;
        internal phdBaseListCl<CaseProjectionQualifierStruc> caseProjectionsAlternate;
        internal CaseScenarioClass CaseScenario;
        internal phdBaseListCl<CaseScenarioStruc> scenList;
        private int holdConventionId;
        private CaseVolumetrics caseVolumetrics;
        internal CaseZonesCl CaseZones;
        internal CorpProductDisplayCl prodDisplay;
        internal phdBaseListCl<CorpConventionUnitStruc> conventionUnitsList;
        private ScenarioChanged scnChanged;
        private bool fromGlobalEditor;
        private System.ComponentModel.BackgroundWorker bgWorker;
        private int ShrinkageQualWd;
        private int fiscalModelsQualId;
        private int PRMSQualWd;
        private bool clearPRMS;
        private CaseCasesStruc statusBarStruc;
        private CaseIncrProperties incrmentalProperties;
        private int currentScenarioId;
        internal object lockObj;
        internal EventWaitHandle caseRWLockDelay;
        internal EventWaitHandle caseRWLockPause;
        private CaseLockCl caseLockCl;
        private PhdSqlConnStrCl connStr;
        private int processId;
        private bool readWrite;
        private CaseCashTemplateCl caseCashTemplates;
        internal bool originalPrecedenceValue;
        private SequenceGenerator seqGen;
        private CaseProductsCl caseProducts;
        public CaseGravityCl caseGravity;
        private RibbonProducts ribbonProducts;
        private ForecastProducts forecastProducts;
        private IPhdAdo phdAdo;
        private int CaseCaseId;
        internal int OriginalCaseId;
        public CurrentGraphClass Graph;
        public CaseCasesClass CaseGenInfo;
        public CaseMonthlyProduction CaseMonthly;
        public CaseDailyProduction CaseDaily;
        public CaseTestHistory CaseTest;
        private int PRMSSourceQualifierId;
        internal GraphProductInfoCl graphProductInfoCl;
        internal GraphProductInfoStruc graphProductInfoStruc;
        private int projectQualScenId;
        private int projectQualCaseId;
        private int currentProjQualId;
        private System.Collections.Generic.SortedList<CaseTestHistKeyStruc, phdBaseListCl<CaseTestHistValueStruc>> testHistory;

        #region - case multipliers -
        /// <summary>
        /// Uses the same LoadMultipliers flag as VolumeMultiplierList, because that flag is stored
        /// on volMultiplier. When loading is on, a non-empty cached list is returned and an empty
        /// one triggers a database read. When loading is off, the database is never read and an
        /// empty list is created if none exists.
        /// </summary>
        public phdBaseListCl<caseVolumeMultiStruc> CaseMultiplierList {
            get {
                if (this.LoadMultipliers) {
                    if (this.multiplier.multiplierList.Count > 0)
                        return this.multiplier.multiplierList;
                    else
                        return this.GetCaseMultipliers();
                }
                else {
                    if (multiplier.multiplierList == null)
                        this.multiplier.multiplierList = new phdBaseListCl<caseVolumeMultiStruc>();
                    return this.multiplier.multiplierList;
                }
            }
        }
        /// <summary>
        /// Does nothing when the helper has never been created, so it is safe to call before any
        /// read.
        /// </summary>
        public void ClearCaseMultipliers() {
            if (multiplier != null)
                this.multiplier.Clear();
        }
        /// <summary>
        /// Returns 0 when the helper does not exist yet; otherwise returns the helper's own count.
        /// </summary>
        public int CountCaseMultipliers() {
            int count = 0;
            if (multiplier != null)
                count = this.multiplier.Count;
            return count;
        }
        /// <summary>
        /// Creates the helper on first call and then reads again from the database on every call,
        /// so each call goes to the database.
        /// </summary>
        public phdBaseListCl<caseVolumeMultiStruc> GetCaseMultipliers() {
            if (multiplier == null)
                this.multiplier = new caseMultiplier(this.phdAdo);
            this.multiplier.readVolumeMultipliers("Cases.readCaseMultipliers");
            return this.multiplier.multiplierList;
        }
        /// <summary>
        /// Writes nothing if multipliers were never read or created. The table type name is shared
        /// with WriteVolumeMultipliers; only the upsert procedure and the error text differ.
        /// </summary>
        public void WriteCaseMultipliers() {
            if (multiplier != null)
                this.multiplier.writeMultipliers("cases.upsert_CaseMultipliers", "cases.VolumeMultiplierType", "Unable to save Case Multipliers.");

        }
        #endregion

        #region - Volume multipliers -
        /// <summary>
        /// A single flag that controls lazy loading for both the case multiplier list and the
        /// volume multiplier list.
        /// </summary>
        public bool LoadMultipliers {
            get {
                return this.volMultiplier.LoadMultipliers;
            }
            set {
                this.volMultiplier.LoadMultipliers = value;
            }
        }

        /// <summary>
        /// Same pattern as CaseMultiplierList: with loading on, an empty cache causes a read; with
        /// loading off, an empty list is created and the database is never touched.
        /// </summary>
        public phdBaseListCl<caseVolumeMultiStruc> VolumeMultiplierList {
            get {
                if (this.LoadMultipliers) {
                    if (this.volMultiplier.multiplierList.Count > 0)
                        return this.volMultiplier.multiplierList;
                    else
                        return this.GetVolumeMultipliers();
                }
                else {
                    if (volMultiplier.multiplierList == null)
                        this.volMultiplier.multiplierList = new phdBaseListCl<caseVolumeMultiStruc>();
                    return this.volMultiplier.multiplierList;
                }
            }
        }

        public void ClearVolumeMultipliers() {
            if (volMultiplier != null)
                this.volMultiplier.Clear();
        }

        public int CountVolumeMultipliers() {
            int count = 0;
            if (volMultiplier != null)
                count = this.volMultiplier.Count;
            return count;
        }

        /// <summary>
        /// Creates the helper on first use and reads from the database each time it is called.
        /// </summary>
        public phdBaseListCl<caseVolumeMultiStruc> GetVolumeMultipliers() {
            if (volMultiplier == null)
                this.volMultiplier = new volumeMultiplier(this.phdAdo);
            this.volMultiplier.readVolumeMultipliers("Cases.readVolumeMultipliers");
            return this.volMultiplier.multiplierList;
        }

        /// <summary>
        /// Writes only when the helper exists, using the volume multiplier upsert procedure.
        /// </summary>
        public void WriteVolumeMultipliers() {
            if (volMultiplier != null)
                this.volMultiplier.writeMultipliers("cases.upsert_volumeMultipliers", "cases.VolumeMultiplierType", "Unable to save vVolume Multipliers.");
        }
        #endregion


        #region - case over rides - qualifierId is an optional parameter that defaults to the current users settings. The user can pass a qualifierId
        /// <summary>
        /// Empties the override variable list and resets copyFromSb, so later reads start with no
        /// rows.
        /// </summary>
        public void ClearVariables() {
            this.caseOverRides.staticVariables.Clear();
            this.caseOverRides.copyFromSb = false;

        }

        /// <summary>
        /// A qualifierId of zero or less means "use the user's current settings". In that case the
        /// read fills the shared staticVariables list and that list itself is returned. A positive
        /// id returns the list produced by the qualifier-specific read.
        /// </summary>
        public phdBaseListCl<CaseOverStaticVarStruc> copyCaseOverrideQualifier(int qualifierId = 0) {
            phdBaseListCl<CaseOverStaticVarStruc> outList;
            if (qualifierId > 0)
                outList = this.caseOverRides.ReadCaseOverVariables(currentUser.ScenarioId, currentUser.CurrentCaseId, qualifierId);
            else {
                this.caseOverRides.ReadCaseOverVariables(currentUser.ScenarioId, currentUser.CurrentCaseId);
                outList = this.caseOverRides.staticVariables;
            }
            return outList;

        }

        /// <summary>
        /// Reads the static variables of one cash template for the current scenario and case.
        /// </summary>
        public void readStaticVariableOnly(int cashTemplateId) {
            this.caseOverRides.readStaticVariableOnly(cashTemplateId, this.currentUser.ScenarioId, this.currentUser.CurrentCaseId);
        }
        /// <summary>
        /// Same branching as copyCaseOverrideQualifier. With the default qualifier, the caller gets
        /// the class's own staticVariables list, so changes the caller makes are seen by
        /// WriteCaseoverrides.
        /// </summary>
        public phdBaseListCl<CaseOverStaticVarStruc> ReadCaseOverrides(int qualifierId = 0) {
            phdBaseListCl<CaseOverStaticVarStruc> cashtemplateList;
            if (qualifierId > 0)
                cashtemplateList = this.caseOverRides.ReadCaseOverVariables(currentUser.ScenarioId, currentUser.CurrentCaseId, qualifierId);
            else {
                this.caseOverRides.ReadCaseOverVariables(currentUser.ScenarioId, currentUser.CurrentCaseId);
                cashtemplateList = this.caseOverRides.staticVariables;

            }
            return cashtemplateList;

        }


        /// <summary>
        /// Creates the override helper on demand, so this can be called before any other override
        /// read.
        /// </summary>
        public CaseOverStaticVarStruc readNewModelStaticVar(int modelcashTemplateId, int corpStaticVariableId, int qualifierId = 0) {
            if (this.caseOverRides == null)
                this.caseOverRides = new CaseOverStaticVarClass(this.PhdAdo);

            return this.caseOverRides.readNewModelStaticVar(modelcashTemplateId, corpStaticVariableId, qualifierId);
        }

        /// <summary>
        /// Converts an override into a corporate static variable and passes it to the shared
        /// CorpStaticVarClass instance. An id of 0 or less is marked Insert and a positive id is
        /// marked Change, so setById can tell a new record from an existing one. IsCashFormula is
        /// always set to true.
        /// </summary>
        public void setXamlById(CaseOverStaticVarStruc struc) {
            CorpStaticVarClass staticVarClass = CorpStaticVarClass.CorpStaticVarClassInstance;
            CorpStaticVariableStruc corpStaticVariableStruc = new CorpStaticVariableStruc();
            corpStaticVariableStruc.CorpStaticVariableId = struc.StaticVariableId;
            corpStaticVariableStruc.Label = struc.StaticVariableLabel;
            corpStaticVariableStruc.ModelDeckId = struc.ModelDeckId;
            corpStaticVariableStruc.xmal = struc.xmal;
            corpStaticVariableStruc.CanOverride = struc.CanOverRide;
            if (corpStaticVariableStruc.CorpStaticVariableId <= 0)
                corpStaticVariableStruc.Status = RecordStatus.Insert;
            else
                corpStaticVariableStruc.Status = RecordStatus.Change;
            corpStaticVariableStruc.TypeOf = struc.TypeOf;
            corpStaticVariableStruc.IsCashFormula = true;
            corpStaticVariableStruc = staticVarClass.setById(corpStaticVariableStruc);
        }
        /// <summary>
        /// Looks up the model deck by key. A result with ModelDeckId of 0 or less is treated as not
        /// found and cleared, so callers get an empty struc rather than partial data.
        /// </summary>
        public ModelDeckEditorStruc getOverRideModelDeck(int modelDeckId) {
            ModelDeckEditorStruc outStruc = new ModelDeckEditorStruc();
            outStruc = ModelDeckEditorClass.ModelDeckEditorClassInstance.getByPkValue(modelDeckId, this.PhdAdo);
            if (outStruc.ModelDeckId <= 0)
                outStruc.Clear();
            return outStruc;
        }

        /// <summary>
        /// Builds the static variable and deck pair that an editor uses for one case override. The
        /// deck id and start date link id both come from the override's own model and link-date
        /// ids.
        /// </summary>
        public StaticVarDeckStruc getOverRideModelDeck(CaseOverStaticVarStruc struc) {
            StaticVarDeckStruc deckStruc = new StaticVarDeckStruc();
            deckStruc.CorpStaticVariable = new CorpStaticVariableStruc();
            deckStruc.CorpStaticVariable.CorpStaticVariableId = struc.StaticVariableId;
            deckStruc.CorpStaticVariable.IsCaseOverride = true;
            deckStruc.CorpStaticVariable.TypeOf = struc.TypeOf;
            deckStruc.CorpStaticVariable.Label = struc.StaticVariableLabel;
            deckStruc.ModelDeck = new ModelDeckEditorStruc();
            deckStruc.ModelDeck.ModelDeckId = struc.CaseOverModelId;
            deckStruc.ModelDeck.LinkDateId = struc.CaseOverLinkDateId;
            deckStruc.ModelDeck.StartDate = new CorpLinkDateStruc();
            deckStruc.ModelDeck.StartDate.LinkDateId = struc.CaseOverLinkDateId;
            deckStruc.ModelDeck.StartDate.LinkDate = struc.LinkDate.LinkDate;
            deckStruc.ModelDeck.StartDate.LinkType = struc.LinkDate.LinkType;
            deckStruc.ModelDeck.Segments = new phdBaseListCl<ModelDeckSegmentEditorStruc>();
            for (int i = 0; i < struc.CaseOverrideSegments.Count; i++) {
                ModelDeckSegmentEditorStruc sstruc = new ModelDeckSegmentEditorStruc();
                sstruc.Length = struc.CaseOverrideSegments[i].modelDecklength;
                sstruc.ModelDeckId = struc.CaseOverModelId;
                sstruc.ModelDeckSegmentId = struc.CaseOverrideSegments[i].ModelDeckSegmentId;
                sstruc.Sequence = struc.CaseOverrideSegments[i].modelDeckSequence;
                sstruc.SegmentValue = struc.CaseOverrideSegments[i].SegmentValue;
                // Segments are marked Clean and added with AddFromRead, so the copied segments do
                // not count as user edits.
                sstruc.Status = RecordStatus.Clean;
                deckStruc.ModelDeck.Segments.AddFromRead(sstruc);
            }
            return deckStruc;
        }
        /// <summary>
        /// Does nothing when there are no override variables. If the fiscal-models primary flag is
        /// set, each override is deleted and the method returns without writing. Otherwise the
        /// overrides are written under fiscalModelsQualId.
        /// </summary>
        internal void WriteCaseoverrides() {
           
            if (this.caseOverRides.staticVariables.Count > 0) {
                if (this.clearFiscalModelsPrimary) {
                    // The loop runs from the last index down to 0, so entries not yet visited keep
                    // their indexes even if a delete removes an item from the list.
                    for (int i = this.caseOverRides.staticVariables.Count - 1; i >= 0; i--) {
                        this.caseOverRides.DeleteOverride(this.caseOverRides.staticVariables[i], CurrentUserClass.Instance.ScenarioId, CurrentUserClass.Instance.CurrentCaseId);
                    }
                    return;
                }

                this.caseOverRides.WriteOverrides(this.currentUser.ScenarioId, this.currentUser.CurrentCaseId, this.fiscalModelsQualId, this.caseOverRides.rfCompleted);
            }
        }
        /// <summary>
        /// Returns false for an index out of range or for a variable with no model segments, and
        /// true only after copying. Example: with 3 variables, an ndx of 3 returns false.
        /// </summary>
        public bool ModelToCaseoverRideVar(int ndx) {
            if (ndx < 0 || ndx >= this.caseOverRides.staticVariables.Count)
                return false;
            if (this.caseOverRides.staticVariables[ndx].ModelSegments.Count <= 0)
                return false;
            this.caseOverRides.CopyModelToCase(ndx);
            return true;
        }
        /// <summary>
        /// Finds the variable by model cash template id and static variable id with BinarySearch,
        /// so staticVariables must be sorted by the struc's comparison. A negative search result
        /// (not found) leaves everything unchanged.
        /// </summary>
        public void ModelToCaseoverRideVar(int modelCashTemplateId, int corpStaticVariableId) {
            CaseOverStaticVarStruc struc = new CaseOverStaticVarStruc();
            struc.ModelCashTemplateId = modelCashTemplateId;
            struc.StaticVariableId = corpStaticVariableId;
            int recNdx = this.caseOverRides.staticVariables.BinarySearch(struc);
            if (recNdx >= 0)
                this.ModelToCaseoverRideVar(recNdx);
        }
        #endregion - case over rides -

        #region - prms -
        /// <summary>
        /// Reloads the PRMS labels and ids of the current case into both the case general info row
        /// and prmsStruc. The connection is opened only if it is not already open, and only a
        /// connection opened here is closed. If no row comes back, both targets keep their old
        /// values. Any failure is rethrown with the original exception as its inner exception.
        /// </summary>
        internal void loadPrmsForClear() {
            bool doClose = false;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
            phdAdo.AddInputParameter<int>("incaseId", currentUser.CurrentCaseId);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "Cases.loadPrmsForClear";
            try {
                if (this.phdAdo.State != System.Data.ConnectionState.Open) {
                    this.PhdAdo.openConnection();
                    doClose = true;
                }
                this.phdAdo.ExecuteReader();
                if (this.phdAdo.Read()) {
                    this.primePrmsGenInfo();
                    this.primePrmsStructure();
                }
                // The finally block still runs after this return, so a connection opened here is
                // always closed.
                return;
            }
            catch (Exception e) {
                throw new Exception("Unable to reload the PRMS values.", e);
            }
            finally {
                if (doClose)
                    PhdAdo.closeConnection();
            }

        }
        /// <summary>
        /// Needs a reader that is positioned on a row and a WorkList that has an element 0. Columns
        /// 0 to 5 alternate as sort number then label for classification, reserve class and reserve
        /// category. The edited copy is stored back into WorkList[0] at the end.
        /// </summary>
        private void primePrmsGenInfo() {
            CaseCasesStruc struc = this.CaseGenInfo.WorkList[0];
            struc.ClassSortNumber = phdAdo.GetInt32(0);
            struc.ClassificationLabel = phdAdo.GetString(1).Trim();
            struc.RsvClassSortNumber = phdAdo.GetInt32(2);
            struc.RsvClassLabel = phdAdo.GetString(3).Trim();
            struc.RsvCatSortNumber = phdAdo.GetInt32(4);
            struc.RsvCatLabel = phdAdo.GetString(5).Trim();
            this.CaseGenInfo.WorkList[0] = struc;
        }

        /// <summary>
        /// Reads the same six columns as primePrmsGenInfo into a new prmsStruc: classification maps
        /// to classification, the reserve class to category and the reserve category to
        /// subcategory.
        /// </summary>
        private void primePrmsStructure() {
            this.prmsStruc = new PRMSQualifierStruc();
            this.prmsStruc.classificationId = phdAdo.GetInt32(0);
            this.prmsStruc.classification = phdAdo.GetString(1).Trim();
            this.prmsStruc.categoryId = phdAdo.GetInt32(2);
            this.prmsStruc.category = phdAdo.GetString(3).Trim();
            this.prmsStruc.subcategoryId = phdAdo.GetInt32(4);
            this.prmsStruc.subcategory = phdAdo.GetString(5).Trim();
        }

        /// <summary>
        /// Sends the ids already held in prmsStruc, so prmsStruc must be filled first, for example
        /// by loadPrmsForClear. After the call it clears the ClearPRMSPrimary flag.
        /// </summary>
        private void clearPRMSPrimaryQualifier() {
            this.phdAdo.clearParameters();
            this.phdAdo.AddInputParameter<int>("inScenId", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);
            this.phdAdo.AddInputParameter<int>("inCaseId", PRIVARA.Common.CurrentUserClass.Instance.CurrentCaseId);
            this.phdAdo.AddInputParameter<int>("inQualifierId", PRIVARA.Common.CurrentUserClass.Instance.PRMSQualifierId);


            this.phdAdo.AddInputParameter<int>("inClassSortNumber", this.prmsStruc.classificationId);
            this.phdAdo.AddInputParameter<int>("inRsvClassSortNumber", this.prmsStruc.categoryId);
            this.phdAdo.AddInputParameter<int>("inRsvCatSortNumber", this.prmsStruc.subcategoryId);
            this.phdAdo.CmdType = CommandType.StoredProcedure;
            this.phdAdo.CmdText = "qualifierSb.clearPRMS";
            this.phdAdo.ExecuteNonQuery();
            this.phdAdo.CloseReader();
            this.ClearPRMSPrimary = false;
        }

        /// <summary>
        /// Copies the PRMS values of the given qualifier into the case general info row and marks
        /// it Change, so the next save writes them. An unknown qualifier copies a classification id
        /// of -1.
        /// </summary>
        private void copyPRMS(qualifierStatusBarStruc struc) {
            this.prmsStruc = this.readCasePRMS(struc);
            CaseCasesStruc cStruc = this.CaseGenInfo.WorkList[0];
            cStruc.ClassSortNumber = this.prmsStruc.classificationId;
            cStruc.ClassificationLabel = this.prmsStruc.classification;
            cStruc.RsvClassSortNumber = this.prmsStruc.categoryId;
            cStruc.RsvClassLabel = this.prmsStruc.category;
            cStruc.RsvCatSortNumber = this.prmsStruc.subcategoryId;
            cStruc.RsvCatLabel = this.prmsStruc.subcategory;
            cStruc.Status = RecordStatus.Change;
            this.CaseGenInfo.WorkList[0] = cStruc;
        }

        /// <summary>
        /// Reuses the existing prmsStruc when there is one. This procedure returns each label
        /// before its id, which is the reverse of loadPrmsForClear's column order. The connection
        /// is always opened and closed here.
        /// </summary>
        public PRMSQualifierStruc readCasePRMS(qualifierStatusBarStruc struc) {
            if (prmsStruc == null)
                this.prmsStruc = new PRMSQualifierStruc();
            this.phdAdo.clearParameters();
            this.phdAdo.AddInputParameter<int>("inScenId", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);
            this.phdAdo.AddInputParameter<int>("inQualId", struc.QualifierId);
            this.phdAdo.AddInputParameter<int>("inCaseId", PRIVARA.Common.CurrentUserClass.Instance.CurrentCaseId);
            this.phdAdo.CmdType = CommandType.StoredProcedure;
            this.phdAdo.CmdText = "QualifierSb.prmsByQualifier";
            this.phdAdo.openConnection();
            this.phdAdo.ExecuteReader();
            if (this.phdAdo.Read()) {
                this.prmsStruc.classification = phdAdo.GetString(0).Trim();
                this.prmsStruc.classificationId = phdAdo.GetInt32(1);
                this.prmsStruc.category = phdAdo.GetString(2).Trim();
                this.prmsStruc.categoryId = phdAdo.GetInt32(3);
                this.prmsStruc.subcategory = phdAdo.GetString(4).Trim();
                this.prmsStruc.subcategoryId = phdAdo.GetInt32(5);
            }
            else {
                // When no row is found, only the classification fields are set to these marker
                // values; the category and subcategory keep whatever they held before.
                this.prmsStruc.classification = "None or Invalid Qualifier Id.";
                this.prmsStruc.classificationId = -1;
            }
            phdAdo.closeConnection();
            return this.prmsStruc;
        }
        #endregion prms

        #region - reference lines -
        /// <summary>
        /// Delegates to the reference line helper; readReferenceLines fills this list and
        /// writeCaseReferenceLines saves it.
        /// </summary>
        public phdBaseListCl<CaseReferenceLine> ReferenceLines {
            get {
                return this.referenceLines.RefLines;
            }
        }
        public void readReferenceLines() {
            this.referenceLines.readReferenceLines();
        }
        public void writeCaseReferenceLines() {
            this.referenceLines.writeCaseReferenceLines();
        }
        #endregion - reference lines -

        /// <summary>
        /// Does nothing for a product without segments. The projection is found by qualifier id and
        /// product id. When found, the product takes the stored ModelProjectionId, and the lock
        /// flag, begin cum from the first segment and the start date are copied into the stored
        /// entries.
        /// </summary>
        public void UpdateForecastProduct(ForecastProduct product) {
            if (product.Segments == null || product.Segments.Count <= 0)
                return;
            int mtcppNdx;
            CaseProductProjectionStruc cppStruc = new CaseProductProjectionStruc();
            ModelProjectionStruc modStruc = new ModelProjectionStruc();

            cppStruc.CaseProjectionQualifierId = product.CaseProjectionQualifierId;
            cppStruc.ProductId = product.ProductId;
            mtcppNdx = this.FindCpp(ref cppStruc);
            if (mtcppNdx >= 0) {
                cppStruc = this.caseProjections[0].productProjectionList[mtcppNdx];
                modStruc = cppStruc.modelProjections[0];
                if (modStruc.ModelProjectionId != product.ModelProjectionId)
                    product.ModelProjectionId = modStruc.ModelProjectionId;
            }
            // A record still pending Insert keeps that status, so a new row is not changed into an
            // update before it exists.
            if (cppStruc.LockMajorEUR != product.LockMajEUR) {
                cppStruc.LockMajorEUR = product.LockMajEUR;
                if (cppStruc.Status != RecordStatus.Insert)
                    cppStruc.Status = RecordStatus.Change;
            }
            // setLinkDate needs an existing start date object to fill.
            if (modStruc.StartDate == null)
                modStruc.StartDate = new CorpLinkDateStruc();
            modStruc.BeginCum = product.Segments[0].BegCum;
            this.setLinkDate(modStruc.StartDate, product.ProjectionStartDate);
            // The edited copies are stored back into the lists, first the model projection and
            // then the product projection.
            cppStruc.modelProjections[0] = modStruc;
            this.caseProjections[0].productProjectionList[mtcppNdx] = cppStruc;

        }

        /// <summary>
        /// Adds a graph segment to the case projections. If the product has no projection entry
        /// yet, a new entry, model projection and segment are built, all as new records. Otherwise
        /// only the segment is inserted, and when it is segment 0 the model projection's start date
        /// is also updated. A qualifier id of 0 or less is replaced by the first projection's
        /// qualifier id.
        /// </summary>
        public void SegmentWasAdded(ForecastProduct forecastProduct, int segmentIndex) {
            CaseProductProjectionStruc cppStruc = new CaseProductProjectionStruc();
            if (forecastProduct.CaseProjectionQualifierId <= 0)
                forecastProduct.CaseProjectionQualifierId = this.CaseProjections[0].CaseProjectionQualifierId;
            cppStruc.CaseProjectionQualifierId = forecastProduct.CaseProjectionQualifierId;
            cppStruc.ProductId = forecastProduct.ProductId;
            // find the case proy products
            int cppNdx = this.FindCpp(ref cppStruc);
            if (this.caseProjections[0].productProjectionList.Count <= 0 || cppNdx < 0) {
                // add a new one
                this.primeCppStruc(ref cppStruc, forecastProduct);
                ModelProjectionStruc mpStruc = new ModelProjectionStruc();
                this.primeModelProjectionStruc(ref mpStruc, forecastProduct, segmentIndex, true);
                // add the projection,
                ModelProjSegmentStruc segstruc = new ModelProjSegmentStruc();
                PrimeSegmentStruc(ref segstruc, forecastProduct, segmentIndex);
                mpStruc.ProjSegmentList.Add(segstruc);
                cppStruc.modelProjections.Add(mpStruc);
                this.caseProjections[0].productProjectionList.Add(cppStruc);
            }
            else {
                // there is a product so go ahead and add the segment.
                ModelProjectionStruc mpStruc;
                if (forecastProduct.Segments[segmentIndex].SegNdx == 0) {
                    if (this.caseProjections[0].productProjectionList[cppNdx].modelProjections.Count <= 0) {
                        mpStruc = new ModelProjectionStruc();
                        this.primeModelProjectionStruc(ref mpStruc, forecastProduct, segmentIndex, true);
                    }
                    else
                        mpStruc = this.caseProjections[0].productProjectionList[cppNdx].modelProjections[0];
                    // A null StartDate makes the ?. test false, so it goes to this branch and a
                    // new date is created with status Change. A date already pending Insert keeps
                    // Insert so it is not saved as an update.
                    if (mpStruc.StartDate?.Status != RecordStatus.Insert) {
                        if (mpStruc.StartDate == null)
                            mpStruc.StartDate = new CorpLinkDateStruc();
                        this.setLinkDate(mpStruc.StartDate, forecastProduct.Segments[segmentIndex].linkDate);
                        mpStruc.StartDate.Status = RecordStatus.Change;
                    }
                    else {
                        this.setLinkDate(mpStruc.StartDate, forecastProduct.Segments[segmentIndex].linkDate);
                        mpStruc.StartDate.Status = RecordStatus.Insert;
                    }
                    if (this.caseProjections[0].productProjectionList[cppNdx].modelProjections.Count <= 0) {
                        this.caseProjections[0].productProjectionList[cppNdx].modelProjections.Add(mpStruc);
                    }
                    else
                        this.caseProjections[0].productProjectionList[cppNdx].modelProjections[0] = mpStruc;
                }

                ModelProjSegmentStruc segstruc = new ModelProjSegmentStruc();
                PrimeSegmentStruc(ref segstruc, forecastProduct, segmentIndex);
                // The segment is inserted at segmentIndex, so list positions follow the order of
                // the graph's segments.
                this.caseProjections[0].productProjectionList[cppNdx].modelProjections[0].ProjSegmentList.Insert(segmentIndex, segstruc);

            }
            // Marks that the in-memory projections now differ from what was read from disk.
            this.diskReadNeeded = true;
        }

        /// <summary>
        /// Applies an edited graph segment to the stored projection; Clean segments are skipped. It
        /// throws if the projection cannot be found or the start date is null. The product status
        /// is copied as it is, and the model projection becomes Change unless it is pending Insert.
        /// The segment is replaced at its own SegNdx, not at segmentIndex, and the list is marked
        /// dirty.
        /// </summary>
        public void SegmentWasChanged(ForecastProduct forecastProduct, int segmentIndex) {
            int mtcppNdx;
            GraphSegmentInfoStruc gsiStruc;
            CaseProductProjectionStruc cppStruc;
            ModelProjectionStruc modStruc = new ModelProjectionStruc();
            ModelProjSegmentStruc segmStruc = new ModelProjSegmentStruc();
            if (forecastProduct.Segments[segmentIndex].Status == RecordStatus.Clean)
                return;
            gsiStruc = forecastProduct.Segments[segmentIndex];
            mtcppNdx = this.LocateCaseProductProjection(ref gsiStruc);
            if (mtcppNdx < 0)
                throw new Exception("Unable to locate the product projection.");
            if (forecastProduct.ProjectionStartDate == null)
                throw new Exception("Link Date cannot be null or empty.");
            cppStruc = this.caseProjections[0].productProjectionList[mtcppNdx];
            cppStruc.LockMajorEUR = forecastProduct.LockMajEUR;
            cppStruc.Status = forecastProduct.Status;
            this.caseProjections[0].productProjectionList[mtcppNdx] = cppStruc;

            modStruc = this.caseProjections[0].productProjectionList[mtcppNdx].modelProjections[0];
            modStruc.BeginCum = forecastProduct.Segments[segmentIndex].BegCum;
            if (modStruc.Status != RecordStatus.Insert)
                modStruc.Status = RecordStatus.Change;
            this.caseProjections[0].productProjectionList[mtcppNdx].modelProjections[0] = modStruc;

            segmStruc = modStruc.ProjSegmentList[gsiStruc.SegNdx];
            this.PrimeSegmentStructure(ref segmStruc, ref gsiStruc);
            modStruc.ProjSegmentList[gsiStruc.SegNdx] = segmStruc;
            modStruc.ProjSegmentList.ListDirty = true;
            // After the segment is stored, its deck list is cleared and refilled from the graph's
            // deck projections and schedule segments.
            segmStruc.DeckProjectionList.Clear();
            this.primeDeckSegmentList(ref segmStruc, gsiStruc.DeckProjectionList);
            this.primeSchedSegmentList(ref segmStruc, gsiStruc.SchedSegList);
        }
        /// <summary>
        /// Removes a graph segment from the case projections. A product with id 0 or less was never
        /// saved and so has nothing to remove. Deleting the last remaining segment removes the
        /// whole product projection and resets the product's projection id and link date id to -1.
        /// </summary>
        public void SegmentWasDeleted(ForecastProduct forecastProduct, int segmentIndex) {
            int mtcppNdx;
            GraphSegmentInfoStruc gsiStruc = forecastProduct.Segments[segmentIndex];
            if (forecastProduct.ProductId <= 0)
                return;  // product hasn't been saved, therefoward it could not have been added to this.Projections.
            if (gsiStruc.CorpProductId <= 0)
                gsiStruc.CorpProductId = forecastProduct.ProductId;
            mtcppNdx = this.LocateCaseProductProjection(ref gsiStruc);
            int pNdx = this.findProductIndex(ref gsiStruc, mtcppNdx, forecastProduct.ProductId);
            // The lookup throws when the product id is not in element 0's product projection list.
            if (pNdx < 0)
                throw new Exception("Product was not found.");
            if (this.caseProjections[0].productProjectionList[mtcppNdx].modelProjections[0].ProjSegmentList.Count <= 1) {
                this.caseProjections[0].productProjectionList[mtcppNdx].modelProjections[0].ProjSegmentList.RemoveAt(0);
                this.caseProjections[0].productProjectionList[mtcppNdx].modelProjections.RemoveAt(0);
                this.caseProjections[0].productProjectionList.RemoveAt(mtcppNdx);
                forecastProduct.ModelProjectionId = -1;
                forecastProduct.ProjectionStartDate.LinkDateId = -1;
                forecastProduct.Segments[0].Clear();
            }
            else {
                this.caseProjections[0].productProjectionList[mtcppNdx].modelProjections[0].ProjSegmentList.RemoveAt(segmentIndex);
            }
        }
        /// <summary>
        /// Linear search over element 0's product projections by product id. It returns the first
        /// match, or -1 when there is none.
        /// </summary>
        private int findProductIndex(ref GraphSegmentInfoStruc gsiStruc, int cqpNdx, int productId) {
            int retVal = -1;
            for (int i = 0; i < this.caseProjections[0].productProjectionList.Count; i++) {
                if (this.caseProjections[0].productProjectionList[i].ProductId == productId) {
                    retVal = i;
                    break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Fills a new product projection from the forecast product with zero offsets, an empty
        /// model projection list and Insert status, so the next save inserts it rather than
        /// updating it.
        /// </summary>
        private void primeCppStruc(ref CaseProductProjectionStruc cppStruc, ForecastProduct forecastProduct) {
            cppStruc.CaseProductProjectionId = forecastProduct.CaseProductProjectionId;
            cppStruc.ProductId = forecastProduct.ProductId;
            cppStruc.LockMajorEUR = forecastProduct.LockMajEUR;
            cppStruc.StartDateOffset = 0;
            cppStruc.QiOffset = 0;
            cppStruc.BeginCumOffset = 0;
            cppStruc.CaseProjectionQualifierId = forecastProduct.CaseProjectionQualifierId;
            // new
            cppStruc.modelProjections = new phdBaseListCl<ModelProjectionStruc>();
            cppStruc.Status = RecordStatus.Insert;
        }

    }
}
