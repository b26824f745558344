/*
 * Wraps one stored link-date record in a bindable view model that resolves, validates, formats and
 * saves a date that is either typed in directly or linked to another event. Setting the link type,
 * offset, product, segment, cumulative value or case writes straight into the wrapped record,
 * marks it changed, and usually re-resolves the date through the case economics engine. The usage
 * context in LinkDateType decides which link types the editor offers, and ValidateLinkType forces
 * the current link type back into that list. A shared loading counter pauses event registration
 * while values are bulk-assigned. The static helpers copy and format link dates, and registered
 * handlers are told of each changed value.
 */
#pragma warning disable 1591

namespace PRIVARA.ViewModels {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using PRIVARA.Common;
    using PRIVARA.Constants;
    using PRIVARA.EventManager;
    using PRIVARA.PhaseConfig.Matching;
    using PRIVARA.PhdSql.ManageDatabase;
    using PRIVARA.PhdSql.Tables;
    using PRIVARA.PhdSql.Tables.Base;
    using PRIVARA.PhdSql.Tables.Corp;
    using PRIVARA.PHD.EcoEngine;
    using PRIVARA.Utilities.Extensions;
    
    /// <summary>
    /// Implements IComparer so lists of link dates can be ordered by LinkDateId, with null entries
    /// placed first.
    /// </summary>
    public class CorpLinkDateCl : PhdBaseCl<CorpLinkDateCl>, System.Collections.Generic.IComparer<CorpLinkDateCl> {
        /// <summary>
        /// The wrapped record holds all persisted state, including the record status that Dirty
        /// reads and writes, so replacing this field replaces every persisted value at once.
        /// </summary>
        PRIVARA.PhdSql.Tables.Corp.CorpLinkDateStruc _workStruc;
        System.Collections.Generic.List<PRIVARA.PhdSql.Tables.Corp.LdProducts> _productList;
        /// <summary>
        /// Outside listeners that TriggerHandlers notifies with a "LinkDateChanged" event;
        /// AddHandler keeps each handler in the list at most once.
        /// </summary>
        readonly ObservableCollection<PropertyChangedEventHandler> _handlers;
        /// <summary>
        /// Nesting counter raised by BeginLoading and lowered by EndLoading; while it is above
        /// zero, RegisterForResolvedDateChanges neither registers events nor resolves the date.
        /// </summary>
        private int _loading;
        /// <summary>
        /// When true, TriggerHandlers returns without calling any handler.
        /// </summary>
        public bool IgnoreHandlers;
        public CorpLinkDateCl() {
            _handlers = new ObservableCollection<PropertyChangedEventHandler>();
            _workStruc = new PRIVARA.PhdSql.Tables.Corp.CorpLinkDateStruc();
            // The handler delegates are created once per instance and then reused for every event
            // registration.
            _onResolvedDateChanged = OnResolvedDateChanged;
            _onEclChanged = OnEclChanged;
            LclEvent = new localEventCl();
        }
        /// <summary>
        /// Wraps the given record as is, with no validation or date resolution.
        /// </summary>
        public CorpLinkDateCl(PRIVARA.PhdSql.Tables.Corp.CorpLinkDateStruc x) {
            _handlers = new ObservableCollection<PropertyChangedEventHandler>();
            _workStruc = x;
            _onResolvedDateChanged = OnResolvedDateChanged;
            _onEclChanged = OnEclChanged;
            LclEvent = new localEventCl();
        }
        public System.Collections.Generic.List<PRIVARA.PhdSql.Tables.Corp.LdProducts> ProductList {
             get {
                 // The product list is loaded on first use and then cached for the life of this
                 // instance.
                 if (_productList == null) {
                     _productList = PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.ProductList().ToList();
                 }
                 return _productList;
             }
        }
        public int CaseCaseId {
             get {
                 return _workStruc.CaseCaseId;
             } 
             set {
                 // CaseCaseId changes re-read the displayed case name, but they do not re-resolve
                 // the linked date.
                 if (_workStruc.CaseCaseId != value) {
                     _workStruc.CaseCaseId = value;
                     RaisePropertyChanged("CaseCaseId");
                     Dirty = RecordStatus.Change;
                     UpdateSelectedCaseName();
                }
            }
        }
        public int Offset {
             get {
                 return _workStruc.Offset;
             } 
             set {
                 if (_workStruc.Offset != value) {
                     // A negative offset is kept only for a case-start date whose case is not a
                     // recompletion; every other case stores 0, for example -3 on a Deck date
                     // becomes 0.
                     if ((value < 0) && (LinkDateType != LinkDateType.CaseStart)) {
                         _workStruc.Offset = 0;
                     } else if ((value < 0) && (LinkDateType == LinkDateType.CaseStart) && IsRecompletionCase()) {
                         _workStruc.Offset = 0;
                     } else {
                         _workStruc.Offset = value;
                     }
                     // The date is re-resolved before the notifications go out, so bound views
                     // read the new date together with the new offset.
                     ResolveLinkedDate();
                     RaisePropertyChanged("Offset");
                     RaisePropertyChanged("OffsetString");
                     Dirty = RecordStatus.Change;
                 }
             }
        }
        public string OffsetString {
             get {
                 return Offset.ToString();
             }
             set {
                 // Blank or non-numeric text sets the offset to 0 rather than keeping the previous
                 // value.
                 if (!string.IsNullOrWhiteSpace(value) && int.TryParse(value, out var newValue)) {
                     Offset = newValue;
                     return;
                 }
                 Offset = 0;
             }
        }
        public int ProductId {
             get {
                 return _workStruc.ProductId;
             } 
             set {
                 if (_workStruc.ProductId != value) {
                     _workStruc.ProductId = value;
                     Dirty = RecordStatus.Change;
                     ResolveLinkedDate();
                }
                // The change notification goes out even when the value is the same, so a bound
                // product selector is refreshed either way.
                RaisePropertyChanged("ProductId");
            }
        }
        public int LinkSegment {
             get {
                 // The record keeps the segment zero-based and this property exposes it one-based:
                 // a stored 2 reads as 3.
                 return _workStruc.LinkSegment + 1;
             } 
             set {
                 var newValue = value - 1;
                 // Values below 1 are clamped, so setting 0 or -5 stores 0 and reads back as 1.
                 if (newValue < 0) newValue = 0;
                 if (_workStruc.LinkSegment != newValue) {
                     _workStruc.LinkSegment = newValue;
                     ResolveLinkedDate();
                     RaisePropertyChanged("LinkSegment");
                     RaisePropertyChanged("LinkSegmentString");
                     Dirty = RecordStatus.Change;
                }
            }
        }
        public string LinkSegmentString {
             get {
                 return LinkSegment.ToString();
             }
             set {
                 if (!string.IsNullOrWhiteSpace(value) && int.TryParse(value, out var newValue)) {
                     LinkSegment = newValue;
                     return;
                 }
                 LinkSegment = 1;
             }
        }
        public double CumVal {
             get {
                 return _workStruc.CumVal;
             } 
             set {
                 // Doubles are compared by absolute difference, so only a change larger than
                 // Double.Epsilon counts as a new value.
                 if (Math.Abs(_workStruc.CumVal - value) > Double.Epsilon) {
                     _workStruc.CumVal = value;
                     ResolveLinkedDate();
                     RaisePropertyChanged("CumVal");
                     RaisePropertyChanged("CumValString");
                     Dirty = RecordStatus.Change;
                }
            }
        }
        public string CumValString {
             get {
                 return CumVal.ToString();
             }
             set {
                 if (!string.IsNullOrWhiteSpace(value) && double.TryParse(value, out var newValue)) {
                     CumVal = newValue;
                     return;
                 }
                 // Text that does not parse resets the cumulative value to 0.
                 CumVal = 0d;
             }
        }
        /// <summary>
        /// The status lives in the wrapped record, so it is saved along with the record's values
        /// and follows the record whenever the record is swapped.
        /// </summary>
        public override PRIVARA.Common.RecordStatus Dirty {
             get {
                 return _workStruc.Status; 
             } set {
                 base.Dirty = value;
                 _workStruc.Status = base.Dirty;
             } 
        }
        public static explicit operator CorpLinkDateCl(PRIVARA.PhdSql.Tables.Corp.CorpLinkDateStruc x) {
            // A null record becomes an empty one, so this conversion always produces an instance.
            if(x==null) x= new PRIVARA.PhdSql.Tables.Corp.CorpLinkDateStruc();
            // A record with no link type and no usable date is turned into a hard date taken from
            // the current case's later date.
            if(x.LinkType == Link_DatesEnum.None && x.LinkDate <= CurrentUser.DefaultDate){
                x.LinkType = Link_DatesEnum.Link_Hard;
                x.LinkDate = PRIVARA.ViewModels.CurrentCaseCl.Instance.LaterDate.HardDate;
            }

            return new CorpLinkDateCl(x);
        }
        public static implicit operator PRIVARA.PhdSql.Tables.Corp.CorpLinkDateStruc(CorpLinkDateCl x) {
            // Hands back the wrapped record itself; a null view model throws
            // InvalidOperationException instead of returning null.
            return x == null ? throw new System.InvalidOperationException() : x._workStruc;
        }
        public static explicit operator CorpLinkDateCl(DateTime x) {
            var lcl = new CorpLinkDateCl {
                _workStruc = new CorpLinkDateStruc()
            };
            // Loading is raised while the values are assigned, so the LinkType setter skips event
            // registration and date resolution.
            lcl.BeginLoading();
            lcl.LinkType = Link_DatesEnum.Link_Hard;
            lcl.HardDate = x;
            lcl.EndLoading();

            return lcl;
        }
        public override void LoadList(SortableObservableCollection<CorpLinkDateCl> pList) {
            // The inherited loading counter is raised for the whole load and always lowered in
            // finally, even after a logged failure.
            IncLoading();
            try {
                pList.Clear();
                PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.getAll();
                // Each stored record passes through the explicit conversion, so records with no
                // link type and no date come back as hard dates.
                foreach (var ldw in PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.WorkList.Select(workClass => (CorpLinkDateCl) workClass)) {
                    // Freshly loaded items are marked Clean so a later Save skips them until they
                    // are edited.
                    ldw.Dirty = RecordStatus.Clean;
                    pList.Add(ldw);
                }
            }
            catch (Exception e) {
                // A failure part way through is logged, and pList may then hold only the items
                // read before the error.
                LogCl.Instance.GuiLogError(e);
            }
            finally {
                DecLoading();
            }
        }
        public override void Save(SortableObservableCollection<CorpLinkDateCl> pList) {
            try {
                // The loop runs backwards because deleted items are removed from pList inside it,
                // and a forward loop would skip the item after each removal.
                for (var i = pList.Count - 1; i >= 0; i--) {
                    var cLcl = pList[i];
                    // Clean items are not touched, so Save sends only new, changed and deleted
                    // records.
                    if(cLcl.Dirty == RecordStatus.Clean) continue;
                    var x = (PRIVARA.PhdSql.Tables.Corp.CorpLinkDateStruc)cLcl;
                    switch (cLcl.Dirty) {
                        case RecordStatus.Clean:
                            break;
                        case RecordStatus.Insert:
                            x.Status = RecordStatus.Insert;
                            // New records are appended to the shared work list with Insert status.
                            PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.WorkList.Add(x);
                            break;
                        case RecordStatus.Change:
                            x.Status = RecordStatus.Change;
                            // Changed records replace the work-list entry that the indexer finds
                            // for the record's key.
                            PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.WorkList[x]=x;
                            break;
                        default:
                            break;
                    };
                    // A deleted item is not handled in the switch; it is marked here, written back
                    // to the work list, and then dropped from the visible list.
                    if (cLcl.Dirty != RecordStatus.Delete)continue;
                    x.Status = RecordStatus.Delete;
                    PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.WorkList[x]=x;
                    pList.Remove(cLcl);
                }
                // All pending work-list changes are written once, after the loop.
                PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.setAll();
            }
            catch (Exception e) {
                LogCl.Instance.GuiLogError(e);
            }
        }
        public override void Save() {
            try {
                // Clean instances return at once, so calling Save on an unedited item does
                // nothing.
                if (Dirty == RecordStatus.Clean) return;
                var x = new CorpLinkDateStruc();
                switch (Dirty) {
                    case RecordStatus.Clean:
                        break;
                    case RecordStatus.Insert:
                        x = (CorpLinkDateStruc)this;
                        x.Status = RecordStatus.Insert;
                        // The record returned by setById replaces the wrapped record, so values
                        // filled in during the save, such as an assigned key, become visible here.
                        _workStruc = PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.setById(x);
                        PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.WorkList.Add(x);
                        break;
                    case RecordStatus.Change:
                        x = (CorpLinkDateStruc)this;
                        x.Status = RecordStatus.Change;
                        // The saved record is written into the work list and then read back as the
                        // new wrapped record.
                        PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.WorkList[x] = PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.setById(x);
                        _workStruc= PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.WorkList[x];
                        break;
                    default:
                        break;
                };
                // For a deleted record the WorkList lookup uses this record's key.
                if (Dirty == RecordStatus.Delete) {
                    x = PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.WorkList[(CorpLinkDateStruc)this];
                    x.Status = RecordStatus.Delete;
                    // The record returned by setById is taken out of the work list, and the
                    // deleted list is cleared afterwards.
                    PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.WorkList.Remove(PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.setById(x));
                    PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.WorkList.DeletedList.Clear();
                }
            }
            catch (Exception e) {
                LogCl.Instance.GuiLogError(e);
            }
        }
        public int Compare(CorpLinkDateCl x, CorpLinkDateCl y){
            // Null sorts before any instance, and two nulls compare equal.
            if (ReferenceEquals(x, null)) return ReferenceEquals(y, null) ? 0 : -1;
            return ReferenceEquals(y, null) ? 1 : x.LinkDateId.CompareTo(y.LinkDateId);
        }
        
