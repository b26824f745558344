/*
 * Wraps one model cash template and its static variables (an MCTemplateStaticVarStruc) as a
 * bindable view model, and keeps its StaticVariableDeckCl children in a sorted, observable
 * collection. The conversion operators move between the record and this class. The LoadList
 * overloads fill the shared MCTStaticVariablesClass WorkList from different sources, then wrap
 * each entry, build its children and mark it Clean. The Save methods push dirty records back into
 * that same WorkList before committing through setAll or setById. AddStaticVariable and
 * RemoveStaticVariable change the record, the child collection, the store and the CaseEco engine,
 * then fire events so forms refresh. A Loading counter raised around loads keeps the shared change
 * handler quiet while collections are built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.Resources;

#pragma warning disable 1591

// ReSharper disable CheckNamespace
namespace PRIVARA.ViewModels
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Summary description for MctStaticVariablesCl.
    /// </summary>
    public class MctStaticVariablesCl : PhdBaseCl<MctStaticVariablesCl>, IComparer<MctStaticVariablesCl>
    {
        /// <summary>
        /// Backing record for nearly every property here. Design mode leaves it unset, so members
        /// that read it assume a runtime instance; the conversion operators hand it in and out
        /// directly.
        /// </summary>
        private MCTemplateStaticVarStruc _workStruc;
        /// <summary>
        /// Cached path for FullPath; an empty string means not yet resolved. FullPath and
        /// GetFullPath fill it.
        /// </summary>
        private string                   _fullPath = string.Empty;

        public bool IsParentRecord => true;

        /// <summary>
        /// Reads the template without the null check that Label uses, so ModelCashTemplate must be
        /// set.
        /// </summary>
        public int ParentId => _workStruc.ModelCashTemplate.parentId;

        public int ModelCashTemplateId
        {
            get => _workStruc.ModelCashTemplate.ModelCashTemplateId;
            set
            {
                // The record is flagged only on a real change: assigning the current id raises
                // nothing and leaves Dirty as it was.
                if (_workStruc.ModelCashTemplate.ModelCashTemplateId != value)
                {
                    _workStruc.ModelCashTemplate.ModelCashTemplateId = value;
                    RaisePropertyChanged();
                    // Goes through the Dirty override, so the status is also written into
                    // _workStruc.Status.
                    Dirty = RecordStatus.Change;
                }
            }
        }

        /// <summary>
        /// Child deck collection. It is created lazily by the StaticVariableList getter or
        /// StaticVariablesView, or replaced by BuildSegments and the LoadList overloads.
        /// </summary>
        private SortableObservableCollection<StaticVariableDeckCl> _staticVariableList;

        public SortableObservableCollection<StaticVariableDeckCl> StaticVariableList
        {
            get
            {
                // A collection created here has no StaticVariableListChanged handler attached; the
                // loaders attach it themselves after assigning a built list.
                if (_staticVariableList == null)
                {
                    _staticVariableList = new SortableObservableCollection<StaticVariableDeckCl>();
                }
                return _staticVariableList;
            }
            set
            {
                _staticVariableList = value;
                RaisePropertyChanged();
            }
        }

        public ListCollectionView StaticVariablesView
        {
            get
            {
                // A null or empty list is swapped for a new empty collection with the change
                // handler attached. A list that already holds items has its view returned
                // unchanged.
                if (_staticVariableList == null || _staticVariableList.Count == 0)
                {
                    _staticVariableList = new SortableObservableCollection<StaticVariableDeckCl>();
                    _staticVariableList.AddHandler(StaticVariableListChanged);

                    // DeferRefresh holds back the view refresh until the using block is disposed,
                    // so setting the filter causes only one refresh.
                    using (_staticVariableList.CollectionView.DeferRefresh())
                    {
                        _staticVariableList.CollectionView.Filter = StaticVariablesFilter;
                    }
                }
                return _staticVariableList.CollectionView;
            }
        }
        /// <summary>
        /// Static handler shared by the child collections of every instance. It acts only outside
        /// loads, skips Dirty and BaseClass notifications, and only when the sender is an
        /// MctStaticVariablesCl. It then asks CaseEco to delete against that template id with an
        /// empty StaticVarDeckStruc.
        /// </summary>
        private static void StaticVariableListChanged(object sender, PropertyChangedEventArgs e)
        {
            // Loading stays above zero between IncLoading and DecLoading in the loaders, so events
            // raised while collections are built are ignored.
            if (Loading > 0)
                return;

            if (e.PropertyName == nameof(Dirty) || e.PropertyName == nameof(BaseClass))
                return;

            // try to cast sender to MctStaticVariablesCl object, if it fails then return immediately
            if (!(sender is MctStaticVariablesCl obj)) return;

            // A false return is not thrown; CaseEco.LastError is logged at Info level and
            // processing continues.
            if (!CaseEco.Instance.UpdateTemplateStaticVariable(obj.ModelCashTemplateId, new StaticVarDeckStruc(), ActionType.Delete))
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, "MctStaticVariablesCl.StaticVariableListChanged", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
            }
        }
        /// <summary>
        /// Accepts every item, so the view shows the whole collection.
        /// </summary>
        private bool StaticVariablesFilter(object obj)
        {
            return true;
        }

        public string Label
        {
            // Returns an empty string rather than throwing when no template is attached.
            get => _workStruc.ModelCashTemplate == null ? string.Empty : _workStruc.ModelCashTemplate.Label;
            set
            {
                // With no template the assignment is dropped without error. This setter neither
                // raises PropertyChanged nor sets Dirty, so a label edit alone does not make Save
                // write the record.
                if (_workStruc.ModelCashTemplate == null)
                    return;
                _workStruc.ModelCashTemplate.Label = value;

            }
        }
        /// <summary>
        /// Unlike Label, this reads the template directly and needs ModelCashTemplate to be
        /// non-null.
        /// </summary>
        public string DisplayLabel
        {
            get => _workStruc.ModelCashTemplate.Label;
        }

        public string FullPath
        {
            get
            {
                // Resolution order: cached _fullPath, then Label when there is no template, then a
                // lookup when the template has no TreePath, and finally the template's TreePath,
                // which is cached.
                if (string.IsNullOrEmpty(_fullPath) && _workStruc.ModelCashTemplate == null)
                {
                    return Label;
                }
                if (string.IsNullOrEmpty(_fullPath) && _workStruc.ModelCashTemplate != null)
                {
                    if (string.IsNullOrEmpty(_workStruc.ModelCashTemplate.TreePath))
                    {
                        // GetFullPath writes _fullPath through the FullPath setter, so the check
                        // below sees the looked-up path. If the lookup finds nothing, _fullPath
                        // becomes null and the method falls through to TreePath.
                        GetFullPath();
                    }
                }
                if (!string.IsNullOrEmpty(_fullPath))
                {
                    return _fullPath;
                }
                // Example: with _fullPath empty and TreePath "A/B", no lookup runs, "A/B" is
                // stored in _fullPath and returned, and later reads hit the cache.
                return _fullPath = _workStruc.ModelCashTemplate.TreePath;
            }
            set { _fullPath = value; }
        }
        /// <summary>
        /// Uses ModelCashTemplateId as the key into FiscalModelsClass and stores that model's
        /// TreePath as FullPath. It stores null when no model matches.
        /// </summary>
        public void GetFullPath()
        {
            var pathThis = Label;
            var rootId = _workStruc.ModelCashTemplate.parentId;

            var fmStructure = FiscalModelsClass.FiscalModelsClassInstance.GetSingleById(ModelCashTemplateId);
            FullPath = fmStructure?.TreePath;

        }
        /// <summary>
        /// What is the table form for the most recent Save/Update this object performed.
        /// </summary>
        public override RecordStatus Dirty
        {
            // Status lives on the record, so a record swapped in by Save or SetStruc carries its
            // own Dirty value.
            get => _workStruc.Status;
            set
            {
                // The base setter runs first and its stored value is read back, so the base class
                // and the record always hold the same status.
                base.Dirty          = value;
                _workStruc.Status = base.Dirty;
            }
        }

        /// <summary>
        /// Gets the FiscalModelsCl object that the static variables of this object belong to.
        /// </summary>
        public FiscalModelsCl Parent { get; private set; }

        public MctStaticVariablesCl()
        {
            // In the designer the constructor stops here and _workStruc stays unset.
            if (IsDesignMode()) return;

            // Only an empty static variable list is created. ModelCashTemplate is not assigned
            // here, which is why Label and FullPath test it for null.
            _workStruc = new MCTemplateStaticVarStruc
            {
                StaticVariableList = new phdBaseListCl<StaticVarDeckStruc>()
            };
        }

        public MctStaticVariablesCl(ModelCashTemplateStruc templateStruc)
        {
            if (IsDesignMode()) return;

            // Copies only label, parent id, template id and formula list from the given template
            // and forces IsPublished to true. The template's static variables are not carried
            // over; the new instance starts with an empty list.
            _workStruc = new MCTemplateStaticVarStruc
            {
                ModelCashTemplate =
                        new ModelCashTemplateStruc
                        {
                            IsPublished       = true,
                            Label             = templateStruc.Label,
                            parentId          = templateStruc.parentId,
                            ModelCashTemplateId = templateStruc.ModelCashTemplateId,
                            FormulaList       = templateStruc.FormulaList
                        },
                StaticVariableList =
                        new phdBaseListCl<StaticVarDeckStruc>()
            };
        }
        /// <summary>
        /// Explicit conversion from Struc.
        /// </summary>
        /// <param name="x">The Struc.</param>
        /// <returns>A MctStaticVariablesCl object.</returns>
        public static explicit operator MctStaticVariablesCl(MCTemplateStaticVarStruc x)
        {
            // Null input throws InvalidOperationException instead of producing a null instance.
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            // Builds through the parameterless constructor, then replaces its record with x. Dirty
            // therefore reports whatever Status x already has.
            var rv = new MctStaticVariablesCl
            {
                _workStruc = x
            };
            // Turns x's entries into StaticVariableDeckCl children parented to rv and sorted by
            // Label. No change handler is attached here.
            rv.BuildSegments(x.StaticVariableList);
            return rv;
        }

        /// <summary>
        /// Explicit conversion to Struc.
        /// </summary>
        /// <param name="x">the MctStaticVariablesCl object.</param>
        /// <returns>A MCTemplateStaticVarStruc struc.</returns>
        public static implicit operator MCTemplateStaticVarStruc(MctStaticVariablesCl x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            // The WorkList lookups in Save cast through this operator, so Contains and IndexOf
            // match on whatever equality MCTemplateStaticVarStruc defines for this record.
            return x._workStruc;
        }

        /// <summary>
        /// Loads a list. Does not commit.
        /// </summary>
        /// <param name="pList">The list to fill.</param>
        [SuppressMessage("ReSharper", "ExceptionNotDocumentedOptional")]
        public override void LoadList(SortableObservableCollection<MctStaticVariablesCl> pList)
        {
            // Raised before any work and lowered in finally, so early returns and caught
            // exceptions still restore the counter.
            IncLoading();

            try
            {
                pList.Clear();

                // Both the caller's list and the shared WorkList are emptied before the case
                // check, so with no open case both stay empty.
                MCTStaticVariablesClass.MCTStaticVariablesClassInstance.Clear();

                if (CurrentUser.CurrentCaseId <= 0)
                    return;

                // Fills the shared WorkList, which the loop below reads.
                MCTStaticVariablesClass.MCTStaticVariablesClassInstance.getByCase(0);

                foreach (var item in MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList)
                {
                    // The conversion already builds children; they are rebuilt below with obj as
                    // parent, sorted by Label, and given the change handler.
                    var obj = (MctStaticVariablesCl) item;

                    var x = new StaticVariableDeckCl();
                    obj.StaticVariableList = x.BuildSegments(item.StaticVariableList, obj);
                    obj.StaticVariableList.Sort(y => y.Label, ListSortDirection.Ascending);
                    obj.StaticVariableList.AddHandler(StaticVariableListChanged);

                    // Marked Clean after setup so that Save skips these records until they are
                    // edited.
                    obj.Dirty = RecordStatus.Clean;
                    pList.Add(obj);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed; pList keeps whatever entries were added
                // before the failure.
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, "MctStaticVariablesCl.LoadList", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
            }

            finally
            {
                DecLoading();
            }
        }

        /// <summary>
        /// Returns a new collection instead of filling one. It reads getAllStaticVariables, leaves
        /// the shared WorkList untouched and attaches no change handler to the children.
        /// </summary>
        public SortableObservableCollection<MctStaticVariablesCl> GetList()
        {
            var rVar = new SortableObservableCollection<MctStaticVariablesCl>();

            IncLoading();

            try
            {
                if (CurrentUser.CurrentCaseId <= 0)
                    return rVar;

                var list = FiscalModelsClass.FiscalModelsClassInstance.getAllStaticVariables();

                foreach (var item in list)
                {
                    var obj = (MctStaticVariablesCl) item;

                    var x = new StaticVariableDeckCl();
                    obj.StaticVariableList = x.BuildSegments(item.StaticVariableList, obj);
                    obj.StaticVariableList.Sort(y => y.Label, ListSortDirection.Ascending);

                    obj.Dirty = RecordStatus.Clean;
                    rVar.Add(obj);
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, "MctStaticVariablesCl.LoadList", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
            }
            finally
            {
                DecLoading();
            }

            return rVar;
        }

        public void LoadList(SortableObservableCollection<MctStaticVariablesCl> pList, bool onlyApplied)
        {
            IncLoading();

            try
            {
                pList.Clear();

                MCTStaticVariablesClass.MCTStaticVariablesClassInstance.Clear();

                if (CurrentUser.CurrentCaseId <= 0)
                    return;

                // With no selected model tree, WorkList stays empty and pList comes back empty. A
                // template returned for two selected models is added, and wrapped, twice.
                if (FiscalModelsClassViewModel.Instance.SelectedModelTree != null)
                {
                    foreach (var m in FiscalModelsClassViewModel.Instance.SelectedModelTree)
                    {
                        var list = FiscalModelsClass.FiscalModelsClassInstance.getStaticVarsByModel((FiscalModelsStruc) m);
                        foreach (var stv in list)
                        {
                            MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.Add(stv);
                        }
                    }
                }

                foreach (var item in MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList)
                {
                    var obj = (MctStaticVariablesCl) item;

                    var temp = new StaticVariableDeckCl();
                    obj.StaticVariableList = temp.BuildSegments(item.StaticVariableList, obj);
                    obj.StaticVariableList.Sort(x => x.Label, ListSortDirection.Ascending);
                    obj.StaticVariableList.AddHandler(StaticVariableListChanged);

                    obj.Dirty = RecordStatus.Clean;
                    pList.Add(obj);
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, "MctStaticVariablesCl.LoadList", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
            }

            finally
            {
                DecLoading();
            }
        }

        /// <summary>
        /// Loads one template by id. Its Dirty is whatever status the loaded record carries,
        /// because it is not reset to Clean, and its children get no change handler.
        /// </summary>
        public void LoadList(SortableObservableCollection<MctStaticVariablesCl> pList,int pTemplateId)
        {
            IncLoading();

            try
            {
                pList.Clear();

                MCTStaticVariablesClass.MCTStaticVariablesClassInstance.Clear();

                if (CurrentUser.CurrentCaseId <= 0)
                    return;

                var mcTemplate = MCTStaticVariablesClass.MCTStaticVariablesClassInstance.getBySingleId(pTemplateId);
                // An unknown id leaves pList empty.
                if (mcTemplate == null)
                    return;

                var obj = (MctStaticVariablesCl) mcTemplate;
                pList.Add(obj);
            }
            catch (Exception e)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, "MctStaticVariablesCl.LoadList", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
            }

            finally
            {
                DecLoading();
            }
        }

        /// <summary>
        /// Loads the static variables of one model into a new collection and sets each entry's
        /// Parent to that model. This overload does not check CurrentCaseId.
        /// </summary>
        public SortableObservableCollection<MctStaticVariablesCl> LoadList(FiscalModelsCl pmodel)
        {
            IncLoading();
            var pList = new SortableObservableCollection<MctStaticVariablesCl>();
            try
            {
                pList.Clear();

                MCTStaticVariablesClass.MCTStaticVariablesClassInstance.Clear();


                phdBaseListCl<MCTemplateStaticVarStruc> staticVars = FiscalModelsClass.FiscalModelsClassInstance.getStaticVarsByModel((FiscalModelsStruc) pmodel);
                // Returning inside try still runs finally, so DecLoading balances IncLoading.
                if (staticVars == null)
                    return pList;

                foreach (var stv in staticVars)
                {
                    // Keeps only entries for the model's own template. Example: for a model with
                    // template 12, entries for templates 12 and 15 come back and only the 12 entry
                    // is kept.
                    if (pmodel.ModelCashTemplateId == stv.ModelCashTemplate.ModelCashTemplateId)
                    {
                        MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.Add(stv);
                    }
                }

                foreach (var item in MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList)
                {
                    var obj = (MctStaticVariablesCl) item;

                    var temp = new StaticVariableDeckCl();
                    obj.StaticVariableList = temp.BuildSegments(item.StaticVariableList, obj);
                    obj.StaticVariableList.Sort(x => x.Label, ListSortDirection.Ascending);
                    obj.StaticVariableList.AddHandler(StaticVariableListChanged);

                    obj.Dirty = RecordStatus.Clean;
                    // Parent is assigned only by this overload; the other loaders leave it null.
                    obj.Parent = pmodel;
                    pList.Add(obj);
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, "MctStaticVariablesCl.LoadList", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
            }

            finally
            {
                DecLoading();
            }

            return pList;
        }

        /// <summary>
        /// Saves the contents of a list and commits the list to the data base.  Only does work for objects flagged as dirty.
        /// </summary>
        /// <param name="pList">The list to be saved.</param>
        public override void Save(SortableObservableCollection<MctStaticVariablesCl> pList)
        {
            try
            {
                // Example: for [A Clean, B Delete, C Change], A is skipped and B is written to
                // WorkList and removed. i then goes back to 0 and then to 1, so C is handled next.
                for (var i = 0; i < pList.Count; i++)
                {
                    var x = pList[i];
                    if (x.Dirty == RecordStatus.Clean)
                        continue;

                    // Existing WorkList entries are overwritten in place; records not found are
                    // appended.
                    if (MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.Contains((MCTemplateStaticVarStruc) x))
                    {
                        MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList[MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.IndexOf((MCTemplateStaticVarStruc) x)] = (MCTemplateStaticVarStruc) x;
                    }
                    else
                    {
                        MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.Add((MCTemplateStaticVarStruc) x);
                    }
                    // Deleted records stay in WorkList with Delete status so setAll can act on
                    // them; they leave only the caller's list.
                    if (x.Dirty == RecordStatus.Delete)
                    {
                        // Removing at index i shifts the next entry into i, so the index is
                        // stepped back to handle that entry on the next pass.
                        pList.Remove(x);
                        i--;
                    }
                }

                // One commit for the whole WorkList after the loop. An exception inside the loop
                // skips it and is only logged.
                MCTStaticVariablesClass.MCTStaticVariablesClassInstance.setAll();
            }
            catch (Exception e)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, "MctStaticVariablesCl.Save", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
            }
        }

        /// <summary>
        /// Saves the contents of this object. Does a save or update.
        /// </summary>
        public override void Save()
        {
            try
            {
                // Clean records do nothing. For Change and Delete, the record replaces its
                // WorkList entry or is appended; Insert always appends; any other status reaches
                // setById without touching WorkList.
                if (Dirty == RecordStatus.Clean)
                    return;

                switch (Dirty)
                {
                    case RecordStatus.Change:
                        {
                            if (MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.Contains((MCTemplateStaticVarStruc) this))
                            {
                                MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList[MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.IndexOf((MCTemplateStaticVarStruc) this)] = (MCTemplateStaticVarStruc) this;
                            }
                            else
                            {
                                MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.Add((MCTemplateStaticVarStruc) this);
                            }

                            break;
                        }
                    case RecordStatus.Insert:
                        {
                            MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.Add((MCTemplateStaticVarStruc) this);
                            break;
                        }
                    case RecordStatus.Delete:
                        {
                            if (MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.Contains((MCTemplateStaticVarStruc) this))
                            {
                                MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList[MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.IndexOf((MCTemplateStaticVarStruc) this)] = (MCTemplateStaticVarStruc) this;
                            }
                            else
                            {
                                MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.Add((MCTemplateStaticVarStruc) this);
                            }
                            break;
                        }
                }

                // The record returned by setById replaces the local one. Dirty then reports the
                // status of that returned record, because this method does not reset it.
                _workStruc = MCTStaticVariablesClass.MCTStaticVariablesClassInstance.setById(_workStruc);
                // An empty property name tells WPF bindings that every property of this object may
                // have changed.
                RaisePropertyChanged(string.Empty);
            }
            catch (Exception e)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, "MctStaticVariablesCl.Save", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), e.ExceptionInfo(true));
            }
        }

        [SuppressMessage("ReSharper", "ParameterTypeCanBeEnumerable.Global")]
        public int Compare(MctStaticVariablesCl x, MctStaticVariablesCl y)
        {
            // Nulls sort first and two nulls are equal; otherwise records order by template id.
            // Example: ids 3 and 7 give a negative result.
            if (x == null)
            {
                return y == null ? 0 : -1;
            }
            return y == null ? 1 : x.ModelCashTemplateId.CompareTo(y.ModelCashTemplateId);
        }

        public override int CompareTo(MctStaticVariablesCl other)
        {
            // Orders by template id, the same key Compare uses.
            return ModelCashTemplateId.CompareTo(other.ModelCashTemplateId);
        }

        /// <summary>
        /// Appends the record to WorkList, commits that single record through setById and wraps the
        /// result. A null result makes the conversion throw InvalidOperationException.
        /// </summary>
        public MctStaticVariablesCl AddStruc(MCTemplateStaticVarStruc nstv)
        {
            MCTStaticVariablesClass.MCTStaticVariablesClassInstance.WorkList.Add(nstv);

            var newStv = MCTStaticVariablesClass.MCTStaticVariablesClassInstance.setById(nstv);
            return (MctStaticVariablesCl) newStv;
        }

        /// <summary>
        /// Replaces the child collection through the StaticVariableList setter, which raises
        /// PropertyChanged. The new children are parented to this instance and sorted by Label; no
        /// change handler is attached.
        /// </summary>
        public void BuildSegments(phdBaseListCl<StaticVarDeckStruc> staticVariableList)
        {
            var x = new StaticVariableDeckCl();
            StaticVariableList = x.BuildSegments(staticVariableList, this);
            StaticVariableList.Sort(y => y.Label, ListSortDirection.Ascending);
        }

        /// <summary>
        /// Adds a static variable to the template.
        /// </summary>
        /// <param name="statVar">The static variable being added to this template.</param>
        /// <param name="svStruc">Base object to copy deck information from</param>
        public void AddStaticVariable(CorpStaticVariableCl statVar, MCTemplateStaticVarStruc svStruc = null)
        {
            // Existing entries and their segments are reset to Clean first, so that the new entry
            // is the only pending change in the record.
            foreach (var item in this._workStruc.StaticVariableList)
            {
                item.Status = RecordStatus.Clean;
                foreach (var item2 in item.ModelDeck.Segments)
                {
                    item2.Status = RecordStatus.Clean;
                }
            }

            var newItem = MCTStaticVariablesClass.MCTStaticVariablesClassInstance.Add(_workStruc, (CorpStaticVariableStruc) statVar);

            // Removed before the Add below so the list ends up holding newItem once, whether or
            // not the singleton's Add already inserted it.
            _workStruc.StaticVariableList.Remove(newItem);

            var sList = this._workStruc.StaticVariableList;
            sList.Add(newItem);

            // Ordinal, case-sensitive order on the corporate label, so "Zeta" sorts before
            // "alpha". The child collection is sorted separately by Label further down.
            sList.Sort((x, y) => string.Compare(x.CorpStaticVariable.Label, y.CorpStaticVariable.Label, StringComparison.Ordinal));
            var index = sList.IndexOf(newItem);

            // Ensures a segment list exists, so the copy loop and the Any check below can use it.
            if (newItem.ModelDeck.Segments == null)
            {
                newItem.ModelDeck.Segments = new phdBaseListCl<ModelDeckSegmentEditorStruc>();
            }

            //if base object was provided, copy deck information for add and stat-ready use
            var oldItem = svStruc?.StaticVariableList.FirstOrDefault(x => x.CorpStaticVariable.CorpStaticVariableId == statVar.CorpStaticVariableId);
            // With a source template given but no entry for this corporate variable, nothing is
            // copied and the default segment below is used.
            if (oldItem != null)
            {
                var oldDeck = oldItem.ModelDeck;
                if (oldDeck.Segments == null)
                {
                    oldDeck.Segments = new phdBaseListCl<ModelDeckSegmentEditorStruc>();
                }

                // Deck settings are copied field by field and the deck is marked Insert so that it
                // is saved as a new row.
                newItem.ModelDeck.StartDate = oldDeck.StartDate;
                newItem.ModelDeck.Action = oldDeck.Action;
                newItem.ModelDeck.CapValue = oldDeck.CapValue;
                newItem.ModelDeck.CorpProductId = oldDeck.CorpProductId;
                newItem.ModelDeck.CorpQualifierTypeId = oldDeck.CorpQualifierTypeId;
                newItem.ModelDeck.DeckType = oldDeck.DeckType;
                newItem.ModelDeck.DeckTypeLabel = oldDeck.DeckTypeLabel;
                newItem.ModelDeck.DoNotApplyCap = oldDeck.DoNotApplyCap;
                newItem.ModelDeck.IsPublished = oldDeck.IsPublished;
                newItem.ModelDeck.Label = oldDeck.Label;
                newItem.ModelDeck.ProductLabel = oldDeck.ProductLabel;
                newItem.ModelDeck.QualifierTypeLabel = oldDeck.QualifierTypeLabel;
                newItem.ModelDeck.Status = RecordStatus.Insert;
                int nextNegativeId = -1;
                // The source deck's segment objects are rewritten and added themselves, so the
                // source template's segments also end up with the new deck id, Insert status and
                // the ids -1, -2, -3 and so on in order.
                foreach (var item in oldDeck.Segments)
                {
                    item.ModelDeckId = newItem.ModelDeck.ModelDeckId;
                    item.ModelDeckSegmentId = nextNegativeId--;
                    item.Status = RecordStatus.Insert;
                    newItem.ModelDeck.Segments.Add(item);
                }
            }

            // A deck never stays without segments: with nothing copied, one segment is added with
            // Length -1, Sequence 1 and Insert status.
            if (!newItem.ModelDeck.Segments.Any())
            {
                newItem.ModelDeck.Segments.Add(new ModelDeckSegmentEditorStruc { Length = -1, Sequence = 1, Status = RecordStatus.Insert, ModelDeckId = newItem.ModelDeck.ModelDeckId });
            }

            var newCl = (StaticVariableDeckCl) newItem;
            newCl.Dirty = RecordStatus.Insert;

            // Date-type variables get the user's default date as their start.
            if (statVar.TypeOf == StaticVarTypeEnum.Date)
            {
                newCl.StartDate.HardDate = CurrentUser.DefaultDate;
            }
            // The child is parented and added before the events fire, so handlers already see it
            // in StaticVariableList.
            newCl.Parent = this;
            StaticVariableList.Add(newCl);
            StaticVariableList.Sort(x => x.Label, ListSortDirection.Ascending);

            // Order: the Added event with the new child, then the form refresh, then the engine
            // update.
            var args = new PhdEventArgs<string>(EventList.StaticVariables.Added, newCl);
            EventMgr.Fire(EventList.StaticVariables.Added, this, args);

            // Tell form to refresh
            EventMgr.Fire("Form_RefreshSV", this, new PhdEventArgs<string>("Form_RefreshSV"));

            // The engine reports failure through a false return, which is logged; exceptions it
            // throws are swallowed and the local additions are kept.
            try
            {
                if (!CaseEco.Instance.UpdateTemplateStaticVariable(_workStruc.ModelCashTemplate.ModelCashTemplateId, (StaticVarDeckStruc) newCl, ActionType.Add))
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, "MctStaticVariablesCl.AddStaticVariable", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
                }
            }
            catch
            {
                // do nothing
            }
        }
        public void RemoveStaticVariable(StaticVariableDeckCl statVar)
        {
            // Reloads this template from the store using a record that carries only its id, so the
            // removal works on stored data and not on local edits.
            var tempLoad = MCTStaticVariablesClass.MCTStaticVariablesClassInstance.getBySingleId(new MCTemplateStaticVarStruc
            {
                ModelCashTemplate =
                        new ModelCashTemplateStruc
                        {
                            ModelCashTemplateId = _workStruc.ModelCashTemplate.ModelCashTemplateId
                        }
            });

            if (tempLoad == null)
            {
                return;
            }

            // Matches by corporate static variable id. A template without that variable returns
            // with nothing changed.
            var oldItem = tempLoad.StaticVariableList.FirstOrDefault(x => x.CorpStaticVariable.CorpStaticVariableId == statVar.CorpStaticVariableId);

            // Nothing to remove
            if (oldItem == null)
            {
                return;
            }

            // The entry and its deck are flagged Delete, and the template Change, so setById
            // removes the entry when it writes the template. The corporate variable takes the
            // caller's Dirty status.
            oldItem.Status = RecordStatus.Delete;
            oldItem.ModelDeck.Status = RecordStatus.Delete;
            oldItem.CorpStaticVariable.Status = statVar.Dirty;
            tempLoad.Status = RecordStatus.Change;

            if (tempLoad.StaticVariableList.IndexOf(oldItem) < 0)
            {
                return;
            }

            MCTStaticVariablesClass.MCTStaticVariablesClassInstance.setById(tempLoad);

            // Drops the matching child from the bindable collection, if one is present.
            var sVar = StaticVariableList.FirstOrDefault(x => x.CorpStaticVariableId == statVar.CorpStaticVariableId);
            if (sVar != null)
            {
                StaticVariableList.Remove(sVar);
            }

            // remove it from database
            if (
                !(statVar.IsCaseOverride ? CaseEco.Instance.UpdateCaseStaticVariable(_workStruc.ModelCashTemplate.ModelCashTemplateId, oldItem, ActionType.Update) : CaseEco.Instance.UpdateTemplateStaticVariable(_workStruc.ModelCashTemplate.ModelCashTemplateId, oldItem, ActionType.Update)))
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, "MctStaticVariablesCl.RemoveStaticVariable", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), CaseEco.Instance.LastError);
            }

            var argsTemp = new PhdEventArgs<string>(EventList.StaticVariables.Removed, statVar);
            EventMgr.Fire(EventList.StaticVariables.Removed, this, argsTemp);
            // Also drops the variable from the current case's list, matched by StaticVariableId.
            CurrentCaseCl.Instance.StaticVariables.Remove(
                 CurrentCaseCl.Instance.StaticVariables.FirstOrDefault(x => x.StaticVariableId == statVar.CorpStaticVariableId)
                 );
            // Tell forms to refresh
            EventMgr.Fire("Form_RefreshSV", this, new PhdEventArgs<string>("Form_RefreshSV"));

            var strucObject = _workStruc.StaticVariableList.FirstOrDefault(x => x.CorpStaticVariable.CorpStaticVariableId == statVar.CorpStaticVariableId);
            // If the local record has no such entry, the method returns before the corporate list
            // reload below.
            if (strucObject == null)
                return;

            _workStruc.StaticVariableList.Remove(strucObject);
            RefreshStaticVariables();
        }

        /// <summary>
        /// refreshes static variable indicator by reloading from case
        /// </summary>
        private void RefreshStaticVariables()
        {
            // Reloads the corporate static variables before asking the view model to refresh them,
            // so the refresh works on current data.
            CorpStaticVariableViewModel.Instance.Load();
            CorpStaticVariableViewModel.Instance.RefreshStaticVariables();
        }

        /// <summary>
        /// Set the guts of this structure from and external copy. For Copying purposes.
        /// </summary>
        /// <param name="template"></param>
        internal void SetStruc(ModelCashTemplateStruc template)
        {
            // Replaces only the template part; the static variable list, Dirty and bindings are
            // left untouched and no notification is raised.
            _workStruc.ModelCashTemplate = template;
        }
        /// <summary>
        /// Set the guts of this structure from and external copy. For Copying purposes.
        /// </summary>
        /// <param name="template"></param>
        internal void SetStruc(MCTemplateStaticVarStruc template)
        {
            // Takes the whole record and resets every entry and segment to Clean. The record's own
            // Status is kept, and the StaticVariableDeckCl children are not rebuilt here.
            _workStruc = template;
            foreach (var item in _workStruc.StaticVariableList)
            {
                item.Status = RecordStatus.Clean;
                foreach (var item2 in item.ModelDeck.Segments)
                {
                    item2.Status = RecordStatus.Clean;
                }
            }
        }

        protected override void Dispose(bool native)
        {
            // The child collection is disposed only when it was created, then the base class
            // disposes its own resources.
            _staticVariableList?.Dispose();

            base.Dispose(native);
        }
    }
}
