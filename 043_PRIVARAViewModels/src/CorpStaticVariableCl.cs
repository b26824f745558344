/*
 * Wraps one static variable record for data binding. Every property reads and writes a private
 * record copy, and `Dirty` is kept in that record's `Status`. Changing `CanOverride` or `Label`
 * writes through at once: it updates the shared `CorpStaticVarClass` cache, tells
 * `MctStaticVariablesViewModel` and fires refresh events. Other property changes only mark the
 * record dirty until `Save` copies it into the cache `WorkList` and calls `setAll`. The `LoadList`
 * overloads rebuild both the cache and the bound list from `getAll`. `Validatelabel` enforces
 * allowed characters and unique names with numeric suffixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIVARA.Common;
using Events = PRIVARA.Common.Events;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.ViewModels
{
    public class CorpStaticVariableCl : PhdBaseCl<CorpStaticVariableCl>, IComparer<CorpStaticVariableCl>
    {
        /// <summary>
        /// Backing record for every property; the explicit casts below expose it directly, so the
        /// cache and this object exchange it without field-by-field mapping.
        /// </summary>
        private CorpStaticVariableStruc _workStruc;

        public int CorpStaticVariableId
        {
            get { return _workStruc.CorpStaticVariableId; }
            // Only a real change marks the record `Change` and notifies bindings, so assigning the
            // same id leaves a clean record clean.
            set { if (_workStruc.CorpStaticVariableId != value) { _workStruc.CorpStaticVariableId = value; Dirty = RecordStatus.Change; RaisePropertyChanged(nameof(CorpStaticVariableId)); } }
        }

        public bool CanOverride
        {
            get { return _workStruc.CanOverride; }
            set
            {
                // Unlike most setters, a change here is pushed to the cache and to the static
                // variables view at once rather than waiting for `Save`.
                if (_workStruc.CanOverride != value)
                {
                    _workStruc.CanOverride = value;
                    Dirty = RecordStatus.Change;
                    RaisePropertyChanged(nameof(CanOverride));
                    try
                    {
                        // `setById` returns the record, and that result replaces the working copy
                        // so later steps use what the cache holds.
                        _workStruc = CorpStaticVarClass.CorpStaticVarClassInstance.setById(_workStruc);
                        MctStaticVariablesViewModel.Instance.UpdateStaticVariable(_workStruc);
                        // A non-negative index means the record is already in `WorkList`, so only
                        // its flag is copied; otherwise the record is appended.
                        var staticVarIndex = CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.findIndex(_workStruc);
                        if (staticVarIndex >= 0)
                        {
                            CorpStaticVarClass.CorpStaticVarClassInstance.WorkList[staticVarIndex].CanOverride = _workStruc.CanOverride;
                        }
                        else
                        {
                            CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Add(_workStruc);
                        }
                    }
                    catch
                    {
                        // Failures are logged and swallowed, so the refresh below still runs and
                        // the property keeps its new value.
                        LogCl.Instance.Error(LogSubsysEnum.GUI, nameof(CorpStaticVariableViewModel),
                            "Could not change Override ability on the Static Variable.", true);
                    }
                    // The cursor is switched around the synchronous refresh event so the UI shows
                    // it is busy while handlers reload the form.
                    MouseManager.SetCursor(true);
                    EventMgr.Fire("Form_RefreshSV", this, new PhdEventArgs<string>("Form_RefreshSV"));
                    MouseManager.SetCursor(false);
                }
            }
        }

        public string Label
        {
            // The stored label is in database form and is shown through the display conversion.
            // The setter converts the other way before comparing.
            get { return ProductsFunc.ProductDisplayLabel(_workStruc.Label); }
            set
            {
                // Comparing in database form makes re-entering the displayed name a no-op with no
                // dialogs or events.
                if (_workStruc.Label == ProductsFunc.ProductDatabaseLabel(value))
                    return;
                if (string.IsNullOrWhiteSpace(value))
                {
                    DialogService.Instance.ShowMessage("The Static Variable name cannot be empty.", "ERROR", false,
                        null, null, PrivaraMessageBoxModes.Warning);
                    return;
                }
                bool nameExists;
                // The current stored label is passed as the revert name. If the new text has
                // disallowed characters, `Validatelabel` shows its own message and returns the old
                // label with `nameExists` false, so the steps below rewrite the existing name.
                string checkedLabel = Validatelabel(value, out nameExists, _workStruc.Label);
                if (nameExists)
                {
                    DialogService.Instance.ShowMessage(
                        $"The name '{value}' is already in use. The name must be unique and cannot match existing static variables, products, cash formulas, or tokens.",
                        "ERROR", false, null, null, PrivaraMessageBoxModes.Warning);
                    return;
                }
                // Status is written straight into the record here rather than through `Dirty`, so
                // `base.Dirty` is not updated by a rename.
                _workStruc.Label = checkedLabel;
                _workStruc.Status = RecordStatus.Change;
                try
                {
                    _workStruc = CorpStaticVarClass.CorpStaticVarClassInstance.setById(_workStruc);
                    // The record is removed and reinserted so `WorkList` stays in label order
                    // after the rename.
                    CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Remove(_workStruc);
                    var staticVarIndex = CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.findIndex(_workStruc);
                    // A negative result r is treated as the insert position -r-1, as with a binary
                    // search: -4 gives 3. Any non-negative result gives a negative value, which
                    // the clamp below turns into 0.
                    staticVarIndex = (staticVarIndex * -1) - 1;
                    if (staticVarIndex < 0)
                        staticVarIndex = 0;
                    CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Insert(staticVarIndex, _workStruc);
                    MctStaticVariablesViewModel.Instance.UpdateStaticVariable(_workStruc);
                }
                catch (Exception e)
                {
                    LogCl.Instance.Error(LogSubsysEnum.GUI, nameof(CorpStaticVariableViewModel),
                        "Could not rename the Static Variable, make sure the name is unique, not matching other static variables, existing products, cash formulas or tokens.",
                        true);
                }
                // The calculation engine is told about the rename even if the cache update above
                // failed; a false return is logged with the engine's `LastError`.
                if (!CaseEco.Instance.UpdateCorpStaticVariable())
                {
                    LogCl.Instance.Error(LogSubsysEnum.GUI, nameof(CorpStaticVariableViewModel),
                        CaseEco.Instance.LastError, true);
                }
                RaisePropertyChanged(nameof(Label));
                // `LabelChanged` goes out before the form refresh, so listeners see the new name
                // before the form reloads.
                EventMgr.Fire(Events.EventList.StaticVariables.LabelChanged, this,
                    new PhdEventArgs<string>("StatVar LabelChanged", this));
                MouseManager.SetCursor(true);
                EventMgr.Fire("Form_RefreshSV", this, new PhdEventArgs<string>("Form_RefreshSV"));
                MouseManager.SetCursor(false);
            }
        }

        public StaticVarTypeEnum TypeOf
        {
            get { return _workStruc.TypeOf; }
            set
            {
                if (_workStruc.TypeOf != value)
                {
                    _workStruc.TypeOf = value;
                    RaisePropertyChanged(nameof(TypeOf));
                    // `TypeOfLabel` is derived from `TypeOf`, so both notifications are needed for
                    // bound text to follow a type change.
                    RaisePropertyChanged(nameof(TypeOfLabel));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary> Does NOT get saved to the database.
        ///</summary>
        public string TypeOfLabel
        {
            get
            {
                // Enum values without a case here, including any added later, display as "None".
                switch (_workStruc.TypeOf)
                {
                    case StaticVarTypeEnum.Date:
                        return "Date";
                    case StaticVarTypeEnum.SingleNumeric:
                        return "Numeric";
                    case StaticVarTypeEnum.MultiNumeric:
                        return "Multi-Segment";
                    case StaticVarTypeEnum.Model:
                        return "Model";
                    default:
                        return "None";
                }
            }
        }

        public bool IsCashFormula
        {
            get { return _workStruc.IsCashFormula; }
            set { if (_workStruc.IsCashFormula != value) { _workStruc.IsCashFormula = value; RaisePropertyChanged(nameof(IsCashFormula)); Dirty = RecordStatus.Change; } }
        }

        public bool InUse
        {
            // Read-only here; the value comes only from the loaded record.
            get { return _workStruc.InUse; }
        }

        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            // The value passes through the base setter first, and whatever the base ends up
            // holding is copied into the record's `Status`, which the getter reads.
            set { base.Dirty = value; _workStruc.Status = base.Dirty; }
        }

        public int ModelDeckId
        {
            get { return _workStruc.ModelDeckId; }
            // Plain write with no change notification and no dirty mark, so `Save` does not pick
            // up a change made only here.
            set { _workStruc.ModelDeckId = value; }
        }

        public CorpStaticVariableViewModel Parent { get; set; }

        #region Constructors

        public CorpStaticVariableCl()
        {
            // In the designer no record is created, so the property getters there read a default
            // field.
            if (!IsDesignMode())
            {
                _workStruc = new CorpStaticVariableStruc();
                // New variables default to allowing override.
                _workStruc.CanOverride = true;
            }
        }

        ///<summary>This constructor converts from the structure (CorpStaticVariableStruc) to the class (CorpStaticVariableCl)
        ///</summary>
        public static explicit operator CorpStaticVariableCl(CorpStaticVariableStruc x)
        {
            // The default constructor runs first and creates a fresh record, which the initializer
            // then replaces with `x`.
            return new CorpStaticVariableCl { _workStruc = x };
        }

        ///<summary>This constructor converts from the class (CorpStaticVariableCl) to the structure (CorpStaticVariableStruc)
        ///</summary>
        public static explicit operator CorpStaticVariableStruc(CorpStaticVariableCl x)
        {
            // Converting null throws `InvalidOperationException` instead of returning a default
            // record.
            if (x is null)
                throw new InvalidOperationException();
            return x._workStruc;
        }
        #endregion Constructors

        #region Methods_Load
        ///<summary>This method fills the "pList" that is passed into the method, using the DAL, using the static  getAll call.  The "pList" is normally the WorkList
        ///</summary>
        public override void LoadList(SortableObservableCollection<CorpStaticVariableCl> pList)
        {
            // Loading is incremented before `try` and decremented in `finally`, so the count stays
            // balanced on the early return and on exceptions.
            IncLoading();
            try
            {
                // Both lists are emptied before the case check, so with no open case the caller
                // gets an empty list and an empty cache.
                pList.Clear();
                CorpStaticVarClass.CorpStaticVarClassInstance.Clear();
                if (CurrentUser.CurrentCaseId <= 0)
                    return;
                CorpStaticVarClass.CorpStaticVarClassInstance.getAll();

                foreach (var forCorpStaticVarClass in CorpStaticVarClass.CorpStaticVarClassInstance.WorkList)
                {
                    var tempForVar = (CorpStaticVariableCl)forCorpStaticVarClass;
                    tempForVar.Parent = Parent;
                    // Freshly loaded items are marked `Clean` so the next `Save` skips them until
                    // edited.
                    tempForVar.Dirty = RecordStatus.Clean;
                    pList.Add(tempForVar);
                }
            }
            catch (Exception ex)
            {
                PRIVARA.Constants.LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecLoading();
            }
        }

        public void LoadList(SortableObservableCollection<CorpStaticVariableCl> pList, int pTemplateId)
        {
            // Same flow as the parameterless overload, but it also requires
            // `CurrentCaseCl.Instance.CaseId` to be positive.
            IncLoading();
            try
            {
                pList.Clear();
                CorpStaticVarClass.CorpStaticVarClassInstance.Clear();
                // The cache is reloaded with getAll once a case is open. pTemplateId is not read.
                if (CurrentUser.CurrentCaseId <= 0 || CurrentCaseCl.Instance.CaseId <= 0)
                    return;
                CorpStaticVarClass.CorpStaticVarClassInstance.getAll();

                foreach (var forCorpStaticVarClass in CorpStaticVarClass.CorpStaticVarClassInstance.WorkList)
                {
                    var tempForVar = (CorpStaticVariableCl)forCorpStaticVarClass;
                    tempForVar.Parent = Parent;
                    tempForVar.Dirty = RecordStatus.Clean;
                    pList.Add(tempForVar);
                }
            }
            catch (Exception ex)
            {
                PRIVARA.Constants.LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecLoading();
            }
        }

        ///<summary>This method fills the "pList" that is passed into the method, using the DAL, using the static getAll call.  The "pList" is normally the WorkList for this ViewModel's Prop.
        ///</summary>
        public void LoadList(SortableObservableCollection<CorpStaticVariableCl> pList, bool pfromCase)
        {
            // Identical to the first overload; `pfromCase` is not read.
            IncLoading();
            try
            {
                pList.Clear();
                CorpStaticVarClass.CorpStaticVarClassInstance.Clear();
                if (CurrentUser.CurrentCaseId <= 0)
                    return;
                CorpStaticVarClass.CorpStaticVarClassInstance.getAll();

                foreach (var forCorpStaticVarClass in CorpStaticVarClass.CorpStaticVarClassInstance.WorkList)
                {
                    var tempForVar = (CorpStaticVariableCl)forCorpStaticVarClass;
                    tempForVar.Parent = Parent;
                    tempForVar.Dirty = RecordStatus.Clean;
                    pList.Add(tempForVar);
                }
            }
            catch (Exception ex)
            {
                PRIVARA.Constants.LogCl.Instance.GuiLogError(ex);
            }
            finally
            {
                DecLoading();
            }

        }

        #endregion

        #region  Methods_Save
        public override void Save(SortableObservableCollection<CorpStaticVariableCl> pList)
        {
            try
            {
                for (var i = 0; i < pList.Count; i++)
                {
                    var tempObj = pList[i];
                    // `Clean` items fall through the switch unchanged; `Change` and `Delete`
                    // overwrite the matching cache entry or append it, and `Insert` always
                    // appends.
                    switch (tempObj.Dirty)
                    {
                        case RecordStatus.Change:
                            if (CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Contains((CorpStaticVariableStruc)tempObj))
                                CorpStaticVarClass.CorpStaticVarClassInstance.WorkList[CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.IndexOf((CorpStaticVariableStruc)tempObj)] = (CorpStaticVariableStruc)tempObj;
                            else
                                CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Add((CorpStaticVariableStruc)tempObj);
                            break;

                        case RecordStatus.Insert:
                            CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Add((CorpStaticVariableStruc)tempObj);
                            break;

                        case RecordStatus.Delete:
                            if (CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Contains((CorpStaticVariableStruc)tempObj))
                                CorpStaticVarClass.CorpStaticVarClassInstance.WorkList[CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.IndexOf((CorpStaticVariableStruc)tempObj)] = (CorpStaticVariableStruc)tempObj;
                            else
                                CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Add((CorpStaticVariableStruc)tempObj);
                            // Deleted items leave the bound list; stepping `i` back keeps the loop
                            // from skipping the item that moves into this slot.
                            pList.Remove(tempObj);
                            i--;
                            break;
                    }
                }
                // `setAll` runs once after the loop. An exception anywhere is logged and stops the
                // remaining items and this call.
                CorpStaticVarClass.CorpStaticVarClassInstance.setAll();
            }
            catch (Exception ex)
            {
                PRIVARA.Constants.LogCl.Instance.GuiLogError(ex);
            }

        }

        public override void Save()
        {
            try
            {
                // Single-record counterpart of the list `Save`: a clean record returns without
                // touching the cache or calling `setAll`.
                if (Dirty == RecordStatus.Clean)
                    return;
                switch (Dirty)
                {
                    case RecordStatus.Change:
                        if (CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Contains((CorpStaticVariableStruc)this))
                            CorpStaticVarClass.CorpStaticVarClassInstance.WorkList[CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.IndexOf((CorpStaticVariableStruc)this)] = (CorpStaticVariableStruc)this;
                        else
                            CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Add((CorpStaticVariableStruc)this);
                        break;
                    case RecordStatus.Insert:
                        CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Add((CorpStaticVariableStruc)this);
                        break;
                    case RecordStatus.Delete:
                        if (CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Contains((CorpStaticVariableStruc)this))
                            CorpStaticVarClass.CorpStaticVarClassInstance.WorkList[CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.IndexOf((CorpStaticVariableStruc)this)] = (CorpStaticVariableStruc)this;
                        else
                            CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Add((CorpStaticVariableStruc)this);
                        break;
                }
                CorpStaticVarClass.CorpStaticVarClassInstance.setAll();
            }
            catch (Exception ex)
            {
                PRIVARA.Constants.LogCl.Instance.GuiLogError(ex);
            }
        }
        #endregion

        #region Methods_Helper
        /// <summary>
        /// Orders by id, with nulls first: (null, null) is 0, (null, y) is -1 and (x, null) is 1.
        /// </summary>
        public int Compare(CorpStaticVariableCl x, CorpStaticVariableCl y)
        {
            if (x is null)
            {
                if (y is null)
                {
                    return 0;
                }
                return -1;
            }
            else
            {
                if (y is null)
                {
                    return 1;
                }
                return x.CorpStaticVariableId.CompareTo(y.CorpStaticVariableId);
            }
        }

        public override int CompareTo(CorpStaticVariableCl other)
        {
            // Orders by id only, so two records with the same id compare equal whatever their
            // labels.
            return this.CorpStaticVariableId.CompareTo(other.CorpStaticVariableId);
        }

        public void PrimeUnique(ref CorpStaticVariableStruc workStruc, CorpStaticVariableCl cv)
        {
            // Copies only the id from `cv` into the caller's record, which is passed by reference.
            workStruc.CorpStaticVariableId = cv.CorpStaticVariableId;
        }

        public static string Validatelabel(string newLabel, out bool matchingNameFound, string revertName = null)
        {
            // With a revert name, blank input is refused and the old name returned. Without one,
            // the text falls back to "Untitled Product", which goes through these same checks.
            if (string.IsNullOrWhiteSpace(newLabel))
            {
                if (!string.IsNullOrEmpty(revertName))
                {
                    DialogService.Instance.ShowMessage("The name cannot be empty.", "ERROR", false, null, null, PrivaraMessageBoxModes.Warning);
                    matchingNameFound = false;
                    return revertName;
                }
                else
                {
                    newLabel = Validatelabel("Untitled Product", out matchingNameFound);
                }
            }
            // Slash, hash and underscore are the only punctuation or symbol characters accepted;
            // letters, digits and spaces always pass.
            char[] allowed = new char[]
            {
                '/',
                '#',
                '_'
            };
            if (newLabel.Any(c => !allowed.Contains(c) && (char.IsPunctuation(c) || char.IsSymbol(c))))
            {
                if (!string.IsNullOrEmpty(revertName))
                {
                    DialogService.Instance.ShowMessage($"The name '{newLabel}' contains invalid characters. Name labels cannot contain characters such as apostrophe characters. Please select a different name.", "ERROR", false, null, null, PrivaraMessageBoxModes.Warning);
                    matchingNameFound = false;
                    return revertName;
                }
                // Without a revert name, every punctuation and symbol character is stripped,
                // including the three allowed ones. E.g. "A/B's" becomes "ABs"; if nothing is
                // left, the default name is used.
                String clean = newLabel.Where(c => !char.IsPunctuation(c) && !char.IsSymbol(c)).Aggregate(string.Empty, (current, c) => current + c);
                newLabel = (string.IsNullOrWhiteSpace(clean) ? Validatelabel("Untitled Product", out matchingNameFound) : clean);
            }
            // Reset here so only collisions found by the loop below are reported, not those from a
            // recursive default-name call.
            matchingNameFound = false;
            // Spaces become underscores before the uniqueness check, so "My Var" is checked as
            // "My_Var".
            newLabel = newLabel.Replace(" ", "_");
            var keepLooking = true;
            var suffixnumber = 1;
            while (keepLooking)
            {
                // Loops until no cached record has this label, so the result is unique against the
                // cache at the time of the call.
                if (CorpStaticVarClass.CorpStaticVarClassInstance.getByLabel(new CorpStaticVariableStruc { Label = newLabel }).Any())
                {
                    matchingNameFound = true;
                    var strINames = newLabel.Split(Convert.ToChar("_"));
                    if (strINames.Any())
                    {
                        int parsedI;
                        // A trailing numeric segment is treated as an existing suffix and bumped.
                        // If "Rate" is taken it becomes "Rate_1"; if that is taken too, "1"
                        // parses, "_1" is cut off and "Rate_2" is tried.
                        if (strINames.Count() > 1 && int.TryParse(strINames[strINames.Count() - 1], out parsedI))
                        {
                            suffixnumber = parsedI + 1;
                            // Characters to remove: the suffix digits plus the preceding
                            // underscore, e.g. 2 for "_1".
                            var tToChomp = (strINames[strINames.Count() - 1].Length + 1);
                            var newLeng = newLabel.Length - tToChomp;
                            if (newLabel.Length > newLeng)
                                newLabel = newLabel.Substring(0, newLeng);
                        }
                        // Labels with no numeric tail get the running suffix, e.g. "My_Var"
                        // becomes "My_Var_1".
                        newLabel = newLabel + "_" + suffixnumber;
                    }
                    else
                    {
                        newLabel = newLabel + "_" + suffixnumber;
                    }
                    suffixnumber++;
                }
                else
                {
                    keepLooking = false;
                }
            }
            // The unique label is returned in database form, which is the form `Label` stores and
            // compares.
            return ProductsFunc.ProductDatabaseLabel(newLabel);
        }

        public CorpStaticVariableCl AddStruc(CorpStaticVariableStruc nstv)
        {
            // The insert position is computed from `findIndex` the same way as in the rename.
            var staticVarIndex = CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.findIndex(nstv);
            staticVarIndex = (staticVarIndex * -1) - 1;
            if (staticVarIndex < 0)
                staticVarIndex = 0;
            CorpStaticVarClass.CorpStaticVarClassInstance.WorkList.Insert(staticVarIndex, nstv);
            // The result of `setById` replaces `nstv`, so the returned view model wraps the record
            // as `setById` returns it.
            nstv = CorpStaticVarClass.CorpStaticVarClassInstance.setById(nstv);
            // An engine update failure is only logged; the new variable stays in the cache and is
            // still returned.
            if (!CaseEco.Instance.UpdateCorpStaticVariable())
            {
                LogCl.Instance.GuiLogError(CaseEco.Instance.LastError);
            }
            return (CorpStaticVariableCl)nstv;
        }

        public void DeleteStatVar(CorpStaticVariableCl statVar)
        {
            CorpStaticVariableStruc tracker = (CorpStaticVariableStruc)statVar;
            // The delete is done by writing a record with `Delete` status through `setById`;
            // nothing is removed from a bound list here.
            tracker.Status = RecordStatus.Delete;
            CorpStaticVarClass.CorpStaticVarClassInstance.setById(tracker);
            if (!CaseEco.Instance.UpdateCorpStaticVariable())
            {
                LogCl.Instance.GuiLogError(CaseEco.Instance.LastError);
            }
        }
        #endregion
    }
}