        public override int CompareTo(CorpLinkDateCl other) {
            // Orders by LinkDateId only; other is dereferenced without a null check.
            return LinkDateId.CompareTo(other.LinkDateId);
        }
         
        public void AddHandler(PropertyChangedEventHandler pHandler) {
            // Adding a handler that is already present does nothing.
            if(_handlers.Contains(pHandler)) return;
            _handlers.Add(pHandler);
        }
        public ObservableCollection<PropertyChangedEventHandler> Handlers => _handlers;
        
        public void RemoveHandler(PropertyChangedEventHandler pHandler) {
            if(!_handlers.Contains(pHandler)) return;
            _handlers.Remove(pHandler);
        }
        
        /// <summary>
        /// Only the wrapped record is cloned; handlers, LinkDateType, the date mask and any
        /// resolved-date delegate are not carried over.
        /// </summary>
        public CorpLinkDateCl ShallowClone() {
            return new CorpLinkDateCl {
                _workStruc = _workStruc.ShallowClone()
            };
        }
        /// <summary>
        /// Calls must be paired with EndLoading, since the counter has no lower bound and stays
        /// raised if EndLoading is skipped.
        /// </summary>
        public void BeginLoading() {
            _loading += 1;
        }
        public void EndLoading() {
            _loading -= 1;
        }
        LinkDateType _linkDateType;
        public LinkDateType LinkDateType {
            get {
                return _linkDateType;
            }
            set {
                // Every assignment rebuilds the offered link types, even when the value has not
                // changed, and that in turn validates the current link type.
                _linkDateType = value;
                RaisePropertyChanged("LinkDateType");
                UpdateTypeList();
            }
        }
        PRIVARA.PhdSql.Evaluation.LdStringCl _selectedLinkType;
        public PRIVARA.PhdSql.Evaluation.LdStringCl SelectedLinkType {
            get {
                return _selectedLinkType;
            }
            set {
                _selectedLinkType = value;
                RaisePropertyChanged("SelectedLinkType");
                // Choosing a null item clears the selection but leaves LinkType as it is.
                if (_selectedLinkType != null) {
                    LinkType = _selectedLinkType.LinkType;
                }
            }
        }
        public PRIVARA.Common.Link_DatesEnum LinkType {
            get {
                // For a case-kill date, a hard link with the default or a pre-1800 date is
                // reported as None, which is how the disabled option reads back.
                if (LinkDateType == LinkDateType.CaseKill && _workStruc.LinkType == HardDateType) {
                    if (_workStruc.LinkDate == PRIVARA.Common.CurrentUser.DefaultDate || _workStruc.LinkDate.Year < 1800) {
                        return Link_DatesEnum.None;
                    }
                }
                return _workStruc.LinkType;
            }
            set {
                // The setter also runs when Link_Hard is set again while the stored date is still
                // the default, so that a starting date is filled in.
                if((_workStruc.LinkType != value) || ((value == Link_DatesEnum.Link_Hard) && (_workStruc.LinkDate == PRIVARA.Common.CurrentUser.DefaultDate))) {
                    switch (value) {
                        case Link_DatesEnum.None:
                            // None is never stored as such: it is kept as a hard link with the
                            // default date, which the getter reports as None only for case-kill
                            // dates.
                            _workStruc.LinkType = HardDateType;
                            _workStruc.LinkDate = PRIVARA.Common.CurrentUser.DefaultDate;
                            RegisterForResolvedDateChanges();
                            break;
                        default:
                            // assign default value based on link type
                            if (_workStruc.LinkDate == PRIVARA.Common.CurrentUser.DefaultDate && value == Link_DatesEnum.Link_Hard) {
                                // A hard link without a date starts on January 1 of the current
                                // year.
                                _workStruc.LinkDate = new System.DateTime(System.DateTime.Today.Year, 1, 1);
                            } else if(value == Link_DatesEnum.Link_Start) {
                                // A start link copies the current case's start date, or the
                                // default date when the case has none.
                                HardDate = GetStartDate();
                            }
                            
                            _workStruc.LinkType = value;
                            RegisterForResolvedDateChanges();
                            break;
                    }
                    // After a change the product is checked, every bound property is refreshed
                    // through the empty name, the record is marked changed, and the text is
                    // rebuilt.
                    ValidateProductId();
                    RaisePropertyChanged(string.Empty);
                    Dirty = RecordStatus.Change;
                    UpdateText();
                }
                // This runs even when nothing changed, so a type that is not in TypeList is
                // replaced on every assignment.
                ValidateLinkType();
            }
        }

