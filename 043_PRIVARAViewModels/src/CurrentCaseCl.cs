/*
 * Builds and keeps the state of the loaded case, including lazily built lists tied to it: static
 * variable overrides, tranches, balance pools and depreciation pools. Each list is read from the
 * current case data on first access, but while IsLoading is positive a throwaway empty list is
 * returned and nothing is cached. The singleton Instance registers the handlers for case load,
 * case clear, scenario, classification, static-variable segment and read-write events on LclEvent.
 * A load request flows from OnCaseChanging through CaseChanging to LoadWithoutThread, while a
 * clear resets _workStruc and calls ClearLists, which disposes and nulls the cached lists so their
 * getters rebuild them for the next case. Classification, category and subcategory selections
 * cascade in that order, and each refresh moves the stored sort number to the first available item
 * when the stored one is not in the new list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Caliburn.Micro;
using Microsoft.Win32;
using Newtonsoft.Json;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.IRR;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Resources;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Reports;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Has the current case struc and handles read write requests for all current case items
    /// </summary>
    public partial class CurrentCaseCl : PhdBaseCl<CurrentCaseCl>, IDataErrorInfo, IIDCode, IHowItWorks
    {
        #region CurrentCaseClass set get items for iDataErrorInfo
        /// <summary>
        /// This is a list of static variables that are linked to the current case,  "_altStaticVariablesList" controls
        /// what is used in Cash flows or econ engines.
        /// </summary>
        public SortableObservableCollection<CaseOverStaticVarCl> StaticVariables
        {
            // Lookup order: a non-null alternate list is returned as is; otherwise the cached list
            // is rebuilt whenever it is null or empty, so a case with no linked overrides is read
            // again on every get.
            get
            {
                if (_altStaticVariablesList != null)
                    return _altStaticVariablesList;
                if (_staticVariablesList == null || _staticVariablesList.Count == 0)
                {
                    // While loading, a new empty collection is returned and not stored, so the
                    // first get after loading ends still reads the overrides.
                    if (IsLoading > 0)
                        return new SortableObservableCollection<CaseOverStaticVarCl>();
                    _staticVariablesList = new SortableObservableCollection<CaseOverStaticVarCl>();
                    // Keeps only overrides whose ModelCashTemplateId equals the EndId of some case
                    // template link (see ModelIsLinked); a cast to CaseOverStaticVarCl is applied
                    // to each kept item.
                    foreach (var v in CurrentCaseClass.CurrentCaseClassInstance.ReadCaseOverrides(0))
                        if (ModelIsLinked(v.ModelCashTemplateId))
                            _staticVariablesList.Add((CaseOverStaticVarCl) v);
                    // ListChanged is hooked once the list has been filled.
                    _staticVariablesList.AddHandler(ListChanged);
                }
                return _staticVariablesList;
            }
            set { _staticVariablesList = value; }
        }

        /// <summary>
        /// Exposes the backing field directly, bypassing both the alternate list and the lazy
        /// rebuild, so it can return null or an empty list.
        /// </summary>
        public SortableObservableCollection<CaseOverStaticVarCl> StaticVariablesInternal
        {
            get { return _staticVariablesList; }
            set { _staticVariablesList = value; }
        }

        /// <summary>
        /// Unlike the getter, this rebuilds unconditionally, even while loading, and ignores the
        /// alternate list; afterwards FMTaxChanged is fired so listeners can refresh.
        /// </summary>
        public void ResetStaticVariables()
        {
            _staticVariablesList = new SortableObservableCollection<CaseOverStaticVarCl>();
            foreach (var v in CurrentCaseClass.CurrentCaseClassInstance.ReadCaseOverrides(0))
                if (ModelIsLinked(v.ModelCashTemplateId))
                    _staticVariablesList.Add((CaseOverStaticVarCl) v);
            _staticVariablesList.AddHandler(ListChanged);
            var args = new PhdEventArgs<string>("FMTaxChanged", 0);
            EventMgr.Fire("FMTaxChanged", this, args);
        }
        /// <summary>
        /// List of fiscal case views that are now associated with this case, after MajorPhase
        /// see case_PhdHasView 5/1/2014
        /// </summary>
        public ObservableCollection<ViewFormsCl> FiscalTerms
        {
            // Created empty on first read, so callers never see null even after ClearLists has set
            // the field to null.
            get { return _fiscalTerms ?? (_fiscalTerms = new ObservableCollection<ViewFormsCl>()); }
            set { _fiscalTerms = value; }
        }

        /// <summary>
        /// List of traunches associated with this case.
        /// </summary>
        public ModelTrancheViewModel ModelTrancheList
        {
            get
            {
                // Same lazy pattern as StaticVariables, but only a null field triggers a build; a
                // loaded empty tranche list is kept.
                if (_modelTrancheList == null)
                {
                    if (IsLoading > 0)
                        return new ModelTrancheViewModel();
                    _modelTrancheList = new ModelTrancheViewModel();
                    // The handler is hooked before LoadFromCase here, while balance pools hook
                    // theirs after loading; TraunchListChanged returns early whenever Loading is
                    // positive.
                    _modelTrancheList.WorkList.AddHandler(TraunchListChanged);
                    _modelTrancheList.LoadFromCase();
                }
                return _modelTrancheList;
            }

            set { _modelTrancheList = value; }
        }

        /// <summary>
        /// Pushes a changed tranche into CaseEco as an Add. It ignores changes while Loading is
        /// positive, Dirty and BaseClass notifications, and senders that are not ModelTrancheCl. A
        /// failed update is logged with CaseEco.LastError and does not throw.
        /// </summary>
        private static void TraunchListChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Loading > 0)
                return;
            if (e.PropertyName == "Dirty" || e.PropertyName == "BaseClass")
                return;
            if (!(sender is ModelTrancheCl tranches))
                return;
            if (!CaseEco.Instance.UpdateTemplateTranches((ModelTrancheStruc) tranches, ActionType.Add))
                LogCl.Instance.LogMsg(LogSubsysEnum.DataLayer, LogLevelEnum.Error, 0, 0, "CurrentCaseCl.TraunchListChanged", new System.Diagnostics.StackFrame(true).GetFileLineNumber(), 
                    CaseEco.Instance.LastError);
        }

        /// <summary>
        /// List of balance pools associated with this case.
        /// </summary>
        public ModelBalancePoolViewModel ModelBalancePoolList
        {
            get
            {
                // Built once per case; LoadFromCase runs before BalancePoolListChanged is
                // attached.
                if (_modelBalancePoolList == null)
                {
                    if (IsLoading > 0)
                        return new ModelBalancePoolViewModel();
                    _modelBalancePoolList = new ModelBalancePoolViewModel();
                    _modelBalancePoolList.LoadFromCase();
                    _modelBalancePoolList.WorkList.AddHandler(BalancePoolListChanged);
                }
                return _modelBalancePoolList;
            }

            set { _modelBalancePoolList = value; }
        }

        /// <summary>
        /// Handles balance pool edits with the same filters as tranche edits, but saves the pool
        /// before passing it to CaseEco.
        /// </summary>
        private static void BalancePoolListChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Loading > 0)
                return;
            if (e.PropertyName == "Dirty" || e.PropertyName == "BaseClass")
                return;
            if (!(sender is ModelBalancePoolCl balancePool))
                return;
            // The save happens first; if UpdateTemplatePools then fails, the failure is only
            // logged and the saved pool stays saved.
            balancePool.Save();
            if (!CaseEco.Instance.UpdateTemplatePools((ModelBalancePoolStruc) balancePool, ActionType.Add))
                LogCl.Instance.LogMsg(LogSubsysEnum.DataLayer, LogLevelEnum.Error, 0, 0, "CurrentCaseCl.BalancePoolListChanged", new System.Diagnostics.StackFrame(true).GetFileLineNumber(), 
                    CaseEco.Instance.LastError);
        }

        /// <summary>
        /// List of depreciation pools associated with this case.
        /// </summary>
        public ModelDepreciationPoolViewModel ModelDepreciationPoolList
        {
            get
            {
                // Depreciation pools receive ListChanged through the constructor instead of
                // AddHandler; the throwaway list returned while loading gets it too.
                if (_modelDepreciationPoolList == null)
                {
                    if (IsLoading > 0)
                        return new ModelDepreciationPoolViewModel(ListChanged);
                    _modelDepreciationPoolList = new ModelDepreciationPoolViewModel(ListChanged);
                    _modelDepreciationPoolList.LoadFromCase();
                }
                return _modelDepreciationPoolList;
            }

            set { _modelDepreciationPoolList = value; }
        }

        /// <summary>
        /// See if a cash template is linked to the current case.
        /// </summary>
        /// <param name="tempId">Cash template ID to test</param>
        /// <returns>true if cash template is linked to this case</returns>
        public bool TemplateIsLinked(int tempId)
        {
            // Matches on a link's ModelCashtemplateId, while ModelIsLinked matches on EndId.
            // Example: with one link whose ModelCashtemplateId is 7 and EndId is 12,
            // TemplateIsLinked(7) is true, ModelIsLinked(7) is false and ModelIsLinked(12) is
            // true.
            bool links = false;
            if (CurrentCaseClass.CurrentCaseClassInstance.CaseTemplateLinks.Count > 0)
                if (CurrentCaseClass.CurrentCaseClassInstance.CaseTemplateLinks.Where(x => x.ModelCashtemplateId == tempId).Any())
                    links = true;
            return links;
        }

        public bool ModelIsLinked(int tempId)
        {
            // With no links, both checks return false.
            bool links = false;
            if (CurrentCaseClass.CurrentCaseClassInstance.CaseTemplateLinks.Count > 0)
                if (CurrentCaseClass.CurrentCaseClassInstance.CaseTemplateLinks.Where(x => x.EndId == tempId).Any())
                    links = true;
            return links;
        }

        #endregion

        /// <summary>
        /// Current case struc instance. SINGLETON
        /// </summary>
        public static CurrentCaseCl Instance
        {
            get
            {
                // The lock ensures that only one thread can create and register the singleton.
                lock (StopLock)
                {
                    if (_csVm != null)
                        return _csVm;
                    
                    // Until the user is initialized, each call returns a new unregistered instance
                    // that is not cached, so the handlers are wired only to the instance built
                    // after initialization.
                    if(!CurrentUserClass.Instance.Initialized)
                        return new CurrentCaseCl();

                    CurrentCaseCl caseCl = new CurrentCaseCl();
                
                    // Each handler delegate is kept in a field before registration, so the
                    // instance holds a reference to the exact delegate that LclEvent received.
                    caseCl._onIdCodeUpdating = caseCl.OnIdCodeUpdating;
                    caseCl.LclEvent.addEventItem(EventList.IdCode.Changed, caseCl._onIdCodeUpdating);

                    caseCl._onCaseChanging = caseCl.OnCaseChanging;
                    caseCl.LclEvent.addEventItem("VM_LoadCase", caseCl._onCaseChanging);

                    caseCl._onCaseCleared = caseCl.OnCaseCleared;
                    caseCl.LclEvent.addEventItem("Case_Cleared", caseCl._onCaseCleared);

                    caseCl._onNewEcl = caseCl.OnNewEcl;
                    caseCl.LclEvent.addEventItem("NewECL", caseCl._onNewEcl);

                    caseCl._onScenarioListChanged = caseCl.OnScenarioListChanged;
                    caseCl.LclEvent.addEventItem("ScenarioListChanged", caseCl._onScenarioListChanged);

                    caseCl._onClassChanged = caseCl.OnClassChanged;
                    caseCl.LclEvent.addEventItem("Classifications_Changed", caseCl._onClassChanged);

                    caseCl._onStaticVariableChanged = caseCl.OnStaticVariableChanged;
                    caseCl.LclEvent.addEventItem(EventList.StaticVariables.Changed, caseCl._onStaticVariableChanged);

                    caseCl._onStaticVariableSegmentAdded = caseCl.OnStaticVariableSegmentAdded;
                    caseCl.LclEvent.addEventItem(EventList.StaticVariables.SegmentAdded, caseCl._onStaticVariableSegmentAdded);

                    caseCl._onStaticVariableSegmentDeleted = caseCl.OnStaticVariableSegmentDeleted;
                    caseCl.LclEvent.addEventItem(EventList.StaticVariables.SegmentDeleted, caseCl._onStaticVariableSegmentDeleted);

                    caseCl._onDisplayQualifierChanged = caseCl.OnDisplayQualifierChanged;
                    caseCl.LclEvent.addEventItem("DisplayQualifierChanged", caseCl._onDisplayQualifierChanged);

                    caseCl._onReloadQualifier = caseCl.OnReloadQualifier;
                    caseCl._lclEvent.addEventItem("ReloadQualifier", caseCl._onReloadQualifier);

                    caseCl._onGainedReadWrite = caseCl.OnGainedReadWrite;
                    caseCl.LclEvent.addEventItem("gainedReadWrite", caseCl._onGainedReadWrite);

                    // The instance is published only after every handler has been registered.
                    _csVm = caseCl;
                }
                return _csVm;
            }
        }

        protected override void Dispose(bool native)
        {
            // _workCl is dropped before the base dispose runs, and LclEvent is released last.
            _workCl = null;
            base.Dispose(native);
            LclEvent.Dispose();
        }

        /// <summary>
        /// Gets or sets the list of waiting cases
        /// </summary>
        public List<WaitCaseStruc> WaitCases { get; set; }


        /// <summary>
        /// On the global handler, clear the case.  Usulaly, clearing a case is in response to another case having been deleted, but it could be that a user
        /// decided to not have a case loaded.
        /// </summary>
        private bool OnCaseCleared(object sender, PhdEventArgs<string> ea)
        {
            // The case data and cached lists are dropped at once, but CaseChanged is queued at
            // Loaded priority, so it runs after any queued Normal, data-binding and render work.
            _workStruc = new CaseCasesStruc();
            ClearLists();
            System.Windows.Application.Current.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Loaded,
                (System.Windows.Threading.DispatcherOperationCallback) delegate
                {
                    CaseChanged();
                    return null; // eventhandler is void so the return value is not used
                },
                null);
            return true;
        }

        /// <summary>
        /// On the global handler, listen for the EventName.ListViewModel.LoadCase and if it's me load the case.
        /// </summary>
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            // Off the main thread, the load is marshalled to the dispatcher; in that case the
            // handler returns true before the load has run.
            if (OnMainThread())
                CaseChanging(ea);
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                (System.Windows.Threading.DispatcherOperationCallback) delegate
                {
                    CaseChanging(ea);
                    return null; // eventhandler is void so the return value is not used
                }, null);
            }
            return true;
        }

        /// <summary>
        /// ea.Data may hold the case id as a string or an int; for example "42" and 42 both give
        /// cId 42. Any other type clears the case and fires Case_Changed. Convert.ToInt32 throws on
        /// a non-numeric string.
        /// </summary>
        private bool CaseChanging(PhdEventArgs<string> ea)
        {
            // The cursor is reset first, so every early return leaves the normal cursor; the busy
            // cursor is set only just before a real load.
            MouseManager.SetCursor(false);
            if (ea.Data == null)
                return false;
            int cId;
            if (ea.Data is string)
                cId = Convert.ToInt32(ea.Data);
            else if (ea.Data is int)
                cId = (int) ea.Data;
            else
            {
                _workStruc = new CaseCasesStruc();
                ClearLists();
                RaisePropertyChanged(string.Empty);
                EventMgr.Fire("Case_Changed", this, new PhdEventArgs<string>("Case Changed", 0));
                return false;
            }
            // A repeated request for the case that is already loading is ignored.
            if (_loadingCaseId == cId)
                return false;
            // A zero or negative id unloads the case: the lists and the current case are cleared,
            // and the empty property name tells bindings that every property changed.
            if (cId <= 0)
            {
                _workStruc = new CaseCasesStruc();
                ClearLists();
                ClearCurrentCase();
                RaisePropertyChanged(string.Empty);
                EventMgr.Fire("Case_Changed", this, new PhdEventArgs<string>("Case Changed", 0));
                return false;
            }
            MouseManager.SetCursor(true);
            PRIVARA.Constants.LogCl.Instance.LogMsg(LogSubsysEnum.DataLayer, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.OnCaseChanging", 
                 new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "Before _reLoadCase.RunWorkerAsync");
            // The case is loaded synchronously on the calling thread.
            LoadWithoutThread(cId);
            PRIVARA.Constants.LogCl.Instance.LogMsg(LogSubsysEnum.DataLayer, LogLevelEnum.Info, 0, 0, "CurrentCaseCl.OnCaseChanging", 
                new System.Diagnostics.StackFrame(true).GetFileLineNumber(), "After _reLoadCase.RunWorkerAsync");
            return true;
        }

        /// <summary>
        /// Check to see if we are on the main thread, intial windows thread, entry assemly thread.
        /// </summary>
        /// <returns></returns>
        private bool OnMainThread()
        {
            // The main thread is taken to be an STA, foreground, non-pool, live thread whose call
            // stack contains the entry assembly's entry point. The stack is walked from the
            // outermost frame inward, and a full stack trace is captured on each call.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA && Thread.CurrentThread.IsBackground == false &&
                Thread.CurrentThread.IsThreadPoolThread == false && Thread.CurrentThread.IsAlive)
            {
                MethodInfo entry = Assembly.GetEntryAssembly().EntryPoint;
                StackFrame[] frames = new StackTrace().GetFrames();
                for (int i = frames.Length - 1; i >= 0; i--)
                {
                    MethodBase method = frames[i].GetMethod();
                    if (entry == method)
                        return true;
                }
            }
            return false;
        }

        private bool OnClassChanged(object sender, PhdEventArgs<string> ea)
        {
            UpdateClassifications();
            return true;
        }

        /// <summary>
        /// Reloads the classifications, keeps the stored class sort number valid, then cascades
        /// into categories and subcategories through UpdateCategoriesList.
        /// </summary>
        private void UpdateClassifications()
        {
            ClassificationViewModel.SafeInstanceLoadData();
            Classifications.Clear();
            foreach (ClassificationCl cls in ClassificationViewModel.Instance.WorkList)
                Classifications.Add(cls);
            // Example: with classifications sorted 3 and 5, a stored 9 becomes 3 and a stored 5 is
            // kept; an empty list leaves the stored value unchanged.
            if (Classifications.Any() && Classifications.All(c => c.ClassSortNumber != _workStruc.ClassSortNumber))
                _workStruc.ClassSortNumber = Classifications.First().ClassSortNumber;
            RaisePropertyChanged(nameof(Classifications));
            RaisePropertyChanged(nameof(ClassSortNumber));
            RaisePropertyChanged(nameof(SelectedClassificationIndex));
            UpdateCategoriesList();

            RaisePropertyChanged(nameof(RsvClassSortNumber));
            RaisePropertyChanged(nameof(SelectedCategoriesIndex));

            RaisePropertyChanged(nameof(RsvCatSortNumber));
            RaisePropertyChanged(nameof(SelectedSubCategoriesIndex));

            // The well type list is built once per case, since ClearLists nulls it;
            // SelectedWellType becomes null when no entry matches WellType.
            if (_wellTypeList == null)
            {
                _selectedWellType?.Dispose();
                _wellTypeList = new CorpWellTypeViewModel();
                _wellTypeList.Load();
            }

            SelectedWellType = _wellTypeList?.WorkList.FirstOrDefault(x => x.CorpWellTypeId == WellType);
            RaisePropertyChanged(nameof(SelectedWellType));
        }

        private void UpdateCategoriesList()
        {
            Categories.Clear();
            // Categories come only from the classification matching ClassSortNumber; if
            // ClassSortNumber is 0 or has no match, the list is empty and RsvClassSortNumber is
            // left as it was.
            if (ClassSortNumber > 0 && Classifications.Any())
            {
                var cls = Classifications.FirstOrDefault(c => c.ClassSortNumber == ClassSortNumber);
                if (cls != null)
                    foreach (CorpRsvClassCl category in cls.Categories)
                        Categories.Add(category);
            }
            if (Categories.Any() && Categories.All(c => c.RsvClassSortNumber != _workStruc.RsvClassSortNumber))
                _workStruc.RsvClassSortNumber = Categories.First().RsvClassSortNumber;
            RaisePropertyChanged(nameof(Categories));
            RaisePropertyChanged(nameof(RsvClassSortNumber));
            RaisePropertyChanged(nameof(SelectedCategoriesIndex));

            // Must run after RsvClassSortNumber has been adjusted above, because subcategories are
            // selected by it.
            UpdateSubCategoriesList();
        }

        private void UpdateSubCategoriesList()
        {
            SubCategories.Clear();
            // Same rule one level down: the subcategories of the matching category, then
            // RsvCatSortNumber is moved to the first one if the stored number is absent.
            if (RsvClassSortNumber > 0 && Categories.Any())
            {
                CorpRsvClassCl rVs = Categories.FirstOrDefault(c => c.RsvClassSortNumber == RsvClassSortNumber);
                if (rVs != null)
                    foreach (CorpRsvCategoryCl subCat in rVs.SubCategories)
                        SubCategories.Add(subCat);
            }
            if (SubCategories.Any() && SubCategories.All(c => c.RsvCatSortNumber != _workStruc.RsvCatSortNumber))
                _workStruc.RsvCatSortNumber = SubCategories.First().RsvCatSortNumber;
            RaisePropertyChanged(nameof(SubCategories));
            RaisePropertyChanged(nameof(RsvCatSortNumber));
            RaisePropertyChanged(nameof(SelectedSubCategoriesIndex));
        }

        /// <summary>
        /// Mirrors an edit of a corporate deck segment into the case's copy, matching first by
        /// static variable id and then by segment id. Case-specific overrides and missing matches
        /// are left untouched, and every path returns false.
        /// </summary>
        private bool OnStaticVariableChanged(object sender, PhdEventArgs<string> ea)
        {
            ModelDeckSegmentEditorCl mds = ea.Data as ModelDeckSegmentEditorCl;
            if (mds == null)
                return false;
            CaseOverStaticVarCl sv = StaticVariables.FirstOrDefault(x => x.StaticVariableId == mds.Deck.CorpStaticVariableId);
            if (sv == null)
                return false;
            if (sv.IsCaseSpecific)
                return false;
            CaseOverSegmentsCl segment = sv.Segments.FirstOrDefault(x => x.ModelDeckSegmentId == mds.ModelDeckSegmentId);
            segment?.UpdateSegment(mds);
            return false;
        }

        private bool OnStaticVariableSegmentAdded(object sender, PhdEventArgs<string> ea)
        {
            ModelDeckSegmentEditorCl mds = ea.Data as ModelDeckSegmentEditorCl;
            if (mds == null)
                return false;
            CaseOverStaticVarCl sv = StaticVariables.FirstOrDefault(x => x.StaticVariableId == mds.Deck.CorpStaticVariableId);
            if (sv == null)
                return false;
            if (sv.IsCaseSpecific)
                return false;
            // The loading counter and IgnoreEvents are both raised while the segment is added and
            // the dates are fixed, then released in reverse order; the new segment starts at the
            // corporate SegStartDate.
            IncrementLoading();
            sv.IgnoreEvents = true;
            CaseOverSegmentsCl segment = new CaseOverSegmentsCl
            {
                ModelDeckSegmentId = mds.ModelDeckSegmentId,
                Parent = sv,
                SegStartDate = mds.SegStartDate
            };
            segment.UpdateSegment(mds);
            sv.Segments.Add(segment);
            // FixSegmentDates runs after the add, so the new segment is included when dates are
            // fixed.
            sv.FixSegmentDates();
            DecrementLoading();
            sv.IgnoreEvents = false;
            return false;
        }

        private bool OnStaticVariableSegmentDeleted(object sender, PhdEventArgs<string> ea)
        {
            ModelDeckSegmentEditorCl mds = ea.Data as ModelDeckSegmentEditorCl;
            if (mds == null)
                return false;
            CaseOverStaticVarCl sv = StaticVariables.FirstOrDefault(x => x.StaticVariableId == mds.Deck.CorpStaticVariableId);
            if (sv == null)
                return false;
            if (sv.IsCaseSpecific)
                return false;
            CaseOverSegmentsCl segment = sv.Segments.FirstOrDefault(x => x.ModelDeckSegmentId == mds.ModelDeckSegmentId);
            if (segment == null)
                return false;
            // The segment is removed with events suppressed; unlike the add, no date fix follows.
            sv.IgnoreEvents = true;
            sv.Segments.Remove(segment);
            sv.IgnoreEvents = false;
            return false;
        }

        private bool OnGainedReadWrite(object sender, PhdEventArgs<int> ea)
        {
            // The event data is cast directly to int as the case id to reload.
            LoadWithoutThread((int) ea.Data);
            return false;
        }

        private bool OnScenarioListChanged(object sender, PhdEventArgs<string> ea)
        {
            // Refreshes the affected parts of the case, then the empty property name makes
            // bindings re-read everything.
            PartialCaseChanged();
            RaisePropertyChanged(string.Empty);
            return false;
        }

        /// <summary>
        /// Disposes each cached list and nulls the field so its getter rebuilds it for the next
        /// case; _modelPhaseConfigurationList and _modelPhaseConfig are nulled without being
        /// disposed.
        /// </summary>
        private void ClearLists()
        {
            _idCodesList?.Dispose();
            _idCodesList = null;

            _caseProductList?.Dispose();
            _caseProductList = null;

            _caseOwnershipList?.Dispose();
            _caseOwnershipList = null;

            _caseMultipliers?.Dispose();
            _caseMultipliers = null;

            _completions?.Dispose();
            _completions = null;

            _modelPhaseConfigurationList = null;

            _projectionQualifier?.Dispose();
            _projectionQualifier = null;

            _cashTemplateList?.Dispose();
            _cashTemplateList = null;

            _staticVariablesList?.Dispose();
            _staticVariablesList = null;

            _modelTrancheList?.Dispose();
            _modelTrancheList = null;

            _modelBalancePoolList?.Dispose();
            _modelBalancePoolList = null;

            _modelDepreciationPoolList?.Dispose();
            _modelDepreciationPoolList = null;
            _modelPhaseConfig = null;

            _wellTypeList?.Dispose();
            _wellTypeList = null;

            _volumeMultipliers?.Dispose();
            _volumeMultipliers = null;

            _cuttoffProducts?.Dispose();

            _volumeMultiProducts?.Dispose();
            _volumeMultiProducts = null;

            _caseMultipliers?.Dispose();
            _cutOffs?.Dispose();
            _cutOffs = null;

            _caseNotesList?.Dispose();
            _caseNotesList = null;

            _wellboreCompletions?.Dispose();
            _wellboreCompletions = null;

            // Like the other fields, _fiscalTerms, _classifications, _categories, _subCategories
            // and _qualProducts may already be null here after an earlier clear; their getters
            // recreate them lazily after this method sets them to null.
            _fiscalTerms?.ForEach(form => form.Dispose());
            _fiscalTerms = null;

            _classifications?.ForEach(cls => cls.Dispose());
            _classifications = null;

            _categories?.ForEach(cat => cat.Dispose());
            _categories = null;

            _subCategories?.ForEach(subCat => subCat.Dispose());
            _subCategories = null;

            _qualProducts?.ForEach(product => product.Dispose());
            _qualProducts = null;

            // While loading, the method stops after the field resets: no static variable reload,
            // no notifications and no eco status reset.
            if (IsLoading > 0)
                return;
            // CorpStaticVariableViewModel is reloaded later through the dispatcher at Normal
            // priority, not inline.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
            (System.Windows.Threading.DispatcherOperationCallback) delegate
            {
                CorpStaticVariableViewModel.Instance.Load(); // this is to repopulate the static variable view model
                return null; // eventhandler is void so the return value is not used
            }, null);

            RaisePropertyChanged(nameof(MajorPhaseLabel));
            RaisePropertyChanged(nameof(ModelPhaseConfigLabel));
            // The eco status goes back to Unresolved, with the user's default date and a
            // discounted value of zero.
            EcoStatusValues = new EcoStatusStruct { eclDate = CurrentUser.DefaultDate, ecoStatus = EcoStatus.Unresolved, discValue = 0 };
            RaisePropertyChanged(nameof(ReportDate));
            RaisePropertyChanged(nameof(StartDate));
            RaisePropertyChanged(nameof(WellboreCompletions));
        }


        /// <summary>
        /// Gets whether the current case is read only; only this class can change it.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            // The interactive-changed event fires only on an actual change, but the IsReadOnly
            // notification is raised on every set.
            private set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    EventMgr.Fire("CurrentCaseIsInteractiveChanged", this,
                        new PhdEventArgs<string>("CurrentCaseIsInteractiveChanged", 0));
                }
                RaisePropertyChanged(nameof(IsReadOnly));
            }
        }

        /// <summary>
        /// Passes the flag straight through from the current case data.
        /// </summary>
        public bool FiscalModelsIsIncremental => CurrentCaseClass.CurrentCaseClassInstance.FiscalModelsIsIncremental;

        /// <summary>
        /// Sets the read only flag directly and always notifies listeners.
        /// </summary>
        public bool LockTest
        {
            get { return _isReadOnly; }
            // Unlike the IsReadOnly setter, this raises the notification and the event on every
            // set, even when the value is unchanged.
            set
            {
                _isReadOnly = value;
                RaisePropertyChanged(nameof(IsReadOnly));
                EventMgr.Fire("CurrentCaseIsInteractiveChanged", this,
                    new PhdEventArgs<string>("CurrentCaseIsInteractiveChanged", 0));
            }
        }

        private bool OnCaseListLoaded(object sender, PhdEventArgs<string> ea)
        {
            // Loads a deferred case once the case list has finished loading: the list must not be
            // loading, a wait must be pending and the waiting id must be positive. The handler
            // unregisters itself before loading so it acts once, and the waiting state is cleared
            // only after the load returns.
            if (!CaseListViewModel.Instance.Loading && _waitingOnCaseList && _waitingCaseId > 0)
            {
                _lclEvent.removeEventHandler(_onCasListLoaded);
                LoadWithoutThread(_waitingCaseId);
                _waitingCaseId = 0;
                _waitingOnCaseList = false;
            }
            return false;
        }
    }
}
