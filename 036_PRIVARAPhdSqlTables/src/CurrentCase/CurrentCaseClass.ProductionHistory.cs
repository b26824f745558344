/*
 * Fills a graph product's info record from cached case data, and wraps the monthly and test
 * history engines for the rest of the class. The fill helpers look up the projection qualifier,
 * the product projection and the display settings in in-memory lists, using binary searches and
 * fallback defaults. fillCaseProductProjections uses the CaseProjectionQualifierId that
 * fillCaseProjectionQualifier writes, so the qualifier step has to run first. The store helpers
 * write edits back into caseProjections[0] and modelProjections, where they wait for a later save.
 * Graph test history is cached per completion and product in testHistory. It is loaded by stored
 * procedure on first use and then cut to a date range.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Framework.Dal;

using PRIVARA.Common;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    public partial class CurrentCaseClass
    {
        /// <summary>
        /// Copies the product's projection settings into workStruc. Cash formulas and a qualifier
        /// index of -1 both get the same defaults: ids of -1, CumBased, Hist_Sched, unlocked and
        /// unpublished. Otherwise the lookup always searches caseProjections[0], whatever cpqIndex
        /// is. A product id of zero or less leaves workStruc untouched. A failed lookup changes
        /// only IsPublished.
        /// </summary>
        private void fillCaseProductProjections(ref GraphProductInfoStruc workStruc, int cpqIndex)
        {
            ModelProjectionStruc modelProjectionStruc = new ModelProjectionStruc();
            // Only the qualifier id and product id are set before the search, so these two fields
            // are the whole lookup key.
            CaseProductProjectionStruc cppStruc = new CaseProductProjectionStruc();

            if (workStruc.IsCashFormula)
            {
                workStruc.LockMajEUR = false;
                workStruc.CaseBasisId = -1;
                workStruc.CaseProductId = -1;
                workStruc.ProjectionBasis = ProjectionBasisEnum.CumBased;
                workStruc.TypeHist = History_BasisEnum.Hist_Sched;
                workStruc.CaseQualifeirProductId = -1;
                workStruc.ModelsProjectionId = -1;
                workStruc.IsPublished = false;
                return;
            }

            // A qualifier index of -1 takes the same defaults as a cash formula and skips the
            // product search.
            if (cpqIndex == -1)
            {
                workStruc.LockMajEUR = false;
                workStruc.CaseBasisId = -1;
                workStruc.CaseProductId = -1;
                workStruc.ProjectionBasis = ProjectionBasisEnum.CumBased;
                workStruc.TypeHist = History_BasisEnum.Hist_Sched;
                workStruc.CaseQualifeirProductId = -1;
                workStruc.ModelsProjectionId = -1;
                workStruc.IsPublished = false;
                return;
            }

            if (workStruc.CorpProductId > 0)
            {
                cppStruc.CaseProjectionQualifierId = workStruc.CaseProjectionQualifierId;
                cppStruc.ProductId = workStruc.CorpProductId;
                // BinarySearch gives a non-negative index on a match and a negative value
                // otherwise. It only finds the row if the list is ordered the same way the search
                // compares keys.
                int rndx = caseProjections[0].productProjectionList.BinarySearch(cppStruc);
                if (rndx >= 0)
                {
                    workStruc.LockMajEUR = caseProjections[0].productProjectionList[rndx].LockMajorEUR;
                    workStruc.CaseProductId = caseProjections[0].productProjectionList[rndx].ProductId;
                    workStruc.ProjectionBasis = caseProjections[0].productProjectionList[rndx].ProjectionBasis;
                    workStruc.TypeHist = caseProjections[0].productProjectionList[rndx].HistoryBasis;
                    // The model projection index is kept as ModelsProjectionId; storeCumXId later
                    // uses this value to find entries in modelProjections.
                    workStruc.ModelsProjectionId = caseProjections[0].productProjectionList[rndx].ModelProjectionIndex;
                    workStruc.IsPublished = false;

                    return;
                }
                else
                {
                    modelProjectionStruc.ModelProjectionId = 0;
                    workStruc.IsPublished = false;
                }
            }
        }

        /// <summary>
        /// Finds the caseProjections entry for this case and the working qualifier, and copies its
        /// precedence flag and qualifier id into workStruc. Cash formulas return 0 without a search
        /// and get a qualifier id of -1. A missing entry throws, so the method never returns a
        /// negative index.
        /// </summary>
        private int fillCaseProjectionQualifier(ref GraphProductInfoStruc workStruc)
        {
            int npqndx = 0;
            CaseProjectionQualifierStruc cpqStruc = new CaseProjectionQualifierStruc();
            if (workStruc.IsCashFormula)
            {
                workStruc.ProjHasPrecedence = false;
                workStruc.CaseProjectionQualifierId = -1;
                return npqndx;
            }
            cpqStruc.CaseCaseId = CaseCaseId;
            // This call may hit the database; the result is cached per case and scenario.
            cpqStruc.CorpQualifierId = GetProjectionQualifierWD();
            npqndx = caseProjections.BinarySearch(cpqStruc);
            if (npqndx >= 0)
            {
                workStruc.ProjHasPrecedence = caseProjections[npqndx].ProjectionHasPrecedence;
                workStruc.CaseProjectionQualifierId = caseProjections[npqndx].CaseProjectionQualifierId;
                workStruc.SaveQualifierId = cpqStruc.CorpQualifierId;
                // The parent date comes from element 0 shifted by its recompletion offset in days.
                // For example, an offset of 30 moves it 30 days later; a negative offset moves it
                // earlier.
                workStruc.ParentEcl = caseProjections[0].ParentEcl.AddDays(caseProjections[0].RecompletionOffset);
            }
            else
            {
                // Reaching here means the case projections were not loaded for this case and
                // qualifier; the caller gets an exception instead of a partly filled record.
                throw (new Exception("Case Projections were not not loaded for this Case.  Product information is missing."));
            }
            return npqndx;
        }

        /// <summary>
        /// Returns the working projection qualifier id and caches it in currentProjQualId. The
        /// stored procedure runs again only when the user's current case or scenario differs from
        /// the cached pair, or when the cached id is zero or less. A procedure result of 0
        /// therefore causes a query on every call.
        /// </summary>
        internal int GetProjectionQualifierWD()
        {
            int retVal = 0;

            if ((projectQualCaseId != currentUser.CurrentCaseId) || (projectQualScenId != currentUser.ScenarioId) || (currentProjQualId <= 0))
            {
                // The case and scenario are recorded before the query, so the next call compares
                // against this pair.
                projectQualScenId = currentUser.ScenarioId;
                projectQualCaseId = currentUser.CurrentCaseId;

                phdAdo.clearParameters();
                PhdAdo.AddInputParameter("inScenId", currentUser.ScenarioId);
                // The procedure gets CaseCaseId, while the cache check compares
                // currentUser.CurrentCaseId.
                PhdAdo.AddInputParameter("inCaseId", CaseCaseId);

                retVal = phdAdo.callScalar<int>("get_ProjectionQaulifierWD");
                currentProjQualId = retVal;
            }
            else
            {
                retVal = currentProjQualId;
            }

            return retVal;
        }

        /// <summary>
        /// Copies line, colour and symbol settings from prodDisplay.prodDisplayList into workStruc.
        /// It first tries the product's own type, stream and interest. It then retries with a
        /// fallback type (Test when ZoneId is positive, otherwise MonthlySched), stream 0 and
        /// Int_CoWI. If both miss, fixed purple styling is used. When the display list is empty,
        /// workStruc is not changed at all.
        /// </summary>
        private void fillCorpProductDisplay(ref GraphProductInfoStruc workStruc)
        {
            bool isEmpty = false;
            CorpProductDisplayStruc cpdStruc = new CorpProductDisplayStruc();

            if (prodDisplay.prodDisplayList.Count > 0)
            {
                cpdStruc.CorpProductId = workStruc.CorpProductId;
                cpdStruc.ProdType = (int)workStruc.ProdType;
                cpdStruc.CorpStreamId = workStruc.CorpStreamId;
                cpdStruc.StreamInterest = workStruc.StreamInterest;
                try
                {
                    // A missing key surfaces here as an exception, which is what sends control
                    // into the fallback lookup.
                    cpdStruc = prodDisplay.prodDisplayList[cpdStruc];
                }
                catch (Exception)
                {
                    if (workStruc.ZoneId > 0)
                    {
                        // The fallback keeps the same CorpProductId and only changes type, stream
                        // and interest.
                        cpdStruc.ProdType = (int)GraphProdTypeEnum.Test;
                    }
                    else
                    {
                        cpdStruc.ProdType = (int)GraphProdTypeEnum.MonthlySched;
                    }
                    cpdStruc.CorpStreamId = 0;
                    cpdStruc.StreamInterest = Stream_InterestEnum.Int_CoWI;
                    try
                    {
                        cpdStruc = prodDisplay.prodDisplayList[cpdStruc];
                    }
                    catch (Exception)
                    {
                        isEmpty = true;
                    }
                }
                if (isEmpty && workStruc.ProductType != Product_TypesEnum.Pseudo)
                {
                    workStruc.ProductColor = Colors.Purple;
                    workStruc.PrintColor = Colors.Purple;
                    workStruc.ProductLine = 7;
                    workStruc.ProductPLine = 0;
                    workStruc.ProductSymbol = 8;
                    workStruc.ProjOverHist = true;
                    workStruc.HistSym = false;
                    workStruc.ProjSym = false;
                    workStruc.SaveQualifierId = workStruc.QualifierId;
                    return;
                }
                else
                if (isEmpty && workStruc.ProductType == Product_TypesEnum.Pseudo)
                {
                    cpdStruc.Clear();
                    workStruc.ProductColor = Colors.Purple;
                    workStruc.PrintColor = Colors.Purple;
                    workStruc.ProductLine = 7;
                    workStruc.ProductPLine = 0;
                    workStruc.ProductSymbol = 8;
                    workStruc.ProjOverHist = true;
                    workStruc.HistSym = false;
                    workStruc.ProjSym = false;
                    workStruc.SaveQualifierId = workStruc.QualifierId;
                    return;
                }
                // After a fallback hit, ProdType changes to the fallback type (Test or
                // MonthlySched), not the product's original type.
                workStruc.ProdType = (GraphProdTypeEnum)cpdStruc.ProdType;
                workStruc.ProductColor = cpdStruc.ProductColor;
                workStruc.PrintColor = cpdStruc.PrintColor;
                workStruc.ProductLine = cpdStruc.ProductLine;
                workStruc.ProductPLine = cpdStruc.ProductPLine;
                workStruc.ProductSymbol = cpdStruc.ProductSymbol;
                workStruc.ProjOverHist = cpdStruc.ProjOverHist;
                workStruc.HistSym = cpdStruc.HistSym;
                workStruc.ProjSym = cpdStruc.ProjSym;
                // Every path that reads the display list saves QualifierId into SaveQualifierId.
                workStruc.SaveQualifierId = workStruc.QualifierId;
            }
        }

        /// <summary>
        /// Gives a product with no stored results usable defaults. Start and end dates come from
        /// test data when ZoneId is positive and are otherwise the default date. Volumes are
        /// zeroed, all projection and formula date bounds are set to the default date, and
        /// NeedsUpdate is set.
        /// </summary>
        private void fillUnknowns(ref GraphProductInfoStruc retStruc)
        {
            if (retStruc.ZoneId > 0)
            {
                GetTestProductionDates(ref retStruc);
            }
            else
            {
                retStruc.Sop = PRIVARA.Common.CurrentUser.DefaultDate;
                retStruc.Eop = PRIVARA.Common.CurrentUser.DefaultDate;
            }

            retStruc.EurVol = 0;
            retStruc.OrigCum = 0;
            retStruc.OrigUlt = 0;
            retStruc.MinProjDate = PRIVARA.Common.CurrentUser.DefaultDate;
            retStruc.MaxProjDate = PRIVARA.Common.CurrentUser.DefaultDate;
            retStruc.MinFormDate = PRIVARA.Common.CurrentUser.DefaultDate;
            retStruc.MaxFormDate = PRIVARA.Common.CurrentUser.DefaultDate;
            retStruc.NeedsUpdate = true;
        }

        private void GetTestProductionDates(ref GraphProductInfoStruc workStruc)
        {
            // CorpProductId goes into GetStartDate's completionId parameter and ZoneId into its
            // productId parameter. A negative CorpProductId yields the default date.
            workStruc.Sop = GetStartDate(workStruc.CorpProductId, workStruc.ZoneId);
            workStruc.Eop = GetEndDate(workStruc.CorpProductId, workStruc.ZoneId);
        }


        /// <summary>
        /// Writes the projection edit back by way of storeLockMajorEur, which copies
        /// workStruc.LockMajEUR into the matching cached product projection row.
        /// </summary>
        private void storeProjectionBasis(ref GraphProductInfoStruc workStruc)
        {
            storeLockMajorEur(ref workStruc, true);
        }

        /// <summary>
        /// Sets CumXProductId on every modelProjections entry whose ModelProjectionId matches
        /// workStruc.ModelsProjectionId. The binary search only decides whether to scan; the scan
        /// then updates all matching entries, not just the one found.
        /// </summary>
        private void storeCumXId(ref GraphProductInfoStruc workStruc)
        {
            ModelProjectionStruc mptStruc = new ModelProjectionStruc();

            mptStruc.ModelProjectionId = workStruc.ModelsProjectionId;
            int mptndx = modelProjections.BinarySearch(mptStruc);
            if (mptndx >= 0)
            {
                for (int i = 0; i < modelProjections.Count; i++)
                {
                    mptStruc = modelProjections[i];
                    if (mptStruc.ModelProjectionId == workStruc.ModelsProjectionId)
                    {
                        mptStruc.CumXProductId = workStruc.CumXProd;
                        // Each updated entry is stored back into the list by index.
                        modelProjections[i] = mptStruc;
                    }
                }
            }
        }

        /// <summary>
        /// Copies workStruc.LockMajEUR into the product projection row for this qualifier and
        /// product in caseProjections[0], and flags the row for saving. Nothing changes if no row
        /// matches.
        /// </summary>
        private void storeLockMajorEur(ref GraphProductInfoStruc workStruc, bool projection)
        {
            CaseProductProjectionStruc cppStruc = new CaseProductProjectionStruc();

            cppStruc.CaseProjectionQualifierId = workStruc.CaseProjectionQualifierId;
            cppStruc.ProductId = workStruc.CorpProductId;
            int rndx = caseProjections[0].productProjectionList.BinarySearch(cppStruc);
            // If the binary search misses, a full scan on the same two ids is tried. With several
            // matches, the last one wins.
            if (rndx < 0)
            {
                for (int i = 0; i < caseProjections[0].productProjectionList.Count; i++)
                {
                    if (caseProjections[0].productProjectionList[i].CaseProjectionQualifierId == workStruc.CaseProjectionQualifierId)
                    {
                        if (caseProjections[0].productProjectionList[i].ProductId == workStruc.CorpProductId)
                        {
                            rndx = i;
                        }
                    }
                }
            }
            if (rndx >= 0)
            {
                cppStruc = caseProjections[0].productProjectionList[rndx];
                cppStruc.LockMajorEUR = workStruc.LockMajEUR;
                // A row still pending insertion keeps Insert; any other status becomes Change, so
                // the row is picked up as modified.
                if (cppStruc.Status != RecordStatus.Insert)
                {
                    cppStruc.Status = RecordStatus.Change;
                }
                caseProjections[0].productProjectionList[rndx] = cppStruc;
            }
        }


        public phdBaseListCl<GraphProductInfoStruc> GetTimeBasedProducts(GraphProductInfoStruc struc)
        {
            return graphProductInfoCl.GetTimeBasedProducts(ref struc);
        }


        #region MonthlyHistory

        public List<ProductionColumns> MonthlyDataDisplayList
        {
            get
            {
                return CaseMonthly.DisplayList;
            }
        }

        /// <summary>
        /// Zero or a negative value sets the page size to 100 rather than passing the value on.
        /// </summary>
        public int MonthlyHistoryPageSize
        {
            get
            {
                return CaseMonthly.PageSize;
            }
            set
            {
                if (value <= 0)
                {
                    CaseMonthly.PageSize = 100;
                }
                else
                {
                    CaseMonthly.PageSize = value;
                }
            }
        }

        public int MonthlyHistoryTotalRows
        {
            get
            {
                return CaseMonthly.HistoryTotalRows;
            }
        }

        public DateTime MonthlyHistoryStartDate
        {
            get
            {
                return CaseMonthly.HistoryStartDate;
            }
        }

        public DateTime MonthlyHistoryEndDate
        {
            get
            {
                return CaseMonthly.HistoryEndDate;
            }
        }

        public bool FindNearestMonthlyDate(DateTime d, out int ndx)
        {
            return CaseMonthly.FindNearestDate(d, out ndx);
        }

        public int DoesMonthlyDateExist(DateTime d)
        {
            return CaseMonthly.DoesDateExist(d);
        }

        /// <summary>
        /// Loads monthly history for the user's current case and scenario; forceClear is passed
        /// through to the loader.
        /// </summary>
        public System.Data.DataTable GetMonthlyHistory(bool withForeCasts = true, bool forceClear = false)
        {
            return CaseMonthly.getHistory(currentUser.CurrentCaseId, currentUser.ScenarioId, withForeCasts, forceClear);
        }

        public DateTime StartProduction(string colLabel)
        {
            return CaseMonthly.StartProduction(colLabel);
        }

        public DateTime EndProduction(string colLabel)
        {
            return CaseMonthly.EndProduction(colLabel);
        }

        public DateTime StartProjections(string colLabel)
        {
            return CaseMonthly.StartProjections(colLabel);
        }

        public DateTime EndProjections(string colLabel)
        {
            return CaseMonthly.EndProjections(colLabel);
        }


        public System.Data.DataRow SetMonthlyProductValue(int index, string colLabel, DateTime newValue)
        {
            return CaseMonthly.SetProductValue(index, colLabel, newValue);
        }


        /// <summary>
        /// Does nothing for a null or empty list. For each item, the product is reloaded and then
        /// numberOfRows rows are deleted from the item's RowIndex in its column. Items are
        /// processed in list order.
        /// </summary>
        public void DeleteProductValues(List<IMonthProduction> prodList, int numberOfRows = 1)
        {
            if (prodList == null || prodList.Count <= 0) return;
            for (int i = 0; i < prodList.Count; i++)
            {
                CaseMonthly.ReloadProductForDelete(prodList[i]);
                CaseMonthly.deleteProducts(prodList[i].RowIndex, prodList[i].ColumnName, numberOfRows);
            }
        }

        /// <summary>
        /// Reset Product Values to Projections
        /// </summary>
        /// <param name="prodList">List of IMonthProduction reset Items</param>
        public void ResetProductValues(List<IMonthProduction> prodList)
        {
            // The reset routine is chosen by the monthly engine's current WithForecasts setting,
            // not by a parameter.
            if (CaseMonthly.WithForecasts)
            {
                CaseMonthly.ResetProductValuesWithForecasts(prodList);
            }
            else
            {
                CaseMonthly.ResetProductValues(prodList);
            }
        }

        public System.Data.DataRow MonthlyNewRow(DateTime d)
        {
            return CaseMonthly.NewRow(d);
        }

        /// <summary>
        /// Saves monthly production unless monthly history is incremental. When general info is
        /// incremental, the base case id comes from the incremental properties; otherwise 0 is
        /// passed. CaseCaseId is copied to the engine before setAll, so the save targets this case.
        /// </summary>
        public void writeMonthlyProduction()
        {
            int incrBaseCaseId = 0;

            if (MonthlyHistoryIsIncremental) return;
            if (GenInfoIsIncremental)
            {
                incrBaseCaseId = incrmentalProperties.getProperty(StaticIncrementalPropertyEnum.MonthlyHistory).baseCaseId;
            }

            CaseMonthly.CaseCaseId = CaseCaseId;
            CaseMonthly.setAll(phdAdo, incrBaseCaseId);
        }
        #endregion

        #region CaseProducts

        public bool CaseHasTestProducts { get; internal set; }

        /// <summary>
        /// Each read returns a new empty list.
        /// </summary>
        public phdBaseListCl<CaseProductStruc> xxCaseProductsList
        {
            get
            {
                return new phdBaseListCl<CaseProductStruc>();
            }
        }

        /// <summary>
        /// Builds a key from CaseCaseId and the product id and binary-searches xxCaseProductsList.
        /// </summary>
        public int findCaseProductIndex(int corpProductId)
        {
            CaseProductStruc cpStruc = new CaseProductStruc();
            cpStruc.CaseCaseId = CaseCaseId;
            cpStruc.CorpProductId = corpProductId;
            return xxCaseProductsList.BinarySearch(cpStruc);
        }

        /// <summary>
        /// Returns -1 unless findCaseProductIndex finds the product. A found index is used to read
        /// CorpProductId from the product list of the first model phase config.
        /// </summary>
        public int findCaseProductId(int corpProductId)
        {
            int foundIndex;
            int retVal = -1;

            ModelPhaseConfigProductsStruc mpcpStruc = new ModelPhaseConfigProductsStruc();
            mpcpStruc.CorpProductId = corpProductId;
            foundIndex = modelPhaseConfigCl.WorkList[0].Products.BinarySearch(mpcpStruc);

            foundIndex = findCaseProductIndex(corpProductId);
            if (foundIndex >= 0)
            {
                retVal = modelPhaseConfigCl.WorkList[0].Products[foundIndex].CorpProductId;
            }
            return retVal;
        }

        #endregion

        /// <summary>
        /// Returns true when a binary search of caseProductStreamList by CorpStreamId finds the
        /// given stream id.
        /// </summary>
        private bool CheckForProductStream(ref CaseProductStruc pStruc, int streamId)
        {
            CaseProductStreamStruc cpsStruc = new CaseProductStreamStruc();
            bool wellIsBinCorp = false;

            cpsStruc.CorpStreamId = streamId;
            if (caseProductStreamList.BinarySearch(cpsStruc) >= 0)
            {
                wellIsBinCorp = true;
            }

            return wellIsBinCorp;
        }

        public void readTestProducts(int conventionId = 0)
        {

        }

        #region GraphScenario

        /// <summary>
        /// Gets list of scenarios for a project
        /// </summary>
        /// <returns></returns>
        public phdBaseListCl<CaseScenarioListStruc> getGraphCaseScenList()
        {
            return getGraphCaseScenList(currentUser.ProjectId);
        }
        /// <summary>
        /// A project id of zero or less falls back to the user's current project.
        /// </summary>
        public phdBaseListCl<CaseScenarioListStruc> getGraphCaseScenList(int projId)
        {
            CaseScenarioListStruc csStruc = new CaseScenarioListStruc();
            if (projId <= 0) projId = currentUser.ProjectId;
            return csStruc.readGraphCaseScenList(phdAdo, projId, CaseCaseId);
        }

        #endregion GraphScenario

        #region Case Production
        /// <summary>
        /// Remove any active test history data.  Usually used between Cases in multi-Case data retrieval methods
        /// </summary>
        public void ClearTestHistory()
        {
            CaseTest.Clear();
        }

        public List<ProductionColumns> TestDataDisplayList
        {
            get
            {
                return CaseTest.DisplayList;
            }
        }

        public DataTable TestHistoryTable
        {
            get
            {
                return CaseTest.productionTable;
            }
        }

        /// <summary>
        /// Zero or a negative value falls back to ProductionPageSize.TestHistory.
        /// </summary>
        public int TestHistoryPageSize
        {
            get
            {
                return CaseTest.PageSize;
            }
            set
            {
                if (value <= 0)
                {
                    CaseTest.PageSize = ProductionPageSize.TestHistory;
                }
                else
                {
                    CaseTest.PageSize = value;
                }
            }
        }

        public TestHistorySort TestHistorySortOrder
        {
            get
            {
                return CaseTest.HistorySort;
            }
        }

        public int TestHistoryTotalRows
        {
            get
            {
                return CaseTest.HistoryTotalRows;
            }
        }

        public DateTime TestHistoryStartDate
        {
            get
            {
                return CaseTest.HistoryStartDate;
            }
        }

        public DateTime TestHistoryEndDate
        {
            get
            {
                return CaseTest.HistoryEndDate;
            }
        }

        public List<testProductsUnits> CompletionTestProducts(int completionId)
        {
            return CaseTest.CompletionProducts(completionId);
        }

        public int DoesTestDateExist(DateTime d, TimeSpan t)
        {
            return CaseTest.DoesDateExist(d, t);
        }

        public bool FindNearestTestDate(DateTime d, out int ndx)
        {
            return CaseTest.FindNearestDate(d, out ndx);
        }

        /// <summary>
        /// Loads test history for the listed completions using the first general-info entry's
        /// convention; CaseGenInfo must be loaded. A null or empty list is replaced by every
        /// completion of the case. An empty list passed in is filled in place, so the caller sees
        /// the added ids.
        /// </summary>
        public DataTable GetTestHistory(List<int> completionIds, int numberOfRows = 0, bool forceLoad = false)
        {
            int conventionId;
            List<WellboreCompletionStruc> wcStrucList = new List<WellboreCompletionStruc>();

            if (completionIds == null) completionIds = new List<int>();
            if (completionIds.Count <= 0)
            {
                wcStrucList = GetCaseCompletions();
                for (int i = 0; i < wcStrucList.Count; i++)
                {
                    completionIds.Add(wcStrucList[i].CompletionId);
                }
            }

            conventionId = CaseGenInfo.WorkList[0].CorpConventionId;
            CaseTest.getProduction(completionIds, CaseCaseId, conventionId, numberOfRows, forceLoad);
            return TestHistoryTable;
        }

        /// <summary>
        /// Reloads wellboreCompletions for this case and returns its shared WorkList, which the
        /// next call reloads again.
        /// </summary>
        public List<WellboreCompletionStruc> GetCaseCompletions()
        {
            wellboreCompletions.GetByCase(CaseCaseId);
            return wellboreCompletions.WorkList;
        }

        public DataTable GetTestHistoryToDate(List<int> completionIds, DateTime endDate)
        {
            CaseTest.getProduction(completionIds, CaseCaseId, endDate);
            return TestHistoryTable;
        }

        public DataTable GetTestHistoryRange(List<int> completionIds, DateTime startDate, TimeSpan startTime, DateTime endDate, TimeSpan endTime)
        {
            CaseTest.getProduction(completionIds, CaseCaseId, startDate, startTime, endDate, endTime);
            return TestHistoryTable;
        }

        public DataRow NewRow(string wellNumber, int completionId, DateTime d, TimeSpan t)
        {
            return CaseTest.NewRow(wellNumber, completionId, d, t);
        }

        public DataRow NewRow(string wellNumber, int completionId, DateTime d, TimeSpan t, string colLabel, double newValue)
        {
            return CaseTest.NewRow(wellNumber, completionId, d, t, colLabel, newValue);
        }

        public void SetProductValue(int index, string colLabel, double newValue)
        {
            CaseTest.SetProductValue(index, colLabel, newValue, false);
        }

        public void SetProductValue(int index, string colLabel, string newValue)
        {
            CaseTest.SetProductValue(index, colLabel, newValue);
        }

        public void SetTestProductValue(int index, string colLabel, DateTime newValue)
        {
            CaseTest.SetProductValue(index, colLabel, newValue);        //calls main level function
        }

        public void SetTestProductValue(int index, string colLabel, TimeSpan newValue)
        {
            CaseTest.SetProductValue(index, colLabel, newValue);
        }

        public void InsertProductValue(int index, string colLabel, double newValue)
        {
            CaseTest.InsertProductValue(index, colLabel, newValue);
        }

        public void DeleteTestProduct(int rowIndex, string colLabel)
        {
            CaseTest.deleteProduct(rowIndex, colLabel);
        }

        public void DeleteTestHistoryDate(int ndx)
        {
            // Always throws; callers cannot delete test history rows this way.
            throw new Exception("Row Deletions are not allowed, remove calling code.");
        }

        public bool FindTestHistoryColumnIndex(string colLabel, out int colIndex, out int statusIndex)
        {
            return CaseTest.FindColumnIndex(colLabel, out colIndex, out statusIndex);
        }

        /// <summary>
        /// Each read returns a new empty list.
        /// </summary>
        public phdBaseListCl<testProductsUnits> CaseTestProductsList
        {
            get
            {
                return new phdBaseListCl<testProductsUnits>();
            }
        }

        /// <summary>
        /// Chooses the convention id: an explicit positive value wins, then the first general-info
        /// entry, then 0 when general info is not loaded. CaseCaseId is copied to the engine first
        /// so the lookup uses this case.
        /// </summary>
        public phdBaseListCl<testProductsUnits> CaseTestProducts(int conventionId = 0)
        {
            CaseTest.CaseCaseId = CaseCaseId;
            phdBaseListCl<testProductsUnits> retList;
            if (conventionId <= 0)
            {
                if (CaseGenInfo == null || CaseGenInfo.WorkList == null)
                {
                    retList = CaseTest.getTestProducts(0);
                }
                else
                {
                    retList = CaseTest.getTestProducts(CaseGenInfo.WorkList[0].CorpConventionId);
                }
            }
            else
            {
                retList = CaseTest.getTestProducts(conventionId);
            }
            return retList;
        }

        /// <summary>
        /// A negative completion id returns the default date without asking the test engine;
        /// GetEndDate below follows the same rule.
        /// </summary>
        public DateTime GetStartDate(int completionId, int productId)
        {
            DateTime retDate;
            if (completionId >= 0)
            {
                retDate = CaseTest.GetStartDate(completionId, productId);
            }
            else
            {
                retDate = PRIVARA.Common.CurrentUser.DefaultDate;
            }
            return retDate;
        }

        public DateTime GetEndDate(int completionId, int productId)
        {
            DateTime retDate;
            if (completionId >= 0)
            {
                retDate = CaseTest.GetEndDate(completionId, productId);
            }
            else
            {
                retDate = PRIVARA.Common.CurrentUser.DefaultDate;
            }
            return retDate;
        }
        public void AddTestProduct(int completionId, int productId)
        {
            CaseTest.AddProduct(completionId, productId);
        }

        public void DeleteTestProduct(int completionId, int productId)
        {
            CaseTest.DeleteProduct(completionId, productId);
        }

        public int AddTestHistory(int completionId, int productId, CaseTestHistValueStruc histStruc)
        {
            return CaseTest.AddTestHistory(completionId, productId, histStruc);
        }
        public void writeTestHistory()
        {
            // Incremental test data is not written.
            if (TestDataIsIncremental) return;
            CaseTest.setAll(phdAdo);
        }

        #endregion Case Production

        #region GraphHistory

        /// <summary>
        /// get a list test history record for a completion based on the available date range
        /// </summary>
        /// <param name="completionId"></param>
        /// <param name="productId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public phdBaseListCl<CaseTestHistValueStruc> GetTestHistoryGraph(int completionId, int productId, DateTime startDate, DateTime endDate)
        {
            phdBaseListCl<CaseTestHistValueStruc> retList;
            phdBaseListCl<CaseTestHistValueStruc> hValueCl;
            CaseTestHistValueStruc histStruc;
            CaseTestHistKeyStruc histKey = new CaseTestHistKeyStruc();

            // The cache is created on first use; findList depends on this having happened.
            if (testHistory == null) testHistory = new SortedList<CaseTestHistKeyStruc, phdBaseListCl<CaseTestHistValueStruc>>();
            histKey.CompletionId = completionId;
            histKey.CorpProductId = productId;
            int histIndex = testHistory.IndexOfKey(histKey);
            if (histIndex < 0)
            {
                // The first request for a pair reads it from the database. Later requests reuse
                // the cached list, and this method never refreshes it.
                hValueCl = readTestHistory(histKey);
                testHistory.Add(histKey, hValueCl);
            }
            else
            {
                hValueCl = testHistory.Values[histIndex];
            }

            retList = new phdBaseListCl<CaseTestHistValueStruc>();
            histStruc = new CaseTestHistValueStruc();
            histStruc.TestDate = startDate;
            histStruc.TestTime = new TimeSpan();
            // The range starts at the first record on or after the start date at time zero.
            histIndex = hValueCl.BinarySearch(histStruc);
            // A miss returns the complement of the insertion point, so ~histIndex is the first
            // record after the start key.
            if (histIndex < 0) histIndex = ~histIndex;
            if (histIndex < hValueCl.Count)
            {
                // The scan stops at the first record past endDate, which assumes the records are
                // in date order.
                while (hValueCl[histIndex].TestDate <= endDate)
                {
                    retList.Add(hValueCl[histIndex]);
                    histIndex++;
                    if (histIndex >= hValueCl.Count) break;
                }
            }
            return retList;
        }

        /// <summary>
        /// Runs Cases.LoadTestHistoryGraph for one completion and product, and adds rows in reader
        /// order. Any failure is rethrown as a "Load of test history failed" exception with the
        /// cause attached.
        /// </summary>
        private phdBaseListCl<CaseTestHistValueStruc> readTestHistory(CaseTestHistKeyStruc histKey)
        {
            bool openedDb = false;
            phdBaseListCl<CaseTestHistValueStruc> cl = new phdBaseListCl<CaseTestHistValueStruc>();

            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inCompletionId", histKey.CompletionId);
            phdAdo.AddInputParameter("inProductId", histKey.CorpProductId);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "Cases.LoadTestHistoryGraph";

            try
            {
                // The connection is opened only if it is not already open, and that is recorded so
                // the finally block closes only what was opened here.
                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    openedDb = true;
                }
                phdAdo.ExecuteReader();
                while (phdAdo.Read())
                {
                    CaseTestHistValueStruc hvStruc = fillHistoryStructure();
                    cl.Add(hvStruc);
                }
            }
            catch (Exception ex)
            {
                throw (new Exception("Load of test history failed.", ex));
            }
            finally
            {
                // A connection that was already open before the call stays open for its owner.
                if (openedDb && phdAdo.State != ConnectionState.Closed)
                {
                    phdAdo.closeConnection();
                }
            }

            return cl;
        }

        private CaseTestHistValueStruc fillHistoryStructure()
        {
            // Reads the current row by position: date, time, value, then completion API, wellbore
            // number and product label, each trimmed.
            return new CaseTestHistValueStruc() { TestDate = phdAdo.GetDateTime(0), TestTime = phdAdo.GetTimeSpan(1), TestValue = phdAdo.GetDouble(2), CompletionAPI = phdAdo.GetString(3).Trim(), WellBoreNumber = phdAdo.GetString(4).Trim(), ProductLabel = phdAdo.GetString(5).Trim() };
        }

        /// <summary>
        /// Returns the index of the pair in testHistory, or a negative value if it is not cached.
        /// GetTestHistoryGraph must have created testHistory first.
        /// </summary>
        private int findList(int completionId, int productId)
        {
            CaseTestHistKeyStruc keyStruc = new CaseTestHistKeyStruc();

            keyStruc.CompletionId = completionId;
            keyStruc.CorpProductId = productId;
            return testHistory.IndexOfKey(keyStruc);
        }

        #endregion GraphHistory

        #region Singleton 
        /// <summary>
        /// A single static instance is created when the type is first initialized.
        /// </summary>
        private static readonly CurrentCaseClass instance = new CurrentCaseClass();
        #endregion Singleton 
    }
}