        private void ValidateProductId() {
            // The checks run in order: a segment link with the major-phase option, then a
            // first-product link, then a segment link on segment 1 all force product 10006; only
            // otherwise is a missing product filled in.
            if ((_workStruc.LinkType == Link_DatesEnum.Link_Seg && AssignMajorPhaseProductToSegment)) {
                //Semi-hard code product to Major Phase
                ProductId = 10006;
                LinkSegment = 0;
            }
            
            else if (_workStruc.LinkType == Link_DatesEnum.Link_FProd) {
                //Semi-hard code product to Major Phase
                ProductId = 10006;
                LinkSegment = 0;
            }
            
            else if ((_workStruc.LinkType == Link_DatesEnum.Link_Seg) && (LinkSegment == 1)) {
                //Semi-hard code product to Major Phase
                ProductId = 10006;

                // leave segment at 0 as we need the product to come through as a dependency
            }
            
            // otherwise normal product selection
            else if((ProductId == 0)  && (ProductVisibility == System.Windows.Visibility.Visible) && CurrentCaseCl.Instance.CaseProductList.Any()) {
                // A visible product field with no product yet takes the first product of the
                // current case.
                ProductId = CurrentCaseCl.Instance.CaseProductList.First().CorpProductId;
            }
        }
        
        ObservableCollection<PRIVARA.PhdSql.Evaluation.LdStringCl> _typeList;
        public ObservableCollection<PRIVARA.PhdSql.Evaluation.LdStringCl> TypeList {
            get {
                // The list is built on first read, so TypeList never returns null.
                if (_typeList == null) {
                    UpdateTypeList();
                }
                return _typeList;
            }
        }
        public System.Windows.Input.ICommand CancelEditCommand { get; set; }
        public System.Windows.Input.ICommand AcceptEditCommand { get; set; }
        public bool DelegateAssigned { get; set; }
        public delegate void _afterDateResolved();
        public _afterDateResolved AfterDateResolved;
        Action _removeResolvedDateDelegate;
        /// <summary>
        /// The delegate is added to AfterDateResolved and a matching removal is stored; a later
        /// call replaces the stored removal, so RemoveResolvedDateDelegate removes only the latest
        /// delegate.
        /// </summary>
        public void SetResolvedDateDelegate(_afterDateResolved pDel) {
            AfterDateResolved += pDel;
            _removeResolvedDateDelegate =  () => AfterDateResolved -= pDel;
            DelegateAssigned = true;
            RegisterForResolvedDateChanges();
        }
        public void RemoveResolvedDateDelegate() {
            // Clears the flag, so later registrations leave out the event handlers even if other
            // delegates are still attached.
            _removeResolvedDateDelegate?.Invoke();
            DelegateAssigned = false;
        }
        const string ParentCaseStr = "Parent Case";
        const string CurrentCaseStr = "Current Case";
        bool _isOpen;
        public bool IsOpen {
            get {
                return _isOpen;
            }
            set {
                if (_isOpen == value) return;
                _isOpen = value;
                RaisePropertyChanged("IsOpen");
            }
        }
        private string _selectedCaseName;
        public string SelectedCaseName { 
            get {
                return _selectedCaseName;
            }
            
            set {
                // Null values are ignored, so the name can only be set to text, which may be
                // empty.
                if (_selectedCaseName != value && value != null) {
                    _selectedCaseName = value;
                    RaisePropertyChanged("SelectedCaseName");
                    UpdateLinkText();
                    UpdateText();
                }
            }
        }
        private bool _updatingSelectedCaseName = false;
        public int SelectedCaseId { 
            get {
                return CaseCaseId;
            }
            
            set {
                // Writes that arrive while UpdateSelectedCaseName is running are ignored.
                if (_updatingSelectedCaseName) return;
                CaseCaseId = value;
                UpdateLinkText();

                // For a case-kill date, choosing the current case is reset to 0 after the link
                // text is updated.
                ValidateCaseId();

                RaisePropertyChanged("SelectedCaseId");
            }
        }
        String _linkCaseText = string.Empty;
        public String LinkCaseText { 
            get {
                return _linkCaseText;
            }
            
            set {
                if (_linkCaseText != value) {
                    _linkCaseText = value;
                    RaisePropertyChanged("LinkCaseText");
                }
            }
        }
        /// <summary>
        /// Shared item offered for the disabled choice, and returned by GetLinkString when no label
        /// matches.
        /// </summary>
        readonly PRIVARA.PhdSql.Evaluation.LdStringCl _noneType = new PRIVARA.PhdSql.Evaluation.LdStringCl { abbr = "None", LinkType = Link_DatesEnum.None, ldLabel = "None" };
        
