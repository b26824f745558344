/*
 * Keeps an observable, sorted list of templates, each holding its static-variable decks, and
 * exposes it through a filtered collection view for a WPF tree. The shared instance from Instance
 * wires the drag-and-drop, segment and variable commands, and subscribes to local events that add
 * or remove one template when the template list changes. Loading runs Load, then UpdateList(false,
 * ...), then AfterLoad, which sorts by FullPath, sets filters and fires "StaticVariables_Loaded".
 * When _workList is null, the TemplatesView getter runs that load itself. Edits mark records with
 * RecordStatus values and pass templates to MCTStaticVariablesClassInstance.setById. When the
 * template is linked to the current case, edits also append case-level variables to
 * CurrentCaseCl.Instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels.Classes;
using static PRIVARA.PhdSql.Tables.MCTStaticVariablesClass;
using static PRIVARA.PhdSql.Tables.CurrentCase.CurrentCaseClass;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The list state used throughout is _workList, also read as WorkList, together with
    /// WorkStruct. Every command, loader and event handler below reads or replaces entries in that
    /// one collection.
    /// </summary>
    public class MctStaticVariablesViewModel : PhdBaseViewModel<MctStaticVariablesCl>
    {
        /// <summary>
        /// Guards creation of the shared instance in the double-checked lock inside Instance.
        /// </summary>
        private static readonly object StopLock = new object();
        /// <summary>
        /// Holds the filter text. Setting it through StatvarfilterString refreshes TemplatesView
        /// inside an IncLoading/DecLoading pair.
        /// </summary>
        private string _statvarfilterString = "";
        private string _statVarDisplayLabel = "Show Only Template Values";
        /// <summary>
        /// Set to true only on the instance built by Instance.
        /// </summary>
        private bool _globalList;
        /// <summary>
        /// Volatile so that a thread passing the unlocked null check in Instance reads the fully
        /// published reference.
        /// </summary>
        static volatile MctStaticVariablesViewModel _csVm;
        /// <summary>
        /// The delegates registered with LclEvent are kept in fields, so the view model holds the
        /// same delegate objects it handed to the event table.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onTemplateListChanging;
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanged;
        public static MctStaticVariablesViewModel Instance
        {
            get
            {
                // This first check skips the lock once the instance exists. The second check
                // inside the lock stops two threads that both saw null from each building an
                // instance.
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csVm == null)
                        {
                            // The event subscriptions and every command except
                            // ToggleAllExpandedCommand are created only here. View models built
                            // directly with a constructor leave those command properties null.
                            var vm = new MctStaticVariablesViewModel { _globalList = true };
                            vm._onCaseChanged = vm.OnCaseChanged;
                            vm.LclEvent.addEventItem("VM_CaseChanged", vm._onCaseChanged);
                            vm.DropProductCommand = new DelegateCommand<DropCommandParameterNew>(vm.DropStatVarExecute, vm.CanDropStatVar);
                            vm.RemoveSegmentCommand = new DelegateCommand<ModelDeckSegmentEditorCl>(vm.RemoveSegmentExecute, vm.CanRemoveSegment);
                            vm.AddSegmentCommand = new DelegateCommand<StaticVariableDeckCl>(vm.AddSegmentExecute, vm.CanAddSegment);
                            vm.RemoveStatVarCommand = new DelegateCommand<StaticVariableDeckCl>(vm.RemoveStatVarExecute, vm.CanRemoveStatVar);
                            vm.MakeCaseSpecificCommand = new DelegateCommand<StaticVariableDeckCl>(vm.MakeCaseSpecificExecute, vm.CanMakeCaseSpecific);
                            vm._onTemplateListChanging = vm.OnTemplateListChanging;
                            vm.LclEvent.addEventItem("CashTemplates_ListChanged", vm._onTemplateListChanging);
                            // The field is assigned only after all wiring is done, so a caller
                            // that sees a non-null _csVm gets a fully set-up view model.
                            _csVm = vm;
                        }
                    }
                }
                return _csVm;
            }
        }

        /// <summary>
        /// Disposes the shared instance and drops it. The next read of Instance builds a new one
        /// and registers its event handlers again.
        /// </summary>
        public static void Clear()
        {
            if (_csVm != null)
                _csVm.Dispose(true);
            _csVm = null;
        }

        public ICommand DropProductCommand { get; private set; }
        public ICommand AddSegmentCommand { get; private set; }
        public ICommand RemoveSegmentCommand { get; private set; }
        public ICommand RemoveStatVarCommand { get; private set; }
        public ICommand MakeCaseSpecificCommand { get; private set; }

        /// <summary>
        /// Resolves the drop target to a template t in one of three ways: directly, through a
        /// deck's Parent, or through a segment's Deck and then its Parent. It then acts on the
        /// first dropped object. A ModelDeckModelsCl is assigned to the target deck. A
        /// CorpStaticVariableCl is added to the template as a new static variable.
        /// </summary>
        private void DropStatVarExecute(DropCommandParameterNew parameter)
        {
            var im = parameter;
            if (im == null)
                return;

            if (!(im.TargetObject is MctStaticVariablesCl t))
            {
                if (!(im.TargetObject is StaticVariableDeckCl statVar))
                {
                    if (im.TargetObject is ModelDeckSegmentEditorCl segmentEditorCl)
                    {
                        if (segmentEditorCl.Deck != null)
                        {
                            statVar = segmentEditorCl.Deck;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                // Both the deck path and the segment path end here. A deck with no Parent template
                // stops the drop.
                t = statVar.Parent;

                if (t == null)
                {
                    return;
                }
            }            
            // Only the first element of a non-empty list is used. Null data, data that is not a
            // list, or an empty list changes nothing.
            if (im.Data is IList<object> objects && objects.Count > 0)
            {
                if (!(objects[0] is CorpStaticVariableCl corpStaticVariable))
                {
                    // Assigning a model deck needs the drop target itself to be a deck. A drop on
                    // a segment resolves statVar above but still returns here, because
                    // TargetObject is the segment.
                    if (!(im.TargetObject is StaticVariableDeckCl v))
                        return;
                    // A first object that is neither a CorpStaticVariableCl nor a
                    // ModelDeckModelsCl leaves modelDeck null, and the method returns at the next
                    // step without changes.
                    var modelDeck = objects[0] as ModelDeckModelsCl;
                    if (modelDeck != null)
                    {
                        v.ModelDeck = (ModelDeckEditorCl)modelDeck;
                        ((StaticVarDeckStruc)v).CorpStaticVariable.Status = RecordStatus.Change;
                        // The template is flagged Change before it is handed to setById. The
                        // returned struct is applied back to t with SetStruc, and the view is then
                        // refreshed.
                        t.Dirty = RecordStatus.Change;
                        t.SetStruc(MCTStaticVariablesClassInstance.setById(t));
                        v.ModelChanged();
                        TemplatesView.Refresh();
                    }
                    return;
                }
                // The null second argument means the variable is added from the corporate record
                // alone, with no template struct. The struct returned by setById is then applied
                // back onto t.
                t.AddStaticVariable(corpStaticVariable, null);
                t.SetStruc(MCTStaticVariablesClassInstance.setById(t));
                var dv = t.StaticVariableList.FirstOrDefault(x => x.CorpStaticVariableId == corpStaticVariable.CorpStaticVariableId);
                TemplatesView.Refresh();
                // Loads every template linked to the current case that is not yet in _workList.
                // The All check is true only when no entry has that id, so templates already
                // present are skipped.
                foreach (var ctl in CurrentCaseClassInstance.CaseTemplateLinks)
                {
                    if (!_workList.All(x => x.ModelCashTemplateId != ctl.ModelCashtemplateId))
                        continue;
                    UpdateList(ctl.ModelCashtemplateId, false);
                }
                // Only when the target template is linked to the current case is a new case-level
                // variable read for it and added to the current case's StaticVariables.
                if (CurrentCaseClassInstance.CaseTemplateLinks.Any(x => x.ModelCashtemplateId == t.ModelCashTemplateId))
                {
                    var statVarStruc = CurrentCaseClassInstance.readNewModelStaticVar(t.ModelCashTemplateId, corpStaticVariable.CorpStaticVariableId, 0);
                    CurrentCaseCl.Instance.StaticVariables.Add((CaseOverStaticVarCl)statVarStruc);
                }
            }
        }

        /// <summary>
        /// Replaces the entry for the model's template with a fresh copy from getBySingleId in the
        /// same slot, then re-sorts by FullPath. A model whose template is not in the list is
        /// ignored.
        /// </summary>
        public void UpdateModel(FiscalModelsCl Model)
        {
            MctStaticVariablesCl theModel = _workList.FirstOrDefault(x => x.ModelCashTemplateId == Model.ModelCashTemplateId);
            if (theModel == null)
                return;
            int index = _workList.IndexOf(theModel);
            MctStaticVariablesCl newModel = (MctStaticVariablesCl)MCTStaticVariablesClassInstance.getBySingleId(new MCTemplateStaticVarStruc { ModelCashTemplate = new ModelCashTemplateStruc { ModelCashTemplateId = Model.ModelCashTemplateId } });
            _workList[index] = newModel;
            newModel.BaseChanged();
            _workList.Sort(s => s.FullPath, ListSortDirection.Ascending);
            TemplatesView.Refresh();
        }
        /// <summary>
        /// Builds a template struct from the fiscal model, using its Label as both Label and
        /// TreePath, fetches the matching template, adds it and re-sorts by FullPath.
        /// </summary>
        public void AddModel(FiscalModelsCl newModel)
        {
            ModelCashTemplateStruc modeltemp = new ModelCashTemplateStruc()
            {
                Label = newModel.Label,
                ModelCashTemplateId = newModel.ModelCashTemplateId,
                Notes = String.Empty,
                TreePath = newModel.Label
            };
            MctStaticVariablesCl nt = (MctStaticVariablesCl)MCTStaticVariablesClassInstance.getBySingleId(new MCTemplateStaticVarStruc { ModelCashTemplate = modeltemp });
            // Replaces whatever variable list getBySingleId returned with an empty collection, so
            // the new template appears with no variables.
            nt.StaticVariableList = new SortableObservableCollection<StaticVariableDeckCl>();
            _workList.Add(nt);
            _workList.Sort(s => s.FullPath, ListSortDirection.Ascending);
            TemplatesView.Refresh();
        }
        /// <summary>
        /// Adds a corporate variable to the template named in sv, then copies the new deck's
        /// ModelDeck into the matching entry of sv. It then adds the case-level variable if the
        /// template is linked to the current case, and marks the template's whole contents Clean. A
        /// template that is not in WorkList is ignored.
        /// </summary>
        public void AddStaticVariable(MCTemplateStaticVarStruc sv, CorpStaticVariableCl staticVariable)
        {
            var Model = WorkList.FirstOrDefault(x => x.ModelCashTemplateId == sv.ModelCashTemplate.ModelCashTemplateId);
            if (Model == null)
                return;
            Model.AddStaticVariable(staticVariable, sv);
            // The returned template is used below only for its ModelCashTemplateId in the
            // case-link check.
            MctStaticVariablesCl theModel = (MctStaticVariablesCl)MCTStaticVariablesClassInstance.setById(Model);
            StaticVariableDeckCl newDeckStaticVar = Model.StaticVariableList.FirstOrDefault(x => x.CorpStaticVariable.CorpStaticVariableId == staticVariable.CorpStaticVariableId);
            if (newDeckStaticVar != null)
            {
                // Matches the struct entry by corporate variable id, so sv's entry and the
                // template's deck end up pointing at the same ModelDeck object.
                StaticVarDeckStruc newDeckStaticVar2 = sv.StaticVariableList.FirstOrDefault(x => x.CorpStaticVariable.CorpStaticVariableId == staticVariable.CorpStaticVariableId);
                if (newDeckStaticVar2 != null)
                {
                    var modelDeck = newDeckStaticVar.ModelDeck;
                    newDeckStaticVar2.ModelDeck = newDeckStaticVar.ModelDeck;
                }
            }
            // The template is marked Clean after setById, so ListDirty does not count it as
            // changed.
            Model.Dirty = RecordStatus.Clean;

            if (CurrentCaseClassInstance.CaseTemplateLinks.Any(x => x.ModelCashtemplateId == theModel.ModelCashTemplateId))
            {
                var statVar = CurrentCaseClassInstance.readNewModelStaticVar(theModel.ModelCashTemplateId, staticVariable.CorpStaticVariableId, 0);
                CurrentCaseCl.Instance.StaticVariables.Add((CaseOverStaticVarCl)statVar);
            }

            // Every deck in the template is reset to Clean, along with its corporate variable,
            // model deck and segments, not just the deck that was added.
            foreach (var statVarDeck in Model.StaticVariableList)
            {
                statVarDeck.CorpStaticVariable.Status = RecordStatus.Clean;
                statVarDeck.Dirty = RecordStatus.Clean;
                statVarDeck.ModelDeck.Dirty = RecordStatus.Clean;
                foreach (var segment in statVarDeck.ModelDeck.Segments)
                {
                    segment.Dirty = RecordStatus.Clean;
                }
            }
            TemplatesView.Refresh();
        }

        /// <summary>
        /// Applies the same target resolution as DropStatVarExecute and returns false wherever that
        /// method would return early. Data that is not a non-empty list is accepted, so the drop
        /// shows as allowed before the payload is known.
        /// </summary>
        private bool CanDropStatVar(DropCommandParameterNew parameter)
        {
            if (!(parameter.TargetObject is MctStaticVariablesCl t))
            {
                if (!(parameter.TargetObject is StaticVariableDeckCl sv))
                {
                    if (parameter.TargetObject is ModelDeckSegmentEditorCl segmentEditorCl)
                    {
                        if (segmentEditorCl.Deck != null)
                        {
                            sv = segmentEditorCl.Deck;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }

                }
                t = sv.Parent;

                if (t == null)
                {
                    return false;
                }
            }
            if (!(parameter.Data is IList<object> objects) || objects.Count == 0)
                return true;

            if (objects[0] is ModelDeckModelsCl)
            {
                var sv = parameter.TargetObject as StaticVariableDeckCl;
                // A model deck can be dropped only onto a deck whose TypeOf is Model.
                return (sv != null) && sv.TypeOf == StaticVarTypeEnum.Model;
            }

            if (!(objects[0] is CorpStaticVariableCl dv))
                return false;
            // Stops a corporate variable from being added twice to one template. For example, if
            // the template holds ids 3 and 5, dropping 5 gives false and dropping 7 gives true.
            if (t.StaticVariableList.All(x => x.CorpStaticVariableId != dv.CorpStaticVariableId))
                return true;

            return false;

        }
        /// <summary>
        /// Segments can be added only to MultiNumeric decks that already have a segment collection.
        /// </summary>
        private bool CanAddSegment(StaticVariableDeckCl s)
        {
            return s.TypeOf == StaticVarTypeEnum.MultiNumeric && s.Segments != null;
        }
        private void AddSegmentExecute(StaticVariableDeckCl s)
        {
            // Appends a new, empty segment struct to the deck.
            var newSegment = new ModelDeckSegmentEditorStruc();
            s.AddSegment(newSegment);
        }
        /// <summary>
        /// A template-level variable cannot be removed while any template in WorkList holds a case
        /// override with the same corporate id. Overrides themselves can always be removed.
        /// </summary>
        private bool CanRemoveStatVar(StaticVariableDeckCl s)
        {
            if (!s.IsCaseOverride)
                if (CaseSpecificExists(s))
                    return false;
            return true;
        }
        /// <summary>
        /// Recomputes the flag for each template marked Change that has no deck marked Change. The
        /// flag stays Change if any deck is marked Delete, and becomes Clean otherwise. For
        /// example, decks [Clean, Delete] keep Change, while [Clean, Clean] give Clean. Templates
        /// not marked Change are left as they are.
        /// </summary>
        private void UpdateDirtyFlag()
        {
            foreach (MctStaticVariablesCl w in WorkList)
            {
                if (w.Dirty != RecordStatus.Change)
                    continue;
                if (w.StaticVariableList.Any(s => s.Dirty == RecordStatus.Change))
                    continue;
                w.Dirty = w.StaticVariableList.Any(s => s.Dirty == RecordStatus.Change || s.Dirty == RecordStatus.Delete) ? RecordStatus.Change : RecordStatus.Clean;
            }
        }

        /// <summary>
        /// Removes a deck from the template in WorkList that has the deck's ModelCashTemplateId,
        /// re-pointing s.Parent at that entry first. A template that is not in the list ends the
        /// call.
        /// </summary>
        public void RemoveStaticVariable(StaticVariableDeckCl s, bool removeCompletely)
        {
            int statVarId = s.CorpStaticVariableId;
            var parent = WorkList.FirstOrDefault(x => x.ModelCashTemplateId == s.ModelCashTemplateId);
            if (parent == null)
                return;
            s.Parent = parent;
            if (s.Parent == null)
                return;
            // Decided before removal. When a case override is removed completely, the
            // template-level deck with the same corporate id is removed too.
            bool deleteCase = removeCompletely && s.IsCaseOverride;
            s.Parent.RemoveStaticVariable(s);
            s.Parent.StaticVariablesView.Refresh();
            if (deleteCase)
            {
                // With the override gone, this finds the remaining deck for the id. For example,
                // if override and base decks for id 12 are both present, removing the override
                // leaves the base deck, which is then also removed.
                var workDeck = s.Parent.StaticVariableList.FirstOrDefault(x => x.CorpStaticVariableId == statVarId);
                if (workDeck != null)
                {
                    s.Parent.RemoveStaticVariable(workDeck);
                }
            }
            TemplatesView.Refresh();
            UpdateDirtyFlag();
            // Removing an override only marks the current case as Change. Removing a
            // template-level variable passes the template to setById and then calls Save.
            if (s.IsCaseOverride)
            {
                CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
            }
            else
            {
                MctStaticVariablesCl stVars = (MctStaticVariablesCl)MCTStaticVariablesClassInstance.setById(s.Parent);
                Save();
            }
            // Raised so bindings re-read the list, the view and both visibility properties after
            // the removal.
            RaisePropertyChanged("WorkList");
            RaisePropertyChanged("TemplatesView");
            RaisePropertyChanged("TemplatesVisibility");
            RaisePropertyChanged("StatVarDisplayVisibility");
        }
        private void RemoveStatVarExecute(StaticVariableDeckCl s)
        {
            // The command always removes completely, so removing an override also takes out the
            // matching base deck.
            RemoveStaticVariable(s, true);
        }

        private bool CanRemoveSegment(ModelDeckSegmentEditorCl s)
        {
            // Keeps at least one segment: a deck with a single segment cannot lose it.
            return s.Parent.Segments.Count > 1;
        }

        /// <summary>
        /// Finds the first template holding a deck whose ModelDeck id equals the segment's parent
        /// deck id. It then removes the segment from that deck and fires SegmentDeleted with the
        /// removed segment, which is flagged Delete, in the event args.
        /// </summary>
        private void RemoveSegmentExecute(ModelDeckSegmentEditorCl s)
        {
            List<MctStaticVariablesCl> sl = WorkList.Where(x => x.StaticVariableList.Any(y => y.ModelDeck.ModelDeckId == s.Parent.ModelDeckId)).ToList();
            if (!sl.Any())
                return;
            MctStaticVariablesCl listVariable = sl.FirstOrDefault();
            if (listVariable == null)
                return;
            StaticVariableDeckCl deck = listVariable.StaticVariableList.FirstOrDefault(y => y.ModelDeck.ModelDeckId == s.Parent.ModelDeckId);
            if (deck == null)
                return;
            s.Dirty = RecordStatus.Delete;
            deck.Segments.Remove(s);
            // SegmentsChanged runs after the removal, so the deck's change notification reflects
            // the shortened segment list.
            deck.SegmentsChanged();
            EventMgr.Fire(EventList.StaticVariables.SegmentDeleted, this, new PhdEventArgs<string>("Static Variable SegmentDeleted", s));
        }

        /// <summary>
        /// Toggles a case override for the deck's corporate variable within its parent template. If
        /// an override already exists, s is removed with removeCompletely false. Otherwise
        /// AddCaseSpecific builds an override deck, which is placed in the list just before s.
        /// </summary>
        private void MakeCaseSpecificExecute(StaticVariableDeckCl s)
        {
            var sl = WorkList.Where(x => x.ModelCashTemplateId == s.Parent.ModelCashTemplateId).ToList();
            if (!sl.Any()) return;
            MctStaticVariablesCl listVariable = sl.FirstOrDefault();
            if (listVariable == null)
                return;
            if (listVariable.StaticVariableList.Any(x => x.CorpStaticVariableId == s.CorpStaticVariableId && x.IsCaseOverride))
            {
                RemoveStaticVariable(s, false);                
            }
            else
            {
                StaticVariableDeckCl deck = (StaticVariableDeckCl)MCTStaticVariablesClassInstance.AddCaseSpecific(listVariable, (StaticVarDeckStruc)s);
                deck.Parent = listVariable;
                int index = listVariable.StaticVariableList.IndexOf(s);
                // Inserting at the index of s puts the override directly above it. For example, if
                // s is at index 2, the override goes to 2 and s moves to 3.
                listVariable.StaticVariableList.Insert(index, deck);
                CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
                RaisePropertyChanged("StatVarDisplayVisibility");
                TemplatesView.Refresh();
            }
        }

        private bool CanMakeCaseSpecific(StaticVariableDeckCl s)
        {
            // The command is always enabled.
            return true;
        }

        private bool OnCaseChanged(object sender, PhdEventArgs<string> ea)
        {
            // Registered for "VM_CaseChanged". It returns true and changes nothing.
            return true;
        }

        /// <summary>
        /// Reads the template id from the event data and adds or removes that one template. A null
        /// list, null data, or data Convert.ToInt32 cannot convert all return false. Only a
        /// SenderLabel exactly equal to "Removed" (ordinal compare) means removal.
        /// </summary>
        private bool OnTemplateListChanging(object sender, PhdEventArgs<string> ea)
        {
            if (_workList == null)
                return false;
            if (ea.Data == null)
                return false;
            int id;
            try
            {
                id = Convert.ToInt32(ea.Data);
            }
            catch
            {
                return false;
            }
            return UpdateList(id, string.CompareOrdinal(ea.SenderLabel, "Removed") == 0);
        }

        /// <summary>
        /// Removing drops the first entry with the id, and a missing id is ignored. Adding happens
        /// only when the id is absent. A null or unpublished template returns false before any
        /// refresh. Otherwise the result is true, including when the template was already present.
        /// </summary>
        public bool UpdateList(int id, bool remove)
        {
            if (remove)
            {
                var result = _workList.Where(x => x.ModelCashTemplateId == id).ToList();
                if (result.Any())
                {
                    var item = result.FirstOrDefault();
                    _workList.Remove(item);
                }
            }
            else
            {
               if (!_workList.Where(x => x.ModelCashTemplateId == id).Any())
                {
                    MCTemplateStaticVarStruc newTemplate = MCTStaticVariablesClassInstance.getBySingleId(id);
                    if (newTemplate == null || !newTemplate.ModelCashTemplate.IsPublished)
                        return false;
                    MctStaticVariablesCl nt = (MctStaticVariablesCl)newTemplate;
                    // Segments are built and the variable filter is set before the template joins
                    // the list, so bound views see a ready entry.
                    nt.BuildSegments(newTemplate.StaticVariableList);
                    using (nt.StaticVariablesView.DeferRefresh())
                    {
                        nt.StaticVariablesView.Filter = StaticVariablesFilter;
                    }
                    _workList.Add(nt);
                    _workList.Sort(s => s.DisplayLabel, ListSortDirection.Ascending);
                    // The raw struct is also appended to MCTStaticVariablesClassInstance.WorkList,
                    // so both lists hold the new template.
                    MCTStaticVariablesClassInstance.WorkList.Add(newTemplate);
                }
            }
            TemplatesView.Refresh();
            RaisePropertyChanged("WorkList");
            RaisePropertyChanged("TemplatesView");
            RaisePropertyChanged("TemplatesVisibility");

            return true;
        }

        /// <summary>
        /// The remove branch drops only the first entry of the list. The load branch fills
        /// _workList through WorkStruct.LoadList, adds any case-linked template still missing, then
        /// sorts by DisplayLabel.
        /// </summary>
        private bool UpdateList(bool remove, bool onlyApplied = false)
        {
            if (remove)
            {
                var result = _workList.ToList();
                if (result.Any())
                {
                    var item = result.FirstOrDefault();
                    _workList.Remove(item);
                }
            }
            else { 
                WorkStruct.LoadList(_workList, false);
                foreach (var ctl in CurrentCaseClassInstance.CaseTemplateLinks)
                {
                    if (!_workList.All(x => x.ModelCashTemplateId != ctl.ModelCashtemplateId)) continue;
                    UpdateList(ctl.ModelCashtemplateId, false);
                }
                _workList.Sort(s => s.DisplayLabel, ListSortDirection.Ascending);
            }
            TemplatesView.Refresh();
            RaisePropertyChanged("WorkList");
            RaisePropertyChanged("TemplatesView");
            RaisePropertyChanged("TemplatesVisibility");

            return true;
        }

        public phdBaseListCl<MCTemplateStaticVarStruc> DalList { get; set; }
        private PropertyChangedEventHandler Handler { get; set; }

        /// <summary>
        /// True when any template is marked Change or Delete, that is, anything other than Clean.
        /// </summary>
        public bool ListDirty => WorkList.Where(o => o.Dirty != RecordStatus.Clean).Any();

        /// <summary>
        /// Called by both constructors, so ExpandedItems and ToggleAllExpandedCommand exist on
        /// every instance.
        /// </summary>
        private void InitCommands()
        {
            ExpandedItems = new ObservableCollection<object>();
            ToggleAllExpandedCommand = new DelegateCommand<bool>(ToggleAllExpandedExecute);

            RaisePropertyChanged("ToggleAllExpandedCommand");
        }

        /// <summary>
        /// This constructor puts StaticVariablesFilter on the list's collection view. The handler
        /// constructor below attaches a PropertyChanged handler to the list instead.
        /// </summary>
        public MctStaticVariablesViewModel()
        {
            WorkStruct = new MctStaticVariablesCl();
            _workList = new SortableObservableCollection<MctStaticVariablesCl>();
            using (_workList.CollectionView.DeferRefresh())
            {
                _workList.CollectionView.Filter = StaticVariablesFilter;
            }
            InitCommands();
            ViewModelName = "MctStaticVariable";
        }

        public MctStaticVariablesViewModel(PropertyChangedEventHandler pHandler)
        {
            WorkStruct = new MctStaticVariablesCl();
            ViewModelName = "MctStaticVariable";
            InitCommands();
            Handler = pHandler;
            _workList = new SortableObservableCollection<MctStaticVariablesCl>();
            _workList.AddHandler(Handler);
        }

        public override void Load()
        {            
            // The choice of applied-only models comes from the shared fiscal-models view model.
            Load(FiscalModelsClassViewModel.Instance.OnlyApplied);
        }
        public void Load(bool onlyApplied)
        {            
            UpdateList(false, onlyApplied);
            AfterLoad();
        }

        /// <summary>
        /// Rebuilds _workList from the fiscal models selected in the tree, skipping template ids
        /// already added. A null selection leaves the list empty. Paths are built, the list is
        /// sorted by FullPath, and the post-load steps run.
        /// </summary>
        public void LoadFromDalList(bool onlyApplied)
        {
            if (_workList.Count > 0)
            {
                _workList.Clear();
            }
            if (FiscalModelsClassViewModel.Instance.SelectedModelTree != null)
                foreach (FiscalModelsCl item in FiscalModelsClassViewModel.Instance.SelectedModelTree)
                {
                    MCTemplateStaticVarStruc mm = MCTStaticVariablesClassInstance.getBySingleId(item.ModelCashTemplateId);
                    if (!_workList.Any(x => x.ModelCashTemplateId == mm.ModelCashTemplate.ModelCashTemplateId))
                    {
                        MctStaticVariablesCl nt = (MctStaticVariablesCl)mm;
                        nt.BuildSegments(mm.StaticVariableList);
                        using (nt.StaticVariablesView.DeferRefresh())
                        {
                            nt.StaticVariablesView.Filter = StaticVariablesFilter;
                        }
                        _workList.Add(nt);
                    }
                }
            BuildPaths(_workList);
            _workList.Sort(s => s.FullPath, ListSortDirection.Ascending);
            TemplatesView.Refresh();
            RaisePropertyChanged("WorkList");
            RaisePropertyChanged("TemplatesView");
            RaisePropertyChanged("TemplatesVisibility");
            AfterLoad();
        }

        /// <summary>
        /// Turns each entry's FullPath into a slash-separated chain of ancestor labels by walking
        /// ParentId through the same list. For example, A (id 1, parent 0), B (id 2, parent 1) and
        /// C (id 3, parent 2) give "A/B/C" for C. The walk stops at parent 0, at a missing parent,
        /// or at a template that is its own parent.
        /// </summary>
        private void BuildPaths(SortableObservableCollection<MctStaticVariablesCl> workList)
        {
            for (int i = 0; i < workList.Count; i++)
            {
                // Each entry stays in the list and in use after its loop pass.
                MctStaticVariablesCl work = workList[i];
                {

                    if (work == null)
                        continue;
                    if (string.IsNullOrEmpty(work.FullPath))
                    {
                        work.FullPath = work.Label;
                    }
                    int parent = work.ParentId;
                    while (parent > 0)
                    {
                        MctStaticVariablesCl newMctList = workList.Find(z => z.ModelCashTemplateId == parent);
                        if (newMctList != null)
                        {
                            // Ancestor labels are trimmed before being prepended. The entry's own
                            // label, used as the starting FullPath, is not trimmed.
                            work.FullPath = newMctList.Label.Trim() + "/" + work.FullPath;
                            if (newMctList.ParentId != newMctList.ModelCashTemplateId)
                                parent = newMctList.ParentId;
                            else
                                parent = 0;
                        }
                        else
                        {
                            parent = 0;
                        }
                    }
                }
            }
        }
        public void Load(int pTemplateId)
        {
            // Loads a single template's entries into _workList, then runs the shared post-load
            // steps.
            WorkStruct.LoadList(_workList, pTemplateId);
            AfterLoad();
        }

        /// <summary>
        /// Fills and returns a new collection and leaves _workList untouched. No paths are built
        /// and AfterLoad is not run.
        /// </summary>
        public SortableObservableCollection<MctStaticVariablesCl> Load(FiscalModelsStruc pTemplate)
        {
            SortableObservableCollection<MctStaticVariablesCl> workList = new SortableObservableCollection<MctStaticVariablesCl>();
            WorkStruct.LoadList(workList, pTemplate.ModelCashTemplateId);
            return workList;
        }

        /// <summary>
        /// Returns a separate collection with paths built and sorted by FullPath. The view model's
        /// own list is not changed.
        /// </summary>
        public SortableObservableCollection<MctStaticVariablesCl> Load(FiscalModelsCl pTemplate)
        {
            SortableObservableCollection<MctStaticVariablesCl> workList = WorkStruct.LoadList(pTemplate);
            BuildPaths(workList);
            workList.Sort(s => s.FullPath, ListSortDirection.Ascending);
            return workList;
        }
        public ICommand ToggleAllExpandedCommand { get; private set; }

        private void ToggleAllExpandedExecute(bool expand)
        {
            // Routed through ExpansionState, which also sets AllExpanded.
            ExpansionState = expand;
        }

        private bool _allExpanded;
        public bool AllExpanded
        {
            get { return _allExpanded; }
            set
            {
                _allExpanded = value;
                RaisePropertyChanged("AllExpanded");
            }
        }

        private bool _suspendExpansionUpdates;
        public bool SuspendExpansionUpdates
        {
            get { return _suspendExpansionUpdates; }
            set
            {
                _suspendExpansionUpdates = value;
                RaisePropertyChanged("SuspendExpansionUpdates");
            }
        }

        /// <summary>
        /// Nullable: a null value is stored without changing AllExpanded.
        /// </summary>
        private bool? _expansionState;
        public bool? ExpansionState
        {
            get { return _expansionState; }
            set
            {
                if (value != null)
                    AllExpanded = (bool)value;
                _expansionState = value;
                RaisePropertyChanged("ExpansionState");
            }
        }
        private ObservableCollection<object> _expandedItems;
        public ObservableCollection<object> ExpandedItems
        {
            get { return _expandedItems; }
            set
            {
                _expandedItems = value;
                RaisePropertyChanged("ExpandedItems");
            }
        }
        /// <summary>
        /// Sorts the list by FullPath and sets the filter on WorkStruct's variable view. It then
        /// raises the visibility properties and fires "StaticVariables_Loaded" with the current
        /// case id as data.
        /// </summary>
        private void AfterLoad()
        {
            WorkList.Sort(x => x.FullPath, ListSortDirection.Ascending);
            using (WorkStruct.StaticVariablesView.DeferRefresh())
            {
                WorkStruct.StaticVariablesView.Filter = StaticVariablesFilter;
            }

            RaisePropertyChanged("TemplatesVisibility");
            RaisePropertyChanged("StatVarDisplayVisibility");
            PhdEventArgs<string> ea = new PhdEventArgs<string>("StaticVariables_Loaded", CurrentUser.CurrentCaseId);
            EventMgr.Fire("StaticVariables_Loaded", this, ea);
            
        }

        /// <summary>
        /// When _workList is null, creates and loads the list inside an IncLoading/DecLoading pair.
        /// It then sets the filter and adds a FullPath sort description on the collection view, on
        /// top of the list's own sort.
        /// </summary>
        public ListCollectionView TemplatesView
        {
            get
            {
                if (_workList == null)
                {
                    IncLoading();
                    _workList = new SortableObservableCollection<MctStaticVariablesCl>();
                    Load(FiscalModelsClassViewModel.Instance.OnlyApplied);
                    
                    using (_workList.CollectionView.DeferRefresh())
                    {
                        _workList.CollectionView.Filter = StaticVariablesFilter;
                        _workList.CollectionView.SortDescriptions.Add(new SortDescription("FullPath",
                            ListSortDirection.Ascending));
                    }
                    DecLoading();
                }
                return _workList.CollectionView;
            }
        }

        public ListCollectionView StaticVariablesView { get; set; }

        public string StatvarfilterString
        {
            get
            {
                return _statvarfilterString;
            }
            set
            {
                _statvarfilterString = value;
                RaisePropertyChanged("StatvarfilterString");
                IncLoading();
                TemplatesView.Refresh();
                DecLoading();
            }
        }

        /// <summary>
        /// Hidden when the list has any template and Visible when it is empty.
        /// </summary>
        public Visibility TemplatesVisibility
        {
            get
            {
                if (_workList.Any())
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }
        public Visibility AddStaticVariableButtonVisible => Visibility.Visible;

        /// <summary>
        /// Accepts every item, so all the views that use it show every entry.
        /// </summary>
        private bool StaticVariablesFilter(object item)
        {
            return true;
        }

        /// <summary>
        /// True when any template in WorkList holds at least one case-override deck. This drives
        /// StatVarDisplayVisibility.
        /// </summary>
        private bool HasCaseSpecific
        {
            get { return WorkList.Any(x => x.StaticVariableList.Any(y => y.IsCaseOverride)); }
        }

        /// <summary>
        /// Checks every template, not only the deck's parent, for an override with the same
        /// corporate variable id.
        /// </summary>
        private bool CaseSpecificExists(StaticVariableDeckCl pStatVar)
        {
            return WorkList.Any(x => x.StaticVariableList.Any(y => y.IsCaseOverride && y.CorpStaticVariableId == pStatVar.CorpStaticVariableId));
        }

        public Visibility StatVarDisplayVisibility
        {
            get
            {
                if (!HasCaseSpecific)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;                
            }
        }
        public string StatVarDisplayLabel
        {
            get { return _statVarDisplayLabel; }
            set
            {
                _statVarDisplayLabel = value;
                RaisePropertyChanged("StatVarDisplayLabel");
            }
        }
        /// <summary>
        /// When no template matches, a new empty template is returned instead of null.
        /// </summary>
        public override MctStaticVariablesCl this[MctStaticVariablesCl index]
        {
            // Returns the first entry whose ModelCashTemplateId matches the key's.
            get
            {
                MctStaticVariablesCl template = new MctStaticVariablesCl();
                foreach (MctStaticVariablesCl t in _workList.Where(t => t.ModelCashTemplateId == index.ModelCashTemplateId))
                {
                    template = t;
                    break;
                }
                return template;
            }
            // Replaces the first matching entry in place. With no match the position is -1 and the
            // list is left unchanged.
            set
            {
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelCashTemplateId == index.ModelCashTemplateId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        /// <summary>
        /// Follows the same steps as RemoveSegmentExecute: finds the first deck using the segment's
        /// parent model deck, flags the segment Delete, removes it and fires SegmentDeleted.
        /// </summary>
        public void RemoveSegment(ModelDeckSegmentEditorCl s)
        {
            List<MctStaticVariablesCl> sl = WorkList.Where(x => x.StaticVariableList.Any(y => y.ModelDeck.ModelDeckId == s.Parent.ModelDeckId)).ToList();
            if (!sl.Any())
                return;
            MctStaticVariablesCl widget = sl.FirstOrDefault();
            if (widget == null)
                return;
            StaticVariableDeckCl deck = widget.StaticVariableList.FirstOrDefault(y => y.ModelDeck.ModelDeckId == s.Parent.ModelDeckId);
            if (deck == null)
                return;
            s.Dirty = RecordStatus.Delete;
            deck.Segments.Remove(s);
            deck.SegmentsChanged();
            EventMgr.Fire(EventList.StaticVariables.SegmentDeleted, this, new PhdEventArgs<string>("Static Variable SegmentDeleted", s));
        }

        /// <summary>
        /// Searches the list returned by WorkStruct.GetList rather than _workList.
        /// </summary>
        public StaticVariableDeckCl GetById(int statVarId)
        {
            var list = WorkStruct.GetList();
            StaticVariableDeckCl sv = new StaticVariableDeckCl();
            return getById(list, statVarId);
        }
        /// <summary>
        /// Returns the first deck with the corporate variable id across all templates in the given
        /// list, or a new empty deck when none matches. It never returns null.
        /// </summary>
        private StaticVariableDeckCl getById(SortableObservableCollection<MctStaticVariablesCl> pSearchList, int statVarId)
        {
            StaticVariableDeckCl sv = new StaticVariableDeckCl();
            foreach (MctStaticVariablesCl st in pSearchList)
            {
                StaticVariableDeckCl v = st.StaticVariableList.FirstOrDefault( x => x.CorpStaticVariableId == statVarId);
                if (v != null && v.CorpStaticVariableId == statVarId)
                {
                    return v;
                    
                }
            }
            return sv;
        }

        /// <summary>
        /// Reloads the whole list when it is empty or lacks the template. The result prefers a case
        /// override: OrderByDescending puts IsCaseOverride true first, so if a base deck and an
        /// override both hold id 12, the override is returned. A new empty deck stands in for any
        /// miss.
        /// </summary>
        public StaticVariableDeckCl GetById(int templateId, int statVarId)
        {
            if (_workList == null || _workList.Count < 1 || _workList.All(x => x.ModelCashTemplateId != templateId))
            {
                _workList = new SortableObservableCollection<MctStaticVariablesCl>();
                Load();
            }
            var tempSv = WorkList.Where(x => x.ModelCashTemplateId == templateId).ToList();
            if (!tempSv.Any())
                return new StaticVariableDeckCl();
            MctStaticVariablesCl modelClass = tempSv.FirstOrDefault();
            if (modelClass == null)
                return new StaticVariableDeckCl();
            var sv = modelClass.StaticVariableList.Where(x => x.CorpStaticVariableId == statVarId).ToList();
            if (!sv.Any())
                return new StaticVariableDeckCl();

            return sv.OrderByDescending(x => x.IsCaseOverride).FirstOrDefault();
        }

        /// <summary>
        /// Matches the template by FullPath against the model's TreePath rather than by id, and
        /// removes only the first match.
        /// </summary>
        public void RemoveModel(FiscalModelsCl fModel)
        {
            MctStaticVariablesCl modelClass =
                _workList.FirstOrDefault(
                    s => s.FullPath == fModel.TreePath);
            if (modelClass != null)
                _workList.Remove(modelClass);
            TemplatesView.Refresh();
        }

        /// <summary>
        /// Copies CanOverride and Label onto every deck with the corporate id in every template,
        /// overrides included.
        /// </summary>
        internal void UpdateStaticVariable(CorpStaticVariableStruc statVar)
        {
            foreach (var sl in _workList)
            {
                foreach (StaticVariableDeckCl sv in sl.StaticVariableList.Where(x => x.CorpStaticVariableId == statVar.CorpStaticVariableId))
                {
                    sv.CorpStaticVariable.CanOverride = statVar.CanOverride;
                    sv.Label = statVar.Label;
                }
            }
        }

        /// <summary>
        /// A template not yet in the list is cast and appended as it is. An existing one has the
        /// struct applied and its segments rebuilt from the struct's variable list.
        /// </summary>
        public void UpdateTemplate(MCTemplateStaticVarStruc template)
        {
            var w = _workList.FirstOrDefault(x => x.ModelCashTemplateId == template.ModelCashTemplate.ModelCashTemplateId);
            if (w == null)
            {
                _workList.Add((MctStaticVariablesCl) template);
            } 
            else
            {
                w.SetStruc(template);
                w.BuildSegments(template.StaticVariableList);
            }
            
        }
    }
}
