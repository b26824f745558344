/*
 * Wraps one fiscal model record (a FiscalModelsStruc held in _workStruc) as a bindable tree node;
 * most properties read and write that record directly, mark it Dirty and raise change
 * notifications. Parent, Label and TreePath keep each node's TreePath as the slash-joined, trimmed
 * labels of its ancestors, and a TreePath change cascades down through ChildModels. Static
 * variables, balance pools, tranches and forms are built lazily on first read; edits to pool,
 * tranche and static variable items are saved at once by static handlers, except while
 * FiscalModelsClassViewModel.Loading is above zero. The conversion operators and the two LoadList
 * overloads build the tree from records, and Save pushes dirty records into
 * FiscalModelsClassInstance.WorkList and calls setAll. Changing IsApplied links or unlinks the
 * model and its ancestors to the current case, then fires "Case_ReloadForms", to which each
 * instance built outside design mode subscribes so that it rebuilds its forms list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Data;
using Infragistics.Windows.DataPresenter;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.Core.Extensions;
using PRIVARA.Common.Interfaces;
using PRIVARA.EventManager;
using PRIVARA.Utilities.Extensions;
using static PRIVARA.PhdSql.Tables.FiscalModelsClass;
using static PRIVARA.PhdSql.Tables.CurrentCase.CurrentCaseClass;
using static PRIVARA.PhdSql.Tables.MCTStaticVariablesClass;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Ordering for both Compare and CompareTo is by ModelCashTemplateId only, so two models with
    /// equal ids count as equal whatever their labels.
    /// </summary>
    public class FiscalModelsCl : PhdBaseCl<FiscalModelsCl>, IComparer<FiscalModelsCl>, ISelectedModel, IExpandable
    {
        #region fields

        /// <summary>
        /// The backing record. Replacing it through UpdateStruc, the explicit conversion or an
        /// object initializer changes every property at once, because the properties keep no copies
        /// of their own.
        /// </summary>
        private FiscalModelsStruc _workStruc;

        // This needs to be public since it will be referenced when the display is updating.
        // The pieces that need the Propertries will be in an attached style

        public DataRecord DisplayedDataRecord;
        private bool _isSelected;

        /// <summary>
        /// Created as a new GUID string on the first read of InteractionKey and then kept, so the
        /// key stays the same for the life of this instance.
        /// </summary>
        private string _interactionKey;
        /// <summary>
        /// Only changes the expander display; it has no effect on ChildModels.
        /// </summary>
        private bool _showExpansion;

        #region MCT Static Variables
        /// <summary>
        /// Null means not loaded yet. MctStaticVariableList and VariablesList load it on demand,
        /// and ClearSV sets it back to null so that the next read loads it again.
        /// </summary>
        private SortableObservableCollection<MctStaticVariablesCl> _mctStaticVariableList;
        #endregion

        #region Pools and Tranches

        /// <summary>
        /// Built on the first read of BalancePoolViewModel for the ModelCashTemplateId current at
        /// that moment; it is not rebuilt if the id changes later.
        /// </summary>
        private ModelBalancePoolViewModel _balancePoolViewModel;
        /// <summary>
        /// Built on the first read of TrancheViewModel, under the same rule as the pool view model.
        /// </summary>
        private ModelTrancheViewModel _trancheViewModel;

        #endregion


        /// <summary>
        /// Filled by the conversion operator, AddStaticVariableToDal and ReloadStaticVariableslist.
        /// ResetStaticVariableList sets it to null, and the StaticVariableList getter then
        /// recreates it empty.
        /// </summary>
        public SortableObservableCollection<StaticVariableDeckCl> _staticVariableList;

        /// <summary>
        /// Cached applied flag. The IsApplied getter overwrites it from LinkedStatus on every read
        /// unless AppliedOverride is set.
        /// </summary>
        private bool _isApplied;
        private ISelectedModel _parent;
        /// <summary>
        /// Readonly collection that is filled once by the explicit conversion from a struct.
        /// </summary>
        private readonly SortableObservableCollection<ModelCashFormulaCl> _formulaList;

        #region Pool/Tranche Commands
        /// <summary>
        /// Created together with _balancePoolViewModel, so it stays null until BalancePoolViewModel
        /// is first read.
        /// </summary>
        private AddBalancePoolCommand _newBalancePoolCommand;
        /// <summary>
        /// Created together with _trancheViewModel, so it stays null until TrancheViewModel is
        /// first read.
        /// </summary>
        private AddTrancheCommand _newTrancheCommand;
        #endregion

        /// <summary>
        /// Holds the forms whose ModelId equals Id. LoadForms rebuilds it each time
        /// "Case_ReloadForms" fires.
        /// </summary>
        private SortableObservableCollection<ViewFormsCl> _fiscalFormsList;

        /// <summary>
        /// Direct children only; deeper levels are reached through each child's own ChildModels.
        /// </summary>
        private SortableObservableCollection<FiscalModelsCl> _childModels;

        /// <summary>
        /// When true, the IsApplied setter returns before it starts a mouse transaction and before
        /// it fires the reload-forms event.
        /// </summary>
        public bool FromRemoval;
        /// <summary>
        /// Set by OverrideApplied. After that, IsApplied keeps its own value instead of following
        /// LinkedStatus, and EnableCheckBox reports true.
        /// </summary>
        public bool AppliedOverride;

        /// <summary>
        /// The handler registered with LclEvent is kept in this field, so the same delegate
        /// instance stays referenced for as long as the model exists.
        /// </summary>
        private readonly Func<object, PhdEventArgs<string>, bool> _onReloadForms;

        #endregion fields

        #region properties

        #region overrides

        public override string ToString()
        {
            // Falls back to the type's full name while TreePath is null or empty, for example on a
            // freshly built model.
            return string.IsNullOrEmpty(TreePath) ? typeof(FiscalModelsCl).FullName : TreePath;
        }

        #endregion

        #region Virtual properties

        /// <summary>
        /// Defers to the shared FiscalModelsClassViewModel instance, so every model reports the
        /// same value.
        /// </summary>
        public bool CanAddModel => FiscalModelsClassViewModel.Instance.CanAddModel;

        #endregion

        // This will cause the FiscalModelsStruc to have the wrong ModelCashTemplateId
        // because it will add it when it saves rather than using a work key number
        // which could be used by another model in another tree

        public int ModelCashTemplateId
        {
            get => _workStruc.ModelCashTemplateId;
            set
            {
                // Returning early when the value is unchanged avoids a needless notification and
                // keeps a clean record from being marked Changed.
                if (_workStruc.ModelCashTemplateId == value)
                {
                    return;
                }

                _workStruc.ModelCashTemplateId = value;
                RaisePropertyChanged(nameof(ModelCashTemplateId));
                Dirty = RecordStatus.Change;
            }
        }

        public string Note
        {
            // Maps to the record's Notes member.
            get => _workStruc.Notes;
            set
            {
                if (_workStruc.Notes == value)
                {
                    return;
                }

                _workStruc.Notes = value;
                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(Note));
            }
        }

        #region ISelectedModel properties and methods

        public bool IsExpanded
        {
            get => _isExpanded;

            set
            {
                // There is no equality check here, so every assignment raises IsExpanded, even
                // when the value does not change.
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }

        /// <summary>
        /// Reads the same record member as ModelCashTemplateId. LoadForms uses it to match forms to
        /// this model.
        /// </summary>
        public int Id => _workStruc.ModelCashTemplateId;
        public ISelectedModel Parent
        {
            get => _parent;
            set
            {
                // The field is stored before any check, so assigning the current parent again
                // still refreshes it before the early return further down.
                _parent = value;

                // Detaching makes the node a root: it clears parentModel, sets ParentId to 0 and
                // reduces TreePath to the trimmed label. The TreePath setter then marks the record
                // Changed and rewrites the children's paths.
                if (value == null)
                {
                    _workStruc.parentModel = null;
                    _workStruc.ParentId = 0;
                    TreePath = _workStruc.Label.Trim();
                    RaisePropertyChanged(nameof(ParentId));
                    return;
                }

                // The cast goes through FiscalModelsCl and then through the implicit operator, so
                // the new parent must be a FiscalModelsCl; the result is that parent's own record
                // instance.
                var p = (FiscalModelsStruc)(FiscalModelsCl)_parent;
                // If the record already points at this parent's record, nothing is re-linked and
                // ParentId is not raised.
                if (p == _workStruc.parentModel)
                {
                    return;
                }

                // The record is taken out of the view model's DAL list before its parent link and
                // ParentId are rewritten.
                FiscalModelsClassViewModel.Instance.RemoveFromDalList(_workStruc);

                _workStruc.parentModel = p;
                _workStruc.ParentId = p.ModelCashTemplateId;
                // For example, a parent TreePath of "Corp/Base " and a label of " Gas" give
                // "Corp/Base/Gas". Going through the TreePath setter also rewrites the children's
                // paths.
                TreePath = $"{p.TreePath.Trim()}/{_workStruc.Label.Trim()}";

                RaisePropertyChanged(nameof(ParentId));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// True for root nodes, that is, nodes with no parent.
        /// </summary>
        public bool FirstLevel => Parent == null;

        /// <summary>
        /// Comes straight from the record; DeleteToolTip uses it to tell the user the model cannot
        /// be deleted.
        /// </summary>
        public bool InUse => _workStruc.InUse;

        public bool DoNotDelete => _workStruc.DoNotDelete;

        public string Label
        {
            get => _workStruc.Label;
            set
            {
                // Unchanged labels return here, so the path is not rebuilt, the siblings are not
                // re-sorted and the record stays as it was.
                if (_workStruc.Label == value)
                {
                    return;
                }

                if (string.IsNullOrEmpty(_workStruc.TreePath))
                {
                    _workStruc.TreePath = string.Empty;
                }

                // The path is written to the record directly rather than through the TreePath
                // setter. As a result, no TreePath notification is raised here, and children keep
                // their stored paths until the TreePath setter runs on this node.
                if (_workStruc.parentModel != null)
                {
                    // With a parent path of "Corp/Base" and a value of " Oil ", the path becomes
                    // "Corp/Base/Oil". A parent with an empty path gives just "Oil". The Label
                    // itself is stored untrimmed.
                    _workStruc.TreePath = string.IsNullOrEmpty(_workStruc.parentModel.TreePath) ? value.Trim() : $"{_workStruc.parentModel.TreePath.Trim()}/{value.Trim()}";
                }
                else
                {
                    _workStruc.TreePath = value.Trim();
                }

                _workStruc.Label = value;

                // Reading MctStaticVariableList can trigger LoadMCTStatic when the list is not
                // loaded yet. The first entry's label is then kept equal to the model's label.
                if (MctStaticVariableList?.Count > 0)
                {
                    MctStaticVariableList[0].Label = value;
                }

                Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(Label));
                // Refreshes the delete tooltip on this node and on each ancestor, since an
                // ancestor's tooltip text includes this node's label.
                UpdateDeleteToolTip();

                // Re-sorts the siblings by label so the parent's children stay in alphabetical
                // order after a rename.
                if (Parent != null)
                {
                    (Parent as FiscalModelsCl).ChildModels.Sort(x => x.Label);
                }
            }
        }

        public int ParentId
        {
            get => _workStruc.ParentId;
            set
            {
                if (_workStruc.ParentId == value)
                {
                    return;
                }

                // Only the id changes here: the record is not marked Changed, and neither
                // parentModel nor TreePath is touched.
                _workStruc.ParentId = value;
                RaisePropertyChanged(nameof(ParentId));
            }
        }

        public int NodeLevel => _workStruc.NodeLevel;
        /// <summary>
        /// Each child's path is rebuilt from this one. That child's TreePath setter then recurses
        /// into its own children, so the whole subtree is updated. The equality check stops the
        /// recursion wherever a path is already correct.
        /// </summary>
        public string TreePath
        {
            get => _workStruc.TreePath;
            set
            {
                if (_workStruc.TreePath == value)
                {
                    return;
                }

                _workStruc.TreePath = value;
                RaisePropertyChanged(nameof(TreePath));
                Dirty = RecordStatus.Change;

                ChildModels.ForEach(UpdateTreePath);
            }
        }

        /// <summary>
        /// Rebuilds a child's path from its parent's current TreePath and the child's own trimmed
        /// label; it is called once per child from the TreePath setter.
        /// </summary>
        private void UpdateTreePath(FiscalModelsCl model)
        {
            if (model.Parent != null)
            {
                var parentPath = ((FiscalModelsCl)model.Parent).TreePath;
                // For example, a parent path of "A/B" and a child label of "C " give "A/B/C". An
                // empty parent path gives just "C".
                model.TreePath = string.IsNullOrEmpty(parentPath) ? model.Label.Trim() : $"{parentPath.Trim()}/{model.Label.Trim()}";
                return;
            }

            // A model with no parent gets its bare trimmed label as its path.
            model.TreePath = model.Label.Trim();
        }

       

        #region Locals

        /// <summary>
        /// Read straight from the record; it is never set here.
        /// </summary>
        public int Depth => _workStruc.Depth;

        #endregion Locals

        #endregion ISelectedModel properties and methods
        

        /// <summary>
        /// The status lives on the record itself, so a Changed, Insert or Delete mark goes with the
        /// record when Save puts it into WorkList.
        /// </summary>
        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set => _workStruc.Status = value;
        }

        /// <summary>
        /// Root models never count as leaves, even when they have no children; a child model counts
        /// as a leaf once its ChildModels list is empty.
        /// </summary>
        public bool IsLeafModel => Parent != null && (ChildModels.Count <= 0);


        /// <summary>
        /// IsLeafModel is computed, and changes to ChildModels do not raise it, so callers call
        /// this method after adding or removing children.
        /// </summary>
        public void RefreshIsLeafModel()
        {
            RaisePropertyChanged(nameof(IsLeafModel));
        }

        public SortableObservableCollection<ModelCashFormulaCl> FormulaList => _formulaList;
        /// <summary>
        /// Returns the default view for the collection, which every binding to that same collection
        /// shares, so sorting or filtering it affects them all.
        /// </summary>
        public ICollectionView FormulaListView => CollectionViewSource.GetDefaultView(FormulaList);

        #region IExpandable

        /// <summary>
        /// Always true, so every model is treated as a parent record whether or not it has
        /// children.
        /// </summary>
        public bool IsParentRecord => true;

        public string InteractionKey
        {
            get
            {
                // The key is created on the first read rather than in the constructor, so models
                // that are never asked for it never get one.
                if (string.IsNullOrEmpty(_interactionKey))
                {
                    _interactionKey = Guid.NewGuid().ToString();
                }

                return _interactionKey;
            }
        }

        /// <summary>
        /// Can be used to indicate the expansion arrow should be shown, even when the item has no children
        /// </summary>
        public bool ShowExpansion
        {
            get => _showExpansion;
            set
            {
                if (_showExpansion == value)
                {
                    return;
                }
                _showExpansion = value;
                RaisePropertyChanged("ShowExpansion");
            }
        }
        #endregion IExpandable

        /// <summary>
        /// Disposes the loaded list and sets it to null; the next read of MctStaticVariableList or
        /// VariablesList loads it again.
        /// </summary>
        public void ClearSV()
        {
            _mctStaticVariableList?.Dispose();
            _mctStaticVariableList = null;
        }

        /// <summary>
        /// When LoadStatic is false, LoadMCTStatic does nothing, so this getter can return null.
        /// </summary>
        public SortableObservableCollection<MctStaticVariablesCl> MctStaticVariableList
        {
            get
            {
                // VariablesList is raised here because it reads from the same backing list and its
                // content has just changed.
                if (_mctStaticVariableList == null)
                {
                    LoadMCTStatic();
                    RaisePropertyChanged(nameof(VariablesList));
                }

                return _mctStaticVariableList;
            }
        }


        /// <summary>
        /// Shows the first static variable entry's list of variables.
        /// </summary>
        public SortableObservableCollection<StaticVariableDeckCl> VariablesList
        {
            get
            {
                if (_mctStaticVariableList == null)
                {
                    LoadMCTStatic();
                    RaisePropertyChanged(nameof(MctStaticVariableList));
                }

                // When nothing is loaded, a new empty collection is returned on each read and is
                // not stored, so anything added to it is lost.
                return _mctStaticVariableList != null && _mctStaticVariableList.Count > 0
                    ? _mctStaticVariableList[0].StaticVariableList
                    : new SortableObservableCollection<StaticVariableDeckCl>();
            }
        }

        /// <summary>
        /// Shared by all models, this handler listens for property changes on the loaded static
        /// variable items. Each real edit saves the item and then pushes the corporate static
        /// variable update, and a failure is logged with CaseEco's LastError.
        /// </summary>
        private static void MctStaticVariableListChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // While a load is in progress, the property changes come from filling the items rather
            // than from user edits, so nothing is saved.
            if (FiscalModelsClassViewModel.Loading > 0)
            {
                return;
            }


            // these should not trigger a save like properties will
            if (e.PropertyName == "Dirty" || e.PropertyName == "BaseClass" || e.PropertyName == "IsExpanded")
            {
                return;
            }

            // Only MctStaticVariablesCl senders are saved; other senders are ignored.
            if (!(sender is MctStaticVariablesCl cl))
            {
                return;
            }

            // The item is saved before UpdateCorpStaticVariable runs, so the engine update works
            // from the stored values.
            cl.Save();

            // A third arg to force a save could be added to the interface but it's not necessary
            if (!CaseEco.Instance.UpdateCorpStaticVariable())
            {
                LogCl.Instance.GuiLogError(CaseEco.Instance.LastError, true, LogSubsysEnum.Database);
            }
        }

        /// <summary>
        /// Expands this node and then walks up through each ancestor, expanding every one, so the
        /// node ends up visible in the tree.
        /// </summary>
        public void Expand()
        {
            IsExpanded = true;

            for (var p = Parent; p != null; p = p.Parent)
            {
                var p1 = p;

                if (p1 != null)
                {
                    p1.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Uses the static LoadStatic switch; while it is false, the current list, whether null or
        /// loaded, is left untouched.
        /// </summary>
        public void LoadMCTStatic()
        {
            if (!LoadStatic)
            {
                return;
            }

            // The old list is cleared and disposed before it is replaced, so no stale items stay
            // in it.
            _mctStaticVariableList?.Clear();
            _mctStaticVariableList?.Dispose();

            // The shared static variables view model builds the list from this model.
            _mctStaticVariableList = MctStaticVariablesViewModel.Instance.Load(this);

            // convenient place to do this
            IsExpanded = true;

            // The handler is attached to the new list, so edits to its items are saved through
            // MctStaticVariableListChanged.
            _mctStaticVariableList.AddHandler(new System.ComponentModel.PropertyChangedEventHandler(MctStaticVariableListChanged));
        }

        /// <summary>
        /// This allows the Grid component to directly bind to the Command
        /// </summary>
        public AddBalancePoolCommand NewBalancePoolCommand
        {
            // Stays null until the BalancePoolViewModel getter runs, because that getter is where
            // the command is created.
            get => _newBalancePoolCommand;
            set => _newBalancePoolCommand = value;
        }

        /// <summary>
        /// This allows the Grid component to directly bind to the Command
        /// </summary>
        public AddTrancheCommand NewTrancheCommand
        {
            // Stays null until the TrancheViewModel getter runs, because that getter is where the
            // command is created.
            get => _newTrancheCommand;
            set => _newTrancheCommand = value;
        }

        /// <summary>
        /// Fully initialized view model that has the list of pools
        /// </summary>
        public ModelBalancePoolViewModel BalancePoolViewModel
        {
            // The first read builds the pool view model for the current ModelCashTemplateId, loads
            // it, hooks the save handler to its WorkList and creates the add command. Later reads
            // return the cached instance.
            get
            {
                if (_balancePoolViewModel != null)
                {
                    return _balancePoolViewModel;
                }
                _balancePoolViewModel = new ModelBalancePoolViewModel(ModelCashTemplateId, false);
                _balancePoolViewModel.Load(false, _balancePoolViewModel);
                _balancePoolViewModel.WorkList.AddHandler(new System.ComponentModel.PropertyChangedEventHandler(BalancePoolListChanged));
                NewBalancePoolCommand = new AddBalancePoolCommand(_balancePoolViewModel);

                return _balancePoolViewModel;
            }

            // The setter only replaces the cached instance. It does not hook the save handler or
            // create a new add command for it.
            set => _balancePoolViewModel = value;
        }

        /// <summary>
        /// This allows the Grid component to directly bind to the list
        /// </summary>
        public SortableObservableCollection<ModelBalancePoolCl> PoolList => BalancePoolViewModel.WorkList;

        /// <summary>
        /// Follows the same pattern as the static variable handler. It skips changes made during
        /// loading and bookkeeping property changes, saves the pool, and then sends it to
        /// UpdateTemplatePools as an Update; failures are logged at Info level.
        /// </summary>
        private static void BalancePoolListChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (FiscalModelsClassViewModel.Loading > 0)
            {
                return;
            }

            // these should not trigger a save like properties will
            if (e.PropertyName == "Dirty" || e.PropertyName == "BaseClass" || e.PropertyName == "IsExpanded")
            {
                return;
            }

            if (!(sender is ModelBalancePoolCl cl))
            {
                return;
            }

            // The pool is saved before the struct cast and the engine update, so both see the
            // saved values.
            cl.Save();

            if (!CaseEco.Instance.UpdateTemplatePools((ModelBalancePoolStruc)cl, ActionType.Update))
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, $"{nameof(FiscalModelsClassViewModel)}.{nameof(BalancePoolListChanged)}", new StackFrame(0, true).GetFileLineNumber(),
                  CaseEco.Instance.LastError);
            }
        }

        /// <summary>
        /// Fully initialized view model
        /// </summary>
        public ModelTrancheViewModel TrancheViewModel
        {
            // The first read builds and loads the tranche view model for the current id, hooks the
            // save handler and creates the add command.
            get
            {
                if (_trancheViewModel != null)
                {
                    return _trancheViewModel;
                }
                _trancheViewModel = new ModelTrancheViewModel(ModelCashTemplateId);
                _trancheViewModel.Load(false, _trancheViewModel);

                // Expands every tranche and every one of its segments, so the grid shows them open
                // from the start.
                for (var i = 0; i < _trancheViewModel.WorkList.Count; i++)
                {
                    var trancheCl = _trancheViewModel.WorkList[i];
                    trancheCl.IsExpanded = true;
                    trancheCl.Segments.ForEach(x => x.IsExpanded = true);
                }

                _trancheViewModel.WorkList.AddHandler(new System.ComponentModel.PropertyChangedEventHandler(TrancheListChanged));
                NewTrancheCommand = new AddTrancheCommand(_trancheViewModel);

                return _trancheViewModel;
            }

            // The setter only replaces the cached instance; it does not hook the save handler or
            // create the command.
            set => _trancheViewModel = value;
        }

        /// <summary>
        /// This allows the Grid component to directly bind to the list
        /// </summary>
        public SortableObservableCollection<ModelTrancheCl> TrancheList => TrancheViewModel.WorkList;

        public SortableObservableCollection<ViewFormsCl> FiscalFormsList
        {
            get
            {
                // The first read builds the list through LoadForms(false), so no FiscalFormsList
                // notification is raised from inside its own getter.
                if (_fiscalFormsList != null)
                {
                    return _fiscalFormsList;
                }
                _fiscalFormsList = new SortableObservableCollection<ViewFormsCl>();
                LoadForms(false);

                return _fiscalFormsList;
            }
            set => _fiscalFormsList = value;
        }

        /// <summary>
        /// Rebuilds the forms list from scratch by scanning ViewFormsViewModel.Instance.WorkList
        /// for forms whose ModelId equals Id. By default it raises FiscalFormsList so that bindings
        /// pick up the new collection.
        /// </summary>
        private void LoadForms(bool notify = true)
        {
            // The previous collection is cleared and disposed before a new one takes its place.
            _fiscalFormsList?.Clear();
            _fiscalFormsList?.Dispose();
            _fiscalFormsList = new SortableObservableCollection<ViewFormsCl>();

            var linkedForms = ViewFormsViewModel.Instance.WorkList.Where(x => x.ModelId == Id);

            if (linkedForms.Any())
            {
                foreach (var linkedForm in linkedForms)
                {
                    _fiscalFormsList.Add(linkedForm);
                }
            }

            if (notify)
            {
                RaisePropertyChanged(nameof(FiscalFormsList));
            }
        }

        /// <summary>
        /// Saves tranche edits the same way pools are saved, but first keeps the edited tranche
        /// expanded.
        /// </summary>
        private static void TrancheListChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (FiscalModelsClassViewModel.Loading > 0)
            {
                return;
            }

            // these should not trigger a save like properties will
            if (e.PropertyName == "Dirty" || e.PropertyName == "BaseClass" || e.PropertyName == "IsExpanded")
            {
                return;
            }

            if (!(sender is ModelTrancheCl cl))
            {
                return;
            }

            // Setting IsExpanded here raises a change that the handler's own name filter ignores,
            // so it does not trigger another save.
            cl.IsExpanded = true;
            cl.Save();

            // The engine update is sent as an Update action, and a failure is logged at Info level
            // with CaseEco's LastError.
            if (!CaseEco.Instance.UpdateTemplateTranches(cl, ActionType.Update))
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, $"{nameof(FiscalModelsClassViewModel)}.{nameof(TrancheListChanged)}", new StackFrame(0, true).GetFileLineNumber(),
                  CaseEco.Instance.LastError);
            }
        }

        public SortableObservableCollection<FiscalModelsCl> ChildModels
        {
            get => _childModels;
            // The internal setter lets the constructor and other code in the same assembly replace
            // the whole collection; outside code can only change its contents.
            internal set => _childModels = value;
        }

        public ICollectionView ChildModelsView => CollectionViewSource.GetDefaultView(ChildModels);

        /// <summary>
        /// Sets the list to null and raises StaticVariableList, so the next read creates a new list
        /// and, if needed, reloads the record's static variables.
        /// </summary>
        public void ResetStaticVariableList()
        {
            _staticVariableList = null;
            RaisePropertyChanged(nameof(StaticVariableList));
        }

        // This was added to support a lazy load of Static Variables in a grid cell.  It caused a lazy load crash.
        // It is not being used in the code but functions appropriately if we ever decide to use it.
        public void ReloadStaticVariableslist()
        {
            // The list is rebuilt from scratch, so items from an earlier build are dropped.
            _staticVariableList = new SortableObservableCollection<StaticVariableDeckCl>();

            // First make sure we have a StaticVariable Struct added to the model.
            var list = FiscalModelsClass.FiscalModelsClassInstance.getStaticVarsByModel(_workStruc);
            // The first container of the record's StaticVariables is replaced with the first
            // result read by model; it is added if the record has none.
            if (list.Count > 0)
            {
                if (_workStruc.StaticVariables.Count <= 0)
                {
                    _workStruc.StaticVariables.Add(list[0]);
                }
                else
                {
                    _workStruc.StaticVariables[0] = list[0];
                }
            }
            foreach (var svs in _workStruc.StaticVariables)
            {
                foreach (var sv in svs.StaticVariableList)
                {
                    // Entries already present are skipped, and the Contains check relies on
                    // StaticVariableDeckCl's own equality.
                    if (_staticVariableList.Contains((StaticVariableDeckCl)sv))
                    {
                        continue;
                    }
                    var staticVariableDeckCl = (StaticVariableDeckCl)sv;
                    var parentList = new SortableObservableCollection<MctStaticVariablesCl>();
                    var _mctStaticVarsViewModel = new MctStaticVariablesCl();
                    // A parent list is loaded for each variable from this model's
                    // ModelCashTemplateId, and the entry whose id matches becomes that variable's
                    // Parent.
                    _mctStaticVarsViewModel.LoadList(parentList, _workStruc.ModelCashTemplateId);

                    staticVariableDeckCl.Parent = parentList.FirstOrDefault(y => y.ModelCashTemplateId == _workStruc.ModelCashTemplateId);
                    staticVariableDeckCl.FiscalModel = this;

                    _staticVariableList.Add(staticVariableDeckCl);
                }
            }
        }   
        
        public SortableObservableCollection<StaticVariableDeckCl> StaticVariableList
        {
            // Creates an empty list if needed. For a model with a positive id whose list and
            // record are both empty, it fetches the record's static variables and adds a Label
            // sort once. The rows themselves are added elsewhere.
            get
            {
                if (_staticVariableList == null)
                {
                    _staticVariableList = new SortableObservableCollection<StaticVariableDeckCl>();
                }

                if (_staticVariableList.Count <= 0 && (_workStruc.StaticVariables.Count <= 0 || _workStruc.StaticVariables[0].StaticVariableList.Count <= 0) && _workStruc.ModelCashTemplateId > 0) // Else we should have loaded already in NodeViewModel class.
                {
                    // Only the record's first container is filled or replaced here;
                    // _staticVariableList itself is not changed.
                    var list = FiscalModelsClass.FiscalModelsClassInstance.getStaticVarsByModel(_workStruc);
                    if (list.Count > 0)
                    {
                        if (_workStruc.StaticVariables.Count <= 0)
                        {
                            _workStruc.StaticVariables.Add(list[0]);
                        }
                        else
                        {
                            _workStruc.StaticVariables[0] = list[0];
                        }
                    }
                    // Checking the sort count first keeps the Label sort from being added twice to
                    // the same view.
                    if (_staticVariableList.CollectionView.SortDescriptions.Count <= 0)
                    {
                        _staticVariableList.CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Label", System.ComponentModel.ListSortDirection.Ascending));
                    }
                }

                return _staticVariableList;
            }
            private set => _staticVariableList = value;
        }
        /// <summary>
        /// This allows the Grid component to directly bind to the list
        /// </summary>
        public ICollectionView StaticVariableListView => CollectionViewSource.GetDefaultView(StaticVariableList);


        /// <summary>
        /// Picks the text in this order: in use, then a descendant applied (as found by
        /// FindApplied), then a warning that deletion is permanent. For example, a model labelled
        /// "Oil" that is not in use and has nothing applied shows "Deleting Oil is permanent and
        /// cannot be undone."
        /// </summary>
        public string DeleteToolTip
        {
            get
            {
                if (InUse)
                {
                    return $"{Label} is in use and cannot be deleted.";
                }
                
                if (FiscalModelsClassViewModel.FindApplied(this) != null)
                {
                    return $"{Label} cannot be deleted because it contains children that are in use.";
                }
                return $"Deleting {Label} is permanent and cannot be undone.";
            }
        }

        /// <summary>
        /// Raises DeleteToolTip on this node and then recurses up the parents, so an ancestor whose
        /// text depends on this node is refreshed too.
        /// </summary>
        private void UpdateDeleteToolTip()
        {
            RaisePropertyChanged(nameof(DeleteToolTip));

            if (Parent is FiscalModelsCl fm)
            {
                fm.UpdateDeleteToolTip();
            }
        }

        /// <summary>
        /// Sets the applied flag straight into the field, so none of the IsApplied setter's work
        /// runs: there are no case links, no Dirty mark and no reload event. AppliedOverride also
        /// stops the getter from resetting the flag from LinkedStatus later.
        /// </summary>
        public void OverrideApplied(bool pApplied)
        {
            AppliedOverride = true;
            _isApplied = pApplied;
            RaisePropertyChanged(nameof(IsApplied));                
            RaisePropertyChanged(nameof(IsLeafModel));
            RaisePropertyChanged(nameof(EnableCheckBox));

        }

        /// <summary>
        /// True only after OverrideApplied has been called on this instance.
        /// </summary>
        public bool EnableCheckBox => AppliedOverride;

        public bool IsApplied
        {
            get
            {
                // Without an override, the flag is refreshed from the record on every read, so
                // assigning IsApplied and then reading it returns the record's link state.
                if (!AppliedOverride)
                {
                    _isApplied = _workStruc.LinkedStatus == FiscalModelsLinkEnum.Linked;
                }
               
                return _isApplied;
            }
            set
            {
                // Returns early when the flag already matches the cached value, which can be stale
                // until the getter has been read once.
                if (_isApplied == value)
                {
                    return;
                }

                _isApplied = value;

                // The case links are only edited when this model's Loading counter is zero, so a
                // load can set the flag without touching the case.
                if (Loading <= 0)
                {
                    if (_isApplied)
                    {
                        // Runs the shared view model's rule that only one model per branch is
                        // applied, and then CheckChain, before this model's links are added.
                        FiscalModelsClassViewModel.Instance.EnsureSingleModelInBranchIsApplied(this);
                        FiscalModelsClassInstance.CheckChain(_workStruc);

                        IsExpanded = true; // expand the children if there are any
                     
                        // Walks from this record up through each parentModel and adds one case
                        // link per level. For example, a model two levels below a root adds three
                        // links: one for itself, one for its parent and one for the root.
                        var s = _workStruc;
                        while (s != null)
                        {
                            CurrentCaseClassInstance.CaseTemplateLinks.Add(
                                new MM_CaseCashTemplateStruc { ModelCashtemplateId = s.ModelCashTemplateId, CaseId = CurrentUser.CurrentCaseId });

                            if (s.parentModel == null)
                            {
                                break;
                            }

                            s = s.parentModel;
                        }

                        // this will add the variables.  This way they can be edited
                        CurrentCaseCl.Instance.ResetStaticVariables();
                    }
                    else
                    {
                        // Unchecking mirrors the applied branch: UnCheckChain runs first, then the
                        // node is collapsed and one link is removed for each level of the chain.
                        FiscalModelsClassInstance.UnCheckChain(_workStruc);

                        IsExpanded = false; // no need to show the children since they are not applied
                        

                        var s = _workStruc;

                        while (s != null)
                        {
                            // For each level, only the first link with a matching template id is
                            // removed, so duplicate links for the same id stay in place.
                            var q = CurrentCaseClassInstance.CaseTemplateLinks.Where(x => x.ModelCashtemplateId == s.ModelCashTemplateId).ToList();
                            if (q.Any())
                            {
                                var x = q.FirstOrDefault();
                                CurrentCaseClassInstance.CaseTemplateLinks.Remove(x);
                            }

                            if (s.parentModel == null)
                            {
                                break;
                            }
                            s = s.parentModel;
                        }
                    }

                    // MUST mark the case entity as Dirty => We have changes to persist
                    CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
                }

                RaisePropertyChanged(nameof(IsApplied));
                // The model is marked Changed even during loading, unlike the case links above.
                Dirty = RecordStatus.Change;
                UpdateDeleteToolTip();

                if (FromRemoval)
                {
                    // This is necessary because the TreeCl needs to know if a model is applied.
                    return;
                }

                // Each subscribed FiscalModelsCl handles this event through OnReloadForms and
                // rebuilds its forms list.
                MouseManager.StartTransaction();
                EventMgr.Fire("Case_ReloadForms", this, new PhdEventArgs<string>(@"Case Reload Forms", 0));
            }
        }

        /// <summary>
        /// Links every descendant to its parent, starting at fm. Setting Parent recomputes each
        /// child's ParentId and TreePath, and the method then recurses into each child. Applied
        /// nodes are expanded along with their ancestors.
        /// </summary>
        private void SetParents(FiscalModelsCl fm)
        {

            // Select is used only for its side effects, and ToList forces it to run over every
            // child.
            fm.ChildModels.Select(c =>
            {
                c.Parent = fm; // set the parent to the parent of this

                if (c._workStruc.parentModel != null)
                {
                    return c;
                }

                c._workStruc.parentModel = (FiscalModelsStruc)fm;
                c._workStruc.ParentId = fm.ParentId;
                return c;
            }).ToList();

            // Recurses depth first, so each child's parent link is already set when its own
            // children are processed.
            fm.ChildModels.ForEach(SetParents);

            if (fm.IsApplied)
            {
                fm.Expand();
            }
        }

        /// <summary>
        /// Writes the label and the path straight to the record. Unlike the Label setter, it does
        /// not mark the record dirty, raise any notification, update children or re-sort siblings.
        /// </summary>
        public void SetUniqueLabel(string label)
        {
            _workStruc.Label = label;

            if (string.IsNullOrEmpty(_workStruc.TreePath))
            {
                _workStruc.TreePath = string.Empty;
            }

            // With a parent path of "A" and a label of " B2 ", the path becomes "A/B2"; without a
            // parent, the path becomes "B2".
            if (_workStruc.parentModel != null)
            {
                _workStruc.TreePath = string.IsNullOrEmpty(_workStruc.parentModel.TreePath) ? label.Trim() : $"{_workStruc.parentModel.TreePath.Trim()}/{label.Trim()}";
            }
            else
            {
                // for a parent this TreePath must match the Label
                _workStruc.TreePath = label.Trim(); 
            }
        }

        #endregion properties

        #region constructor

        public FiscalModelsCl()
        {
            // In design mode, construction stops here, so the record, the collections and the
            // event subscription all stay null.
            if (IsDesignMode())
            {
                return;
            }

            _workStruc = new FiscalModelsStruc();




            // This goes through the Label setter, so unless the new record's label is already
            // empty, it also sets TreePath, marks the record Changed and reads
            // MctStaticVariableList.
            Label = string.Empty;
            // Created here, after the Label assignment above, which does not read these
            // collections.
            _formulaList = new SortableObservableCollection<ModelCashFormulaCl>();
            _staticVariableList = new SortableObservableCollection<StaticVariableDeckCl>();

            var sortDescription = new System.ComponentModel.SortDescription("Label", System.ComponentModel.ListSortDirection.Ascending);
            _staticVariableList.CollectionView.SortDescriptions.Add(sortDescription);

            // Every node starts with an empty child collection, so ChildModels is never null
            // outside design mode.
            ChildModels = new SortableObservableCollection<FiscalModelsCl>();

            // The subscription lets the "Case_ReloadForms" event that the IsApplied setter fires
            // reach this instance.
            _onReloadForms = OnReloadForms;
            LclEvent.addEventItem("Case_ReloadForms", _onReloadForms);
        }

        /// <summary>
        /// The finalizer only disposes the event holder. The other resources are released in
        /// Dispose.
        /// </summary>
        ~FiscalModelsCl()
        {
            LclEvent?.Dispose();
        }

        /// <summary>
        /// Releases the child, formula, static variable and forms collections and the pool and
        /// tranche view models, then the event holder, before the base class disposes.
        /// </summary>
        protected override void Dispose(bool native)
        {          
            _childModels?.Dispose();
            _formulaList?.Dispose();
            _mctStaticVariableList?.Dispose();
            _fiscalFormsList?.Dispose();
            _staticVariableList?.Dispose();
            _trancheViewModel?.Dispose();
            _balancePoolViewModel?.Dispose();
            LclEvent?.Dispose();

            base.Dispose(native);
        }

        /// <summary>
        /// Always rebuilds the forms with a notification and reports the event as handled.
        /// </summary>
        private bool OnReloadForms(object sender, PhdEventArgs<string> ea)
        {
            LoadForms(true);
            return true;
        }

        #endregion constructor

        #region operators

        /// <summary>
        /// A null record throws rather than producing an empty model.
        /// </summary>
        public static explicit operator FiscalModelsCl(FiscalModelsStruc x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            // The object initializer runs the constructor first, so subscription and collection
            // setup happen before the constructor's own record is swapped for x.
            var c = new FiscalModelsCl { _workStruc = x };

            Dictionary<int, string> formulas = null;
            // Formula text is looked up only for saved models (id above zero). Export.CaseEcoSRC
            // is used when it is set; otherwise CaseEco.Instance is used.
            if (x.ModelCashTemplateId > 0 && CaseEco.Instance != null)
            {
                if (Export.CaseEcoSRC != null)
                {
                    if (!Export.CaseEcoSRC.GetStringForm(x.ModelCashTemplateId, out formulas))
                    {
                        LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, $"{nameof(FiscalModelsCl)}.{nameof(FiscalModelsCl)}({nameof(FiscalModelsStruc)})", new StackFrame(0, true).GetFileLineNumber(),
                            Export.CaseEcoSRC.LastError);
                    }
                }
                else
                {
                    CaseEco.Instance.GetStringForm(x.ModelCashTemplateId, out formulas);
                }
            }

          
            // When a dictionary came back, each formula's text is overwritten by the entry keyed
            // by CorpProductId, or by an empty string if there is none. For example, with entries
            // {12: "x"}, a formula whose CorpProductId is 7 ends up with "".
            foreach (var f in x.FormulaList)
            {
                if (formulas != null && formulas.Count > 0)
                {
                        formulas.TryGetValue(f.CorpProductId, out var cashFormula);
                        f.Formula = cashFormula ?? string.Empty;
                }
              // Each converted formula points back to this model as its Parent.
              var f1 = (ModelCashFormulaCl)f;
                f1.Parent = c;
                c.FormulaList.Add(f1);
            }

            if (c.FormulaList != null && c.FormulaList.Any())
            {
                // Formulas are sorted by label once, after all of them have been added.
                c.FormulaList.Sort(y => y.Label);
            }

            // Each static variable from the record becomes a StaticVariableDeckCl tied to this
            // model, and entries that are already present are skipped.
            foreach (var staticVarDeckStruc in x.StaticVariables)
            {
                foreach (var sv in staticVarDeckStruc.StaticVariableList)
                {
                    if (c.StaticVariableList.Contains((StaticVariableDeckCl)sv))
                    {
                        continue;
                    }
                    var staticVariableDeckCl = (StaticVariableDeckCl)sv;
                    var parentList = new SortableObservableCollection<MctStaticVariablesCl>();
                    var mctStaticVarsViewModel = new MctStaticVariablesCl();
                    // A separate parent list is loaded for each variable, and the entry matching
                    // this template id becomes its Parent.
                    mctStaticVarsViewModel.LoadList(parentList, x.ModelCashTemplateId);

                    staticVariableDeckCl.Parent = parentList.FirstOrDefault(y => y.ModelCashTemplateId == x.ModelCashTemplateId);
                    staticVariableDeckCl.FiscalModel = c;

                    c.StaticVariableList.Add(staticVariableDeckCl);

                }
            }
            // Children are converted recursively, so the whole subtree below x is built as view
            // models.
            foreach (var child in x.childModels)
            {
                var tChild = (FiscalModelsCl)child;

                // The duplicate check relies on FiscalModelsCl's equality, since each conversion
                // produces a new instance.
                if (c.ChildModels.Contains(tChild))
                {
                    continue;
                }

                c.ChildModels.Add((FiscalModelsCl)child);
            }
           

            return c;
        }

        public static implicit operator FiscalModelsStruc(FiscalModelsCl x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            // Returns the held record itself, so later edits through either the class or the
            // record are seen by both.
            return x._workStruc;
        }

        #endregion operators

        #region methods

        /// <summary>
        /// Static switch shared by every instance; while it is false, LoadMCTStatic does nothing.
        /// </summary>
        public static bool LoadStatic = true;

        /// <summary>
        /// Rebuilds pList from every record that getAllFiscalModels returns. While this runs, the
        /// loading counter is raised, so property changes are not saved. Exceptions are logged, and
        /// the counter is always decremented in finally.
        /// </summary>
        public override void LoadList(SortableObservableCollection<FiscalModelsCl> pList)
        {
            IncrementLoading();

            try
            {
                // Existing models are disposed before they are removed, which releases their
                // collections and event holders.
                pList?.ForEach(f => f.Dispose());
                pList?.Dispose();

                if (pList.Count > 0)
                {
                    pList.Clear();
                }

                var list = FiscalModelsClassInstance.getAllFiscalModels();

                for (var i = 0; i < list.Count; i++)
                {
                    var model = (FiscalModelsCl)list[i];
                    // Freshly loaded models start Clean, so building them does not leave pending
                    // saves.
                    model.Dirty = RecordStatus.Clean;
                    // Links the subtree under the model and expands applied nodes.
                    model.SetParents(model);
                    // Loads the model's forms from the forms view model's current work list.
                    model.LoadForms(true);
                    pList.Add(model);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
            finally
            {
                DecrementLoading();
            }
        }

        /// <summary>
        /// Adds to pList, without clearing it, the linked records together with those descendants
        /// whose TreePath is among the qualifier case's applied templates. The applied flag is
        /// fixed through OverrideApplied for each node added.
        /// </summary>
        public void LoadList(SortableObservableCollection<FiscalModelsCl> pList, QualifierStatusBarCl qual)
        {
            IncrementLoading();

            try
            {
                // Matching is done by TreePath string, so it is exact and case sensitive.
                var appliedTemplates = new HashSet<string>(CurrentCaseClassInstance.getCashTemplates(qual._workStruc).Select(c => c.TreePath).ToList());
                var list = FiscalModelsClassInstance.getAllFiscalModels();

                for (var i = 0; i < list.Count; i++)
                {
                    var model = list[i];
                    // Records whose LinkedStatus is not Linked are skipped, together with all
                    // their children.
                    if (model.LinkedStatus != FiscalModelsLinkEnum.Linked)
                    {
                        continue;
                    }

                    var mct = new FiscalModelsCl{ _workStruc =  model};
                    // The flag is fixed by path membership rather than by LinkedStatus, so the
                    // IsApplied setter's linking logic does not run.
                    mct.OverrideApplied(appliedTemplates.Contains(mct.TreePath));

                    // Adds the qualifying descendants under this node before SetParents links
                    // them.
                    LoadChildren(mct, model, appliedTemplates);

                    mct.Dirty = RecordStatus.Clean;
                    mct.SetParents(mct);
                    mct.LoadForms(true);
                    pList.Add(mct);
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true);
            }
            finally
            {
                DecrementLoading();
            }
        }
        

        /// <summary>
        /// Builds view models for pStruc's children. A child is attached only if its TreePath is in
        /// the applied set and it is not already present.
        /// </summary>
        private void LoadChildren(FiscalModelsCl pClass, FiscalModelsStruc pStruc, HashSet<string> appliedTemplates)
        {

            foreach (var item in pStruc.childModels)
            {

                var child = new FiscalModelsCl{ _workStruc =  item};
                child.OverrideApplied(appliedTemplates.Contains(child.TreePath));

                // The recursion runs before the filter, so a child's own subtree is built even if
                // that child is then skipped.
                LoadChildren(child, item, appliedTemplates);

                if (pClass.ChildModels.Contains(child))
                {
                    continue;
                }

                // For example, with applied paths {"A", "A/B"}, child "A/B" is added and child
                // "A/C" is skipped.
                if (!appliedTemplates.Contains(child.TreePath))
                {
                    continue;
                }

                pClass.ChildModels.Add(child);
            }
        }

        /// <summary>
        /// Walks pList from the end, so removing deleted models does not shift the items not yet
        /// visited. Each dirty record is then written and setAll is called once per record.
        /// </summary>
        public override void Save(SortableObservableCollection<FiscalModelsCl> pList)
        {
            try
            {
                for (var i = pList.Count - 1; i >= 0; i--)
                {
                    var m = pList[i];

                    // Clean models are skipped before the struct cast, so they cause no writes.
                    if (m.Dirty == RecordStatus.Clean)
                    {
                        continue;
                    }

                    var s = (FiscalModelsStruc)m;

                    switch (m.Dirty)
                    {
                        case RecordStatus.Clean:
                            break;
                        case RecordStatus.Change:

                            s.Status = RecordStatus.Change;
                            // The WorkList indexer is keyed by the record itself, and this
                            // replaces the stored entry with the changed one.
                            FiscalModelsClassInstance.WorkList[s] = s;
                            break;
                        case RecordStatus.Insert:

                            s.Status = RecordStatus.Insert;
                            // New records are appended to WorkList, and the setAll call below
                            // writes them.
                            FiscalModelsClassInstance.WorkList.Add(s);
                            break;
                        case RecordStatus.Delete:

                            s.Status = RecordStatus.Delete;
                            FiscalModelsClassInstance.WorkList[s] = s;
                            // Deleted models are also dropped from the UI list, which is why the
                            // walk runs backwards.
                            pList.Remove(m);
                            break;
                    }

                    // setAll runs once for each dirty model.
                    FiscalModelsClassInstance.setAll(); // if this is NOT here the new records are Not saved to the database
                }

                // The deleted list is cleared only after the whole loop has finished.
                FiscalModelsClassInstance.WorkList.DeletedList.Clear();
            }
            catch (Exception ex)
            {
                // Errors are logged at Info level and not rethrown, so the loop stops at the first
                // failure, and records whose setAll already ran stay written.
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, $"{nameof(FiscalModelsCl)}.{nameof(Save)}", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
        }

        /// <summary>
        /// Saves only this model's record, following the same status rules as the list overload.
        /// </summary>
        public override void Save()
        {
            try
            {
                // The implicit operator returns this model's own record, so setting its Status
                // also changes what Dirty reports.
                var s = (FiscalModelsStruc)this;

                switch (Dirty)
                {
                    case RecordStatus.Clean:
                        break;
                    case RecordStatus.Change:

                        s.Status = RecordStatus.Change;
                        FiscalModelsClassInstance.WorkList[s] = s;
                        break;
                    case RecordStatus.Insert:

                        s.Status = RecordStatus.Insert;
                        FiscalModelsClassInstance.WorkList.Add(s);
                        break;
                    case RecordStatus.Delete:

                        // For a delete, the instance stored in WorkList is fetched first, and that
                        // instance is the one marked and removed.
                        s = FiscalModelsClassInstance.WorkList[s];
                        s.Status = RecordStatus.Delete;
                        // What is removed from WorkList is whatever setById returns for the
                        // record.
                        FiscalModelsClassInstance.WorkList.Remove(FiscalModelsClassInstance.setById(s));

                        FiscalModelsClassInstance.WorkList.DeletedList.Clear();
                        break;
                }

                // setAll runs only when there was something to write.
                if (Dirty != RecordStatus.Clean)
                {
                    FiscalModelsClassInstance.setAll(); // if this is NOT here the new records are Not saved to the database
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at Info level and swallowed, so callers get no error signal.
                LogCl.Instance.LogMsg(LogSubsysEnum.Database, LogLevelEnum.Info, 0, 0, $"{nameof(FiscalModelsCl)}.{nameof(Save)}", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
            }
        }

        #region Comparers

        /// <summary>
        /// Nulls sort first. For example, Compare(null, m) gives -1, Compare(m, null) gives 1, and
        /// two non-null models compare by ModelCashTemplateId, such as 3 against 5 giving a
        /// negative value.
        /// </summary>
        public int Compare(FiscalModelsCl x, FiscalModelsCl y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            return y == null ? 1 : x.ModelCashTemplateId.CompareTo(y.ModelCashTemplateId);
        }

        /// <summary>
        /// other must not be null; unlike Compare, this method has no null handling.
        /// </summary>
        public override int CompareTo(FiscalModelsCl other)
        {
            return ModelCashTemplateId.CompareTo(other.ModelCashTemplateId);
        }

        #endregion Comparers

        #endregion methods

        #region Dalstuff

        /// <summary>
        /// Appends only to the record's FormulaList; the FormulaList collection shown to bindings
        /// is not updated.
        /// </summary>
        public void AddFormulaToDal(ModelCashFormulaCl sourceCashFormula)
        {
            _workStruc.FormulaList.Add((ModelCashFormulaStruc)sourceCashFormula);
        }

        /// <summary>
        /// Swaps in a new backing record, optionally pushing it to the DAL list first. An empty
        /// property name tells WPF that every property changed. Lazily cached collections such as
        /// the pool and tranche view models are kept.
        /// </summary>
        public void UpdateStruc(FiscalModelsStruc struc, bool save = true)
        {
            if (save)
            {
                FiscalModelsClassViewModel.Instance.UpdateDalList(struc);
            }
            _workStruc = struc;
            // An empty property name makes bindings re-read all of this model's properties.
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Adds sdc to the record's first static variable container, creating that container for
        /// this template when there is none. It also ties sdc to this model and, when save is true,
        /// persists it and marks the container and its last entry Clean.
        /// </summary>
        public void AddStaticVariableToDal(StaticVariableDeckCl sdc, bool save = true)
        {
            if (!_workStruc.StaticVariables.Any())
            {
                _workStruc.StaticVariables.Add(new MCTemplateStaticVarStruc
                {
                    ModelCashTemplate = new ModelCashTemplateStruc { ModelCashTemplateId = _workStruc.ModelCashTemplateId, Label = _workStruc.Label },
                    StaticVariableList = new phdBaseListCl<StaticVarDeckStruc>()
                });
            }

            // Keeps the container's template id equal to the model's id, for example after a new
            // model receives its real id.
            if (_workStruc.StaticVariables[0].ModelCashTemplate.ModelCashTemplateId != _workStruc.ModelCashTemplateId)
            {
                _workStruc.StaticVariables[0].ModelCashTemplate.ModelCashTemplateId = _workStruc.ModelCashTemplateId;
            }

            if (_workStruc.StaticVariables[0].StaticVariableList.Any(x => x.CorpStaticVariable.CorpStaticVariableId == sdc.CorpStaticVariableId))
            {
                return; // we are recreating the same thing to make sure we have the correct values.
            }

            // The struct form of sdc is appended to the record's list, so the record and the view
            // hold the same variable.
            _workStruc.StaticVariables[0].StaticVariableList.Add((StaticVarDeckStruc)sdc);

            var parentList = new SortableObservableCollection<MctStaticVariablesCl>();
            var _mctStaticVarsViewModel = new MctStaticVariablesCl();
            // A parent list is loaded for this template id, and its matching entry becomes sdc's
            // Parent.
            _mctStaticVarsViewModel.LoadList(parentList, _workStruc.ModelCashTemplateId);

            sdc.Parent = parentList.FirstOrDefault(y => y.ModelCashTemplateId == _workStruc.ModelCashTemplateId);
            sdc.FiscalModel = this;

            // sdc is added to the bound list only if it is not already there, as judged by
            // Contains.
            if (!StaticVariableList.Contains(sdc))
            {
                StaticVariableList.Add(sdc);
            }

            if (save)
            {
                // After AddStaticVariable has persisted the container and the variable, both are
                // marked Clean so they are not written again.
                MctStaticVariablesViewModel.Instance.AddStaticVariable(_workStruc.StaticVariables[0], (CorpStaticVariableCl)sdc);
                _workStruc.StaticVariables[0].Status = RecordStatus.Clean;
                var staticVarDeckStruc = _workStruc.StaticVariables[0].StaticVariableList.LastOrDefault();
                if (staticVarDeckStruc != null) 
                    staticVarDeckStruc.Status = RecordStatus.Clean;
            }
        }
     

        /// <summary>
        /// Updates the corporate link date referred to in the staticVarDeckstruc
        /// </summary>
        public void UpdateDal()
        {
            // For every container and every variable in it, the deck's StartDate is replaced with
            // what CorpLinkDateClassInstance.setById returns for it. The container is then
            // replaced with what MCTStaticVariablesClassInstance.setById returns.
            for (var i = 0; i < _workStruc.StaticVariables.Count; i++)
            {
                for (var j = 0; j < _workStruc.StaticVariables[i].StaticVariableList.Count; j++)
                {
                    var sv = _workStruc.StaticVariables[i].StaticVariableList[j];

                    var o = CorpLinkDateClass.CorpLinkDateClassInstance.setById(sv.ModelDeck.StartDate);
                    _workStruc.StaticVariables[i].StaticVariableList[j].ModelDeck.StartDate = o;
                }
                // The container is replaced only after all of its variables have been processed.
                _workStruc.StaticVariables[i] = MCTStaticVariablesClassInstance.setById(_workStruc.StaticVariables[i]);
            }
        }
        #endregion Dalstuff
    }
}