        /// <summary>
        /// A hard date is the fallback type that ValidateLinkType and the None branch of the
        /// LinkType setter switch to.
        /// </summary>
        public Link_DatesEnum HardDateType {
            get {
                return Link_DatesEnum.Link_Hard;
            }
        }
        
        /// <summary>
        /// These read the stored type directly, so a case-kill date shown as None still counts as
        /// user-specified here.
        /// </summary>
        public bool IsLinkDate {
            get {
                return _workStruc.LinkType != Link_DatesEnum.Link_Hard;
            }
        }
        
        public bool IsUserSpecified {
            get {
                return _workStruc.LinkType == Link_DatesEnum.Link_Hard;
            }
        }
        const string MonthYearMask = "mm/yyyy";
        const string MonthYearFormat = "M/yyyy";
        const string MonthDayYearMask = "mm/dd/yyyy";
        const string MonthDayYearFormat = "M/d/yyyy";
        const string DefaultDateTimeMask = "mm/dd/yyyy";
        private string _dateTimeMask = DefaultDateTimeMask;
        public string DateTimeMask {
            get {
                string mask;
                // The stored value may be a format or a mask; the known formats "M/yyyy" and
                // "M/d/yyyy" are mapped to their masks before the culture adjustment.
                if (_dateTimeMask == MonthYearFormat) {
                    mask = MonthYearMask;
                } 
            
                else if (_dateTimeMask == MonthDayYearFormat) {
                    mask = MonthDayYearMask;
                } else {
                    mask = _dateTimeMask;
                }

                // The culture helper turns the mask into the pattern used by the current culture.
                return PRIVARA.Utilities.PHDWinWPFHelper.GetCurrentCultureMask(mask);
            }
            
            set {
                if (value != _dateTimeMask) {
                    // An empty or null value restores the default month/day/year mask.
                    if (String.IsNullOrEmpty(value)) {
                        _dateTimeMask = DefaultDateTimeMask;
                    } else {
                        _dateTimeMask = value;
                    }
                }
                RaisePropertyChanged("DateTimeMask");
                RaisePropertyChanged("DateTimeFormat");
                // Only hard dates show their date in the text, so only they are re-rendered when
                // the format changes.
                if (LinkType == Link_DatesEnum.Link_Hard) {
                    UpdateText();
                }
            }
        }

        public string DateTimeFormat {
            get {
                string format;
                // This mirrors DateTimeMask: a stored "mm/yyyy" becomes "M/yyyy" and the default
                // mask becomes "M/d/yyyy"; any other stored value is used as the format as is.
                if (_dateTimeMask == MonthYearMask) {
                    format = MonthYearFormat;
                } 

                else if (_dateTimeMask == DefaultDateTimeMask) {
                    format = MonthDayYearFormat;
                } else {
                    format = _dateTimeMask;
                }

                return PRIVARA.Utilities.PHDWinWPFHelper.GetCurrentCultureFormat(format);
            }
        }
        
        public System.Windows.Visibility HardDateVisibility {
            get {
                if (LinkType != Link_DatesEnum.Link_Hard) {
                    return System.Windows.Visibility.Collapsed;
                }
                
                return System.Windows.Visibility.Visible;
            }
        }
        public System.Windows.Visibility OffsetVisibility {
            get {
                // Offsets apply to every event link type, whether it is linked to a case, a
                // product or a cumulative value.
                if ((LinkType == Link_DatesEnum.Link_Ecl) || (LinkType == Link_DatesEnum.Link_Sop) || (LinkType == Link_DatesEnum.Link_Seg) ||(LinkType == Link_DatesEnum.Link_FProd) || 
                    (LinkType == Link_DatesEnum.Link_Eop) || LinkType == Link_DatesEnum.Link_EndProj || LinkType == Link_DatesEnum.Link_Declseg || LinkType == Link_DatesEnum.Link_Cum) {
                    return System.Windows.Visibility.Visible;
                }

                if (LinkType == Link_DatesEnum.Link_Start) {
                    // A start link shows an offset only for case-start and case-kill dates, and
                    // for projection starts of cases that are not recompletions.
                    if (LinkDateType == LinkDateType.CaseStart || LinkDateType == LinkDateType.CaseKill ||
                        (LinkDateType == LinkDateType.ProjectionStart && IsRecompletionCase()==false)) {
                        return System.Windows.Visibility.Visible;
                    }
                }

                return System.Windows.Visibility.Collapsed;
            }
        }
        public System.Windows.Visibility CaseVisibility {
            get {
                if (LinkType == Link_DatesEnum.Link_Ecl) {
                    return System.Windows.Visibility.Visible;
                }
                
                return System.Windows.Visibility.Collapsed;
            }
        }

        bool _linkedCaseIsReadOnly = false;
        public bool LinkedCaseIsReadOnly {
            get {
                return _linkedCaseIsReadOnly;
            }
            
            set {
                _linkedCaseIsReadOnly = value;
                RaisePropertyChanged("LinkedCaseIsReadOnly");
                UpdateLinkText();
                return;
            }
        }

        public System.Windows.Visibility ProductVisibility {
            get {
                if ((LinkType == Link_DatesEnum.Link_Sop) ||  (LinkType == Link_DatesEnum.Link_Seg) ||(LinkType == Link_DatesEnum.Link_Eop) ||  
                    LinkType == Link_DatesEnum.Link_EndProj || LinkType == Link_DatesEnum.Link_FProd || LinkType == Link_DatesEnum.Link_Declseg || LinkType == Link_DatesEnum.Link_Cum) {
                    return System.Windows.Visibility.Visible;
                }
                
                return System.Windows.Visibility.Collapsed;
            }
        }
        public System.Windows.Visibility CumVisibility {
            get {
                if (LinkType == Link_DatesEnum.Link_Cum) {
                    return System.Windows.Visibility.Visible;
                }
                
                return System.Windows.Visibility.Collapsed;
            }
        }
        public System.Windows.Visibility SegmentVisibility {
            get {
                if (LinkType == Link_DatesEnum.Link_Seg) {
                    return System.Windows.Visibility.Visible;
                }
                
                return System.Windows.Visibility.Collapsed;
            }
        }
        
        public void ClearHardDate() {
            _workStruc.LinkDate = PRIVARA.Common.CurrentUser.DefaultDate;
        }
        public DateTime HardDate {
            get {
                return _workStruc.LinkDate;
            }

            set {
                // A date before 1800 is accepted only when the disabled option is offered;
                // otherwise the current date is kept, or filled in by ValidateHardDate if it is
                // also before 1800.
                if (value.Year < 1800) {
                    if (TypeList.All(t => t.LinkType != Link_DatesEnum.None)) {
                        if (HardDate.Year < 1800){
                            ValidateHardDate();
                            // This return skips notification and Dirty, so a date filled in by
                            // ValidateHardDate is not reported as a change.
                            return;
                        }

                        value = HardDate;
                    }
                }
                // Deck and static-variable dates are snapped to the first of the month, so day 15
                // becomes day 1 of the same month and year.
                if (LinkDateType == LinkDateType.Deck || LinkDateType == LinkDateType.StaticVariable) {
                    if (value.Day != 1) {
                        value = new DateTime(value.Year, value.Month, 1);
                    }
                }
                // Only the calendar parts are compared, so a new time of day is stored but not
                // reported as a change.
                var dateChanged = ((_workStruc.LinkDate.Month != value.Month) || (_workStruc.LinkDate.Day != value.Day)) || !(_workStruc.LinkDate.Year == value.Year);
                _workStruc.LinkDate = value;
                if(dateChanged){
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged("HardDate");
                    UpdateText();
                }
           }
        }
        public int LinkDateId {
            get {
                return _workStruc.LinkDateId;
            }

            set {
                if (_workStruc.LinkDateId != value) {
                    // While the inherited loading count is exactly 1, only the key changes;
                    // otherwise the record with that key is fetched and replaces the wrapped
                    // record as Clean.
                    if (Loading != 1){
                        IncLoading();
                        try {
                            PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.getByPk(new PRIVARA.PhdSql.Tables.Corp.CorpLinkDateStruc{LinkDateId=value});
                            // Only the first work-list entry with the matching key is taken; if
                            // none is found the old record stays wrapped and the key is not
                            // changed.
                            foreach (var ldw in PRIVARA.PhdSql.Tables.Corp.CorpLinkDateClass.CorpLinkDateClassInstance.WorkList.Where(workClass => workClass.LinkDateId == value)) {
                                _workStruc = ldw;
                                Dirty = RecordStatus.Clean;
                                break;
                            }
                        }
                        catch (Exception e) {
                            LogCl.Instance.GuiLogError(e);
                        }
                        finally {
                            DecLoading();
                        }
                    }
                    RaisePropertyChanged("LinkDateId");
                }
            }
        }

        string _linkText;
        public string LinkText {
            get{
                return _linkText;
            }

            set {
                _linkText = value;
                RaisePropertyChanged("LinkText");
                RaisePropertyChanged("LinkDateToolTip");
            }
        }

        public string LinkDateToolTip {
            get {
                if (LinkType != Link_DatesEnum.Link_Hard) {
                    if (LinkType == Link_DatesEnum.Link_Proj && LinkDateType == LinkDateType.CaseStart) {
                        // Linked dates show the resolved date in brackets, or "(Not Available)"
                        // when it is not after the default date.
                        return "Linked to Project Start Date"+ ((HardDate <= CurrentUser.DefaultDate) ? " (Not Available)" : " (" + HardDate.ToString(DateTimeFormat) + ")");
                    }
                    else {
                        return LinkText + ((HardDate <= CurrentUser.DefaultDate) ? " (Not Available)" : " (" + HardDate.ToString(DateTimeFormat) + ")");
                    }
                }
                return LinkText;
            }
        }

        bool _caseDefaultsToCurrentCase = false;
        public bool CaseDefaultsToCurrentCase {
            get {
                return _caseDefaultsToCurrentCase;
            }

            set {
                _caseDefaultsToCurrentCase = value;
                RaisePropertyChanged("CaseDefaultsToCurrentCase");
                return;
            }
        }
        
        bool _disallowCurrentCaseDrop = false;
        public bool DisallowCurrentCaseDrop {
            get {
                return _disallowCurrentCaseDrop;
            }

            set {
                _disallowCurrentCaseDrop = value;
                RaisePropertyChanged("DisallowCurrentCaseDrop");
                return;
            }
        }

        public void ResolveLinkedDate(){
            // Hard and disabled dates have nothing to resolve, and a missing record is skipped.
            if (_workStruc == null || (_workStruc.LinkType == Link_DatesEnum.Link_Hard) || (_workStruc.LinkType == Link_DatesEnum.None)) {
                return;
            }

            DateTime resolvedDate = CurrentUser.DefaultDate;
            // The engine is only asked while an interactive case is open; otherwise the date stays
            // at the default and is cleared below.
            if (CaseEco.Instance.InteractiveCase > 0) {
                // The stored segment is passed less one, and a failed lookup is logged with the
                // engine's last error while the date stays at the default.
                if (!CaseEco.Instance.ResolveLinkedDate((int)_workStruc.LinkType, _workStruc.Offset, _workStruc.ProductId, _workStruc.LinkSegment-1, _workStruc.CaseCaseId, _workStruc.CumVal, out var date)) {
                    LogCl.Instance.GuiLogError(CaseEco.Instance.LastError);
                }
                else {
                    resolvedDate = date;
                }
            }

            // Any result not after the default date clears the hard date without marking the
            // record changed.
            if (resolvedDate > CurrentUser.DefaultDate) {
                HardDate = resolvedDate;
            } else {
                ClearHardDate();
            }
        }

        public void RegisterForResolvedDateChanges() {
            // During bulk loading neither registration nor resolution happens; the date is
            // resolved once loading ends and this is called again.
            if (_loading > 0) return;
            RegisterForResolvedDateChanges(LinkType);
            ResolveLinkedDate();
        }
        void RegisterForResolvedDateChanges(PRIVARA.Common.Link_DatesEnum pType) {
            if (_loading > 0) return;
            // Disabled, hard and start links do not listen for engine updates; every other type
            // listens for new ECL events.
            switch (pType) {
                case Link_DatesEnum.None:
                case Link_DatesEnum.Link_Hard:
                case Link_DatesEnum.Link_Start:
                    UnRegisterResolvedDateChanged();
                    return;
                default:
                    RegisterProjChanged();
                    return;
            }


        }
        Func<object, PhdEventArgs<EcoStatusStruct>, bool> _onEclChanged;
        bool OnEclChanged(object sender, PhdEventArgs<EcoStatusStruct> ea) {
            // The handler always returns false, and AfterDateResolved runs only when the event
            // data was actually handled.
            if (ea.Data is EcoStatusStruct pData) {
                switch (LinkType) {
                    case Link_DatesEnum.Link_Ecl:
                        // ECL links take the ECL date straight from the event, but only when the
                        // low bit of mask is set.
                        if ((pData.mask & 0x01) == 0x01) {
                            if (pData.eclDate > CurrentUser.DefaultDate) {
                                HardDate = pData.eclDate;
                            } else {
                                ClearHardDate();
                            }
                        } else {
                            return false;
                        }
                        break;
                    case Link_DatesEnum.Link_Sop:
                    case Link_DatesEnum.Link_Eop:
                    case Link_DatesEnum.Link_Declseg:
                    case Link_DatesEnum.Link_Seg:
                    case Link_DatesEnum.Link_EndProj:
                    case Link_DatesEnum.Link_FProd:
                    case Link_DatesEnum.Link_Cum:
                    case Link_DatesEnum.Link_Proj:
                        // Product-based links re-resolve only when the event names this product;
                        // other events are ignored without calling AfterDateResolved.
                        if (pData.products.Contains(ProductId)) {
                            ResolveLinkedDate();
                        } else {
                            return false;
                        }
                        break;
                    default:
                        ResolveLinkedDate();
                        break;
                }

                // Runs after any branch that updated the date, so a listener sees the new value.
                AfterDateResolved?.Invoke();
            }
            
            return false;
        }
        Func<object, PhdEventArgs<string>, bool> _onResolvedDateChanged;
        bool OnResolvedDateChanged(object sender, PhdEventArgs<string> ea) {
            ResolveLinkedDate();
            AfterDateResolved?.Invoke();
            return false;
        }
        void RegisterEcoStartChanged() {
            UnRegisterResolvedDateChanged();
            // Handlers are only attached once a resolved-date delegate is assigned; without one
            // there is nothing to notify after resolving.
            if (DelegateAssigned) {
                LclEvent.addEventItem("EcoStartChanged", _onResolvedDateChanged);
            }                
        }
        void RegisterProjChanged() {
            UnRegisterResolvedDateChanged();
            // Earlier registrations are removed first, so at most one engine event handler is
            // registered through LclEvent at a time.
            if (DelegateAssigned) {
                LclEvent.addEventItem("NewECL", _onEclChanged);
            }                
        }
        void UnRegisterResolvedDateChanged() {
            // Removes every handler registered through this instance's local event object.
            LclEvent.removeEventHandlers();
        }

        
        public void SetStruc(PRIVARA.PhdSql.Tables.Corp.CorpLinkDateStruc st){
            // Replaces the record without notifications, status change or date resolution.
            _workStruc = st;
            return;
        }

        public void LoadProducts(System.Windows.Controls.ComboBox productsCombo) {
            productsCombo.ItemsSource = ProductList;
            // Selects the product matching ProductId, or nothing when it is not in the list.
            productsCombo.SelectedItem = ProductList.FirstOrDefault(x => x.ProductId == ProductId);
            RaisePropertyChanged("ProductId");
        }
        PRIVARA.PhdSql.Evaluation.LdStringCl GetLinkString(PRIVARA.Common.Link_DatesEnum id) {
            // None is not looked up, because the shared labels are searched for real link types
            // only.
            if (id == Link_DatesEnum.None) {
                return _noneType;
            }
            
            try {
                var mLList = PRIVARA.PhdSql.Evaluation.LinkDateStrings.LinkDateLabels;
                // An unknown type falls back to the first label, and a missing or empty label list
                // falls back to the None item.
                if ((mLList != null) && mLList.Any()) {
                    foreach (var linkCl in mLList) {
                        if (id == linkCl.LinkType) {
                            return linkCl;
                        }
                    }

                    return mLList[0];
                }
            }
            catch (Exception ex) {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CorpLinkDateCl.GetLinkString", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }

            // Reached when the label list is null or empty, or after a logged exception.
            return _noneType;
        }

        void UpdateTypeList() {
            // The same collection instance is kept and cleared, so bound controls keep their
            // reference.
            if (_typeList == null) {
                _typeList = new ObservableCollection<PRIVARA.PhdSql.Evaluation.LdStringCl>();
            } else {
                _typeList.Clear();
            }

            // Case options are reset before the type list is rebuilt; the CaseStart branch may set
            // read-only again for recompletions.
            LinkedCaseIsReadOnly = false;
            // Only investment dates treat case 0 as the current case when showing the case name.
            CaseDefaultsToCurrentCase = LinkDateType == LinkDateType.Investment;
            UpdateSelectedCaseName();

            // Each usage offers its own set of link types; an unlisted usage leaves the list
            // empty, and ValidateLinkType then does nothing.
            switch (LinkDateType) {
                //--ETrans & Case Summary Options

                case LinkDateType.Investment:
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Cum));                       //8.  YI
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Declseg));          //7.  Max 20 Year Impulse
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Ecl));            //4.  Other Case Start
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_FProd));             //9.  End Use Expense
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Eop));     //3.  Total Economic Life
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Hard));                  //0.  Hard Date
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Seg));      //6.  Max EUR
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Start));       //1.  Corp Projection Start Date
                    break;

                //--Other Date Options

                case LinkDateType.CaseStart:
                    // A case-start date offers a single type: linked case start for recompletions,
                    // the project start if it is already linked to it, otherwise a hard date.
                    if (IsRecompletionCase()) {
                        _typeList.Add(GetLinkString(Link_DatesEnum.Link_Ecl));        //4.  Other Case Start
                        LinkedCaseIsReadOnly = true;
                    } else if (LinkType == Link_DatesEnum.Link_Proj) {
                        _typeList.Add(GetLinkString(Link_DatesEnum.Link_Proj));      //10.  Project Start Date
                    } else {
                        _typeList.Add(GetLinkString(Link_DatesEnum.Link_Hard));              //0.  Hard Date
                    }
                    break;
                
                case LinkDateType.CaseKill:
                    // Only case-kill dates offer the disabled choice, which lets a None type stay
                    // valid there.
                    _typeList.Add(GetLinkString(Link_DatesEnum.None));                      //-1.  Disabled
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Cum));                       //8.  YI
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Ecl));            //4.  Other Case Start
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Hard));                  //0.  Hard Date
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Start));       //1.  Corp Projection Start Date
                    break;            
                
                //--Other Date Options
                
                case LinkDateType.Deck:
                case LinkDateType.StaticVariable:
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Declseg));          //7.  Max 20 Year Impulse
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_FProd));             //9.  End Use Expense
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Hard));                  //0.  Hard Date
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Seg));      //6.  Max EUR
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Start));       //1.  Corp Projection Start Date
                    break;
                case LinkDateType.DateStaticVariable:
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Hard));                  //0.  Hard Date
                    break;

                //--User Options

                case LinkDateType.ProjectionStart:
                case LinkDateType.ProjectionRecompletionStart:
                    
                    // Recompletion projections may only link to the projection start; others also
                    // get a hard date and, when enabled, the max EUR segment link.
                    if (IsRecompletionCase()) {
                        _typeList.Add(GetLinkString(Link_DatesEnum.Link_Start));   //1.  Corp Projection Start Date
                    } else {
                        _typeList.Add(GetLinkString(Link_DatesEnum.Link_Hard));              //0.  Hard Date
                        _typeList.Add(GetLinkString(Link_DatesEnum.Link_Start));   //1.  Corp Projection Start Date
                        
                        if (AssignMajorPhaseProductToSegment) {
                            _typeList.Add(GetLinkString(Link_DatesEnum.Link_Seg)); //6.Max EUR
                        }
                    }
                    break;
                
                case LinkDateType.GlobalEditorProjectionStart:
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Hard));                  //0.  Hard Date
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Start));       //1.  Corp Projection Start Date
                    break;

                //--Ownership Options

                case LinkDateType.Ownership:
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Declseg));          //7.  Max 20 Year Impulse
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_FProd));             //9.  End Use Expense
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Hard));                  //0.  Hard Date
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Seg));      //6.  Max EUR
                    break;
                case LinkDateType.InitialOwnership:
                    _typeList.Add(GetLinkString(Link_DatesEnum.Link_Start));       //1.  Corp Projection Start Date
                    break;
            }

            // The current type is checked against the rebuilt list and replaced if it is no longer
            // offered.
            ValidateLinkType();
        }

        bool assignMajorPhaseProductToSegment;
        public bool AssignMajorPhaseProductToSegment {
            get {
                return assignMajorPhaseProductToSegment;
            }

            set {
                assignMajorPhaseProductToSegment = value;
                RaisePropertyChanged("AssignMajorPhaseProductToSegment");
                RaisePropertyChanged("LinkSegmentPropertiesAreEnabled");
                // Turning the option on or off re-applies the product rules at once.
                ValidateProductId();
            }
        }

        public bool LinkSegmentPropertiesAreEnabled {
            get {
                return !AssignMajorPhaseProductToSegment;
            }
        }

        public int? RecompletionCaseIdOverride { get; set; }
        
        public string ProductLabel {
            get => _workStruc.ProductLabel;
            set => _workStruc.ProductLabel = value;
        }

        public string TypeLabel {
            get => _workStruc.TypeLabel;
            set => _workStruc.TypeLabel = value;
        }

        bool IsRecompletionCase() {
            try {
                // An override above zero names the case to check; otherwise the current user's
                // case is checked.
                var caseItem = PRIVARA.ViewModels.CaseList.CaseListDataUtilities.Instance.GetCaseById(RecompletionCaseIdOverride.HasValue && RecompletionCaseIdOverride.Value > 0 ? RecompletionCaseIdOverride.Value : CurrentUser.CurrentCaseId);
                // A missing or deleted case row counts as not a recompletion.
                if(caseItem is not {RowState: not DataRowState.Deleted}) return false;
                var val = (int)caseItem["Flags"];
                // Zero or negative flags count as none set, and any error reading the row also
                // returns false.
                if (val <= 0) return false;
                var flags = (GroupTypesEnum)val;
                if (flags.HasFlag(GroupTypesEnum.Recompletion | GroupTypesEnum.Payout | GroupTypesEnum.Sidetrack))
                    return true;
            }
            catch {
                // ignored
            }

            return false;
        }
        DateTime GetStartDate() {
            // A missing start date on the current case gives the default date.
            return CurrentCaseCl.Instance.StartDate == null ? CurrentUser.DefaultDate : CurrentCaseCl.Instance.StartDate.HardDate;
        }
        
        public void ValidateLinkType() {
            // Nothing is checked until the type list holds options.
            if (_typeList == null || !_typeList.Any()) return;
            // A None type is normalised to a hard link with the default date, the same storage the
            // LinkType setter uses.
            if(LinkType == Link_DatesEnum.None) {
                _workStruc.LinkType = HardDateType;
                _workStruc.LinkDate = CurrentUser.DefaultDate;
            }
            if (LinkType == Link_DatesEnum.Link_Hard) {
                ValidateHardDate();
            }

            // A type that is not offered is replaced with a hard date if one is offered, otherwise
            // with the first option, and that setter validates again.
            if (_typeList.All(x => x.LinkType != LinkType)) {
                if (_typeList.Any(x => x.LinkType == Link_DatesEnum.Link_Hard)) {
                    LinkType = Link_DatesEnum.Link_Hard;
                } else {
                    LinkType = _typeList.First().LinkType;
                }
            }
            
            // Runs last so the selection and visibilities match the final type.
            UpdateSelectedLinkType();
        }
        void UpdateSelectedLinkType() {
            // Falls back to the first offered item when the current type has none.
            PRIVARA.PhdSql.Evaluation.LdStringCl x = TypeList.FirstOrDefault(t => t.LinkType == LinkType);
            if ((x == null) && TypeList.Any()) {
                x = TypeList.First();
            }

            if ((x != null) && !ReferenceEquals(_selectedLinkType, x)) {
                _selectedLinkType = x;
            }
            // All visibility properties are refreshed here because each one is derived from
            // LinkType.
            RaisePropertyChanged("SelectedLinkType");
            RaisePropertyChanged("HardDateVisibility");
            RaisePropertyChanged("OffsetVisibility");
            RaisePropertyChanged("CaseVisibility");
            RaisePropertyChanged("ProductVisibility");
            RaisePropertyChanged("CumVisibility");
            RaisePropertyChanged("SegmentVisibility");
        }
        void ValidateHardDate() {
            // Only acts when there is no usable date: the default date or any year before 1800.
            if (((_workStruc.LinkDate == PRIVARA.Common.CurrentUser.DefaultDate) || (_workStruc.LinkDate.Year < 1800))) {
                // assign default value based on link type
                if (LinkDateType == LinkDateType.CaseKill) {
                    // For a case-kill date shown as None, the date stays at the default so the
                    // disabled state is kept.
                    if (LinkType != Link_DatesEnum.None) {
                        _workStruc.LinkDate = new System.DateTime(System.DateTime.Today.Year, 1 , 1);
                    }
                }
                else if (LinkDateType == LinkDateType.CaseStart) {
                    // Case-start dates take the report date when it parses, and otherwise reach
                    // the fallback below.
                    if (DateTime.TryParse(CurrentCaseCl.Instance.ReportDate, out var result)) {
                        _workStruc.LinkDate = result;
                    }
                } else {
                    // Other usages start from the current case's start date.
                    _workStruc.LinkDate = GetStartDate();
                }

                // Any date still unusable becomes January 1 of the current year, except for
                // case-kill dates.
                if (((_workStruc.LinkDate == PRIVARA.Common.CurrentUser.DefaultDate) || (_workStruc.LinkDate.Year < 1800)) && (LinkDateType != LinkDateType.CaseKill)) {
                    _workStruc.LinkDate = new System.DateTime(System.DateTime.Today.Year, 1 , 1);
                }
            }
        }
        public void Notify() {
            // A null property name tells WPF bindings to refresh every property.
            RaisePropertyChanged(null);
        }
        public void ClearText() {
            LinkText = string.Empty;
        }
        public void UpdateText() {
            var iLinkText = string.Empty;
            // A None type gives empty text.
            if (_workStruc.LinkType != Link_DatesEnum.None) {
                try {
                    // A project-start link on a case-start date shows the date itself instead of a
                    // label.
                    if ((_workStruc.LinkType == Link_DatesEnum.Link_Proj) && (LinkDateType == LinkDateType.CaseStart)) {
                        iLinkText = _workStruc.LinkDate.Date.ToString(DateTimeFormat);
                    } else if ((_workStruc.LinkType == Link_DatesEnum.Link_Ecl) && (LinkDateType == LinkDateType.CaseKill) && (_workStruc.CaseCaseId == 0)) {
                        iLinkText = "ECL";
                    } else {
                        iLinkText = GetLinkDateString(_workStruc);
                    }
                    
                    // Hard dates are parsed and re-rendered with DateTimeFormat so the text
                    // follows the chosen mask.
                    if ((LinkType == Link_DatesEnum.Link_Hard) && (string.IsNullOrEmpty(DateTimeFormat) == false) && string.IsNullOrEmpty(iLinkText) == false && DateTime.TryParse(iLinkText, out var tmpDate)) {
                        var formattedDate = tmpDate.ToString(DateTimeFormat);
                        if (string.IsNullOrEmpty(formattedDate) == false) {
                            iLinkText = formattedDate;
                        }
                    }

                    // With the major-phase option on, segment text uses the short form of the
                    // product name.
                    if ((_workStruc.LinkType == Link_DatesEnum.Link_Seg) && AssignMajorPhaseProductToSegment && string.IsNullOrEmpty(iLinkText) == false) {
                        iLinkText = iLinkText.Replace("Major Phase", "Maj");
                    }
                }
                catch (Exception ex) {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "CorpLinkDateCl.UpdateText", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
                }

            }
            // Runs even after a logged exception, so the text may be empty or only partly built.
            LinkText = iLinkText;
        }

        public void UpdateSelectedCaseName() {
            // The guard keeps SelectedCaseId writes out while the name is being refreshed.
            _updatingSelectedCaseName = true;
            SelectedCaseName = GetCaseName(SelectedCaseId);
            _updatingSelectedCaseName = false;
        }

        public void UpdateStartDateLinkType(Link_DatesEnum newLinkType, DateTime newDate) {
            // Only case-start dates switch here, and only to hard or project-start types; any
            // other request is ignored.
            if(newLinkType == LinkType) return;
            if(LinkDateType != LinkDateType.CaseStart) return;
            switch (newLinkType) {
                case Link_DatesEnum.Link_Hard:
                case Link_DatesEnum.Link_Proj:
                    // TypeList is read through the getter first so the backing list exists before
                    // it is cleared and given the one new option.
                    TypeList.Clear();
                    _typeList.Add(GetLinkString(newLinkType));
                    LinkType = newLinkType;
                    HardDate = newDate;
                    break;
            };
        }
        public void UpdateStartDateLinkType(Link_DatesEnum newLinkType) {
            if(newLinkType == LinkType) return;
            if(LinkDateType != LinkDateType.CaseStart) return;
            switch (newLinkType) {
                case Link_DatesEnum.Link_Hard:
                case Link_DatesEnum.Link_Proj:
                    TypeList.Clear();
                    _typeList.Add(GetLinkString(newLinkType));
                    LinkType = newLinkType;
                    break;
            };
        }
        string GetCaseName(int caseId = 0) {
            // Case 0 stands for the current case only when CaseDefaultsToCurrentCase is set,
            // otherwise it gives an empty name.
            if ((caseId == 0) && CaseDefaultsToCurrentCase) {
                caseId = CurrentUser.CurrentCaseId;
            }

            if (caseId != 0) {
                var x = PRIVARA.ViewModels.CaseList.CaseListDataUtilities.Instance.GetCaseById(caseId);
                // Unknown case IDs also give an empty name.
                if (x == null) return string.Empty;
                var caseName = PRIVARA.ViewModels.CaseList.CaseListDataUtilities.Instance.GetCaseNameByRow(x);
                return caseName.Trim();
            }
            
            return string.Empty;
        }

        void UpdateLinkText() {
            // The label is chosen in priority order: case-kill text, then current case for an
            // unset case-start case, then parent case when the case is read-only.
            if (LinkDateType == LinkDateType.CaseKill) {
                LinkCaseText = "Input Non-Current Case ID";
                return;
            }
            if ((CaseCaseId == 0) && (LinkDateType == LinkDateType.CaseStart)) {
                LinkCaseText = CurrentCaseStr;
                return;
            }

            if (LinkedCaseIsReadOnly) {
                LinkCaseText = ParentCaseStr;
                return;
            }

            LinkCaseText = string.Empty;
        }
        void ValidateCaseId() {
            // A case-kill date may not link to the current case, so that choice is reset to 0.
            if ((LinkDateType == LinkDateType.CaseKill) && (CaseCaseId == CurrentUser.CurrentCaseId)) {
                CaseCaseId = 0;
            }
            return;
        }
        
        public void TriggerHandlers() {
            // Handlers are told only about edited records; Clean records and ignored instances are
            // skipped.
            if(IgnoreHandlers) return;
            if(_workStruc.Status == PRIVARA.Common.RecordStatus.Clean) return;
            if (_handlers.Count <= 0) return;
            foreach(var handler in _handlers) {
                handler(this, new PropertyChangedEventArgs("LinkDateChanged"));
            }
        }
        public override string ToString() {
            // Rebuilding the text raises LinkText change notifications as a side effect of
            // converting to a string.
            UpdateText();
            return LinkText;
        }

        public static string GetLinkDateString(CorpLinkDateCl sourceDate) {
            // A null argument throws InvalidOperationException in the conversion; the exception is
            // logged and an empty string is returned.
            try {
                return GetLinkDateString((CorpLinkDateStruc)sourceDate);
            }
            catch(Exception ex) { LogCl.Instance.GuiLogError(ex); }
            return string.Empty;
        }

        static string GetLinkDateString(PRIVARA.PhdSql.Tables.Corp.CorpLinkDateStruc struc) {
            var iOffset = struc.Offset;
            var resultString = PRIVARA.PhdSql.Evaluation.LinkDateStrings.LdToString(struc);
            // Start links add a non-zero offset in brackets, so an offset of 3 adds " (3)" to the
            // label text.
            if ((struc.LinkType == Link_DatesEnum.Link_Start) && (iOffset != 0)) {
                struc.Offset = iOffset;
                resultString += string.Format(" ({0})", iOffset);
            }

            return resultString;
        }

        public static string GetLinkText(CorpLinkDateCl pLink) {
            // Refreshes the text first, so the returned value matches the current record.
            pLink.UpdateText();
            return pLink.LinkText;
        }
        
        public static CorpLinkDateCl CopyLinkDate(CorpLinkDateCl linkDate) {
            // The initializer runs setters in order, so LinkType is set after the date and product
            // values and may adjust them; the copy is marked as a new record.
            var targetLinkDate = new CorpLinkDateCl {
                CaseCaseId = linkDate.CaseCaseId,
                CumVal = linkDate.CumVal,
                HardDate = linkDate.HardDate,
                Offset = linkDate.Offset,
                ProductId = linkDate.ProductId,
                LinkSegment = linkDate.LinkSegment,
                LinkText = linkDate.LinkText,
                LinkType = linkDate.LinkType,
                DisallowCurrentCaseDrop = linkDate.DisallowCurrentCaseDrop,
                Dirty = RecordStatus.Insert
            };
            
            // Handlers are shared, so listeners of the source also hear changes made on the copy.
            foreach (var handler in linkDate.Handlers) {
                targetLinkDate.AddHandler(handler);
            }
            
            return targetLinkDate;
        }

        public static void CopyLinkDateData(CorpLinkDateCl sourceDate, CorpLinkDateCl targetDate) {
            // The type is set first so that the values copied after it are not overwritten by the
            // type change.
            targetDate.LinkType = sourceDate.LinkType;
            targetDate.HardDate = sourceDate.HardDate;
            targetDate.Offset = sourceDate.Offset;
            targetDate.ProductId = sourceDate.ProductId;
            targetDate.LinkSegment = sourceDate.LinkSegment;
            targetDate.CaseCaseId = sourceDate.CaseCaseId;
            targetDate.CumVal = sourceDate.CumVal;
           
            targetDate.UpdateText();
            targetDate.TriggerHandlers();
        }

        public static void CopyLinkDateData(DateTime sourceDate, CorpLinkDateCl targetDate) {
            // Forces a hard link before storing the date, then refreshes the text and notifies
            // handlers.
            targetDate.LinkType = Link_DatesEnum.Link_Hard;
            targetDate.HardDate = sourceDate;
            
            targetDate.UpdateText();
            targetDate.TriggerHandlers();
        }

        public static void CopyLinkDateData(string sourceDate, CorpLinkDateCl targetDate) {
            try {
                // Blank text, text that does not parse and any exception leave the target
                // unchanged or partly updated, without logging.
                if (String.IsNullOrWhiteSpace(sourceDate)) return;
                var sourceLinkDate = PRIVARA.PhdSql.Evaluation.LinkDateStrings.StringToLd(sourceDate, false, false);
                if (sourceLinkDate == null) return;
                targetDate.LinkType = sourceLinkDate.LinkType;
                targetDate.HardDate = sourceLinkDate.LinkDate;
                targetDate.Offset = sourceLinkDate.Offset;
                targetDate.ProductId = sourceLinkDate.ProductId;
                targetDate.LinkSegment = sourceLinkDate.LinkSegment;
                targetDate.CaseCaseId = sourceLinkDate.CaseCaseId;
                targetDate.CumVal = sourceLinkDate.CumVal;
               
                targetDate.UpdateText();
                targetDate.TriggerHandlers();
            }
            catch {
                // ignored
            }
        }

        public PRIVARA.ViewModels.CorpLinkDateClSerializable GetSerializableLinkDate() {
            // Captures the display settings and link values, and reads DateTimeMask through the
            // culture mask getter.
            PRIVARA.ViewModels.CorpLinkDateClSerializable serializedLinkDate = new PRIVARA.ViewModels.CorpLinkDateClSerializable {
                CaseDefaultsToCurrentCase = this.CaseDefaultsToCurrentCase,
                CumVal = this.CumVal,
                DateTimeMask = this.DateTimeMask,
                DisallowCurrentCaseDrop = this.DisallowCurrentCaseDrop,
                HardDate = this.HardDate,
                LinkDateType = this.LinkDateType,
                LinkSegment = this.LinkSegment,
                LinkText = this.LinkText,
                LinkType = this.LinkType,
                Offset = this.Offset,
                ProductId = this.ProductId
            };
            
            return serializedLinkDate;
        }
        
        public void SetLinkDateFromSerilizedClass(PRIVARA.ViewModels.CorpLinkDateClSerializable serializedLinkDate) {
            this.CaseDefaultsToCurrentCase = serializedLinkDate.CaseDefaultsToCurrentCase;
            this.CumVal = serializedLinkDate.CumVal;
            this.DateTimeMask = serializedLinkDate.DateTimeMask;
            this.DisallowCurrentCaseDrop = serializedLinkDate.DisallowCurrentCaseDrop;
            this.HardDate = serializedLinkDate.HardDate;
            // Setting LinkDateType rebuilds and validates the type list, which may change LinkType
            // before the saved type is applied just below.
            this.LinkDateType = serializedLinkDate.LinkDateType;
            this.LinkSegment = serializedLinkDate.LinkSegment;
            this.LinkText = serializedLinkDate.LinkText;
            this.LinkType = serializedLinkDate.LinkType;
            this.Offset = serializedLinkDate.Offset;
            this.ProductId = serializedLinkDate.ProductId;
        }
    }
}
