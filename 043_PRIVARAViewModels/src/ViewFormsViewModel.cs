/*
 * Wraps each stored view-form record in a bindable row object and keeps a single shared list of
 * those rows for the UI. Loading asks the shared ViewFormsClass store to fetch everything. Each
 * record is then cast into a ViewFormsCl, marked Clean and added to the caller's observable
 * collection. Property setters raise change notification and set Dirty to Change. Dirty is copied
 * into the record's own Status, so saving can push each record back into the store's WorkList by
 * status and then call setAll. ViewFormsViewModel loads on demand when its list is empty, shows it
 * grouped by GroupLabel and filtered by a search string, and can open a form by id or find one by
 * label.
 */
using Caliburn.Micro;
using EcoIface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Bindable row around one ViewFormsStruc record; every data property reads and writes the
    /// record held in _workStruc, so casting to ViewFormsStruc yields the edited values and their
    /// status.
    /// </summary>
    public class ViewFormsCl : PhdBaseCl<ViewFormsCl>, IComparer<ViewFormsCl>, IComparer<ViewFormsStruc>, IDocumentViewInfo
    {
        /// <summary>
        /// Starts as a new, unsaved record with an empty description, so properties never see a
        /// null backing record even when the constructor returns early in design mode.
        /// </summary>
        private ViewFormsStruc _workStruc = new ViewFormsStruc()
        {
            Status = RecordStatus.Insert,
            Description = string.Empty,
        };

        public ViewFormsCl()
        {
            // In the designer the field initializer's record is kept and no further setup runs.
            if (IsDesignMode())
            {
                return;
            }

            _workStruc = new ViewFormsStruc()
            {
                Status = RecordStatus.Insert,
                Description = string.Empty
            };
        }

        #region interface implementations
        /// <summary>
        /// Satisfies IDocumentViewInfo by exposing the form's FormsXamlId as the control id.
        /// </summary>
        public int ControlId
        {
            get { return FormsXamlId; }
        }

        public bool IsParentRecord
        {
            get { return false; }
        }


        #endregion //interface implementations

        #region data properties
        /// <summary>
        /// Like the other data setters, notifies bindings and then marks the row as changed.
        /// </summary>
        public int FormsXamlId
        {
            get { return _workStruc.FormsXamlId; }
            set
            {
                _workStruc.FormsXamlId = value;
                RaisePropertyChanged(() => FormsXamlId);
                Dirty = RecordStatus.Change;
            }
        }

        public string GroupLabel
        {
            // Stores the empty string back on first read so later reads, and the filter's ToUpper
            // call, never see null.
            get { return _workStruc.GroupLabel ?? (_workStruc.GroupLabel = string.Empty); }
            set
            {
                // Blank or whitespace-only input becomes empty; other input is trimmed, so "
                // Sales " is stored as "Sales".
                _workStruc.GroupLabel = string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
                RaisePropertyChanged(() => GroupLabel);
                Dirty = RecordStatus.Change;
            }
        }

        public string Label
        {
            get { return _workStruc?.Label ?? string.Empty; }
            set
            {
                _workStruc.Label = string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
                RaisePropertyChanged(() => Label);
                Dirty = RecordStatus.Change;
            }
        }

        public DelegateCommand AddFormToViewCommand
        {
            get { return GetValue(() => AddFormToViewCommand); }
            set { SetValue(() => AddFormToViewCommand, value); }
        }

        public string Description
        {
            get { return _workStruc?.Description ?? string.Empty; }
            set
            {
                // A description that parses as a positive whole number also becomes the ModelId:
                // "42" or " 42 " sets ModelId to 42, while "0", "-3", "abc" or null leave it
                // unchanged because modelId stays at or below zero.
                int.TryParse(value, out var modelId);
                if (modelId > 0)
                {
                    ModelId = modelId;
                }
                _workStruc.Description = string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
                RaisePropertyChanged(() => Description);
                Dirty = RecordStatus.Change;
            }
        }

        public string FormXaml
        {
            get
            {
                if (_workStruc.Description == null)
                {
                    _workStruc.Description = string.Empty;
                }
                return _workStruc.FormXaml;
            }
            set
            {
                // Markup is stored trimmed, and whitespace-only markup is stored as empty.
                _workStruc.FormXaml = string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
                RaisePropertyChanged(() => FormXaml);
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Reads come from the record's Status rather than the base class. Writes go through the
        /// base first and then copy the base's resulting value into the record, so the status
        /// travels with the record into the store.
        /// </summary>
        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set
            {
                base.Dirty = value;
                _workStruc.Status = base.Dirty;
            }
        }

        #endregion // data properties

        #region cast operators

        /// <summary>
        /// Throws on null, fills a null Description with empty, and makes the given record the new
        /// row's backing record.
        /// </summary>
        public static explicit operator ViewFormsCl(ViewFormsStruc x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            if (x.Description == null)
            {
                x.Description = string.Empty;
            }

            return new ViewFormsCl
            {
                _workStruc = x,
            };
        }

        public static explicit operator ViewFormsStruc(ViewFormsCl x)
        {
            if (x == null)
                throw new InvalidOperationException();

            if (x.Description == null)
            {
                x.Description = string.Empty;
            }

            return x._workStruc;
        }

        #endregion

        #region load and save
        /// <summary>
        /// Holds the store's instance lock so no other load can interleave its
        /// Clear/getAll/WorkList reads. The loading counter is raised and then lowered in finally,
        /// even when loading fails.
        /// </summary>
        public override void LoadList(SortableObservableCollection<ViewFormsCl> pList)
        {
            if (IsDesignMode())
            {
                return;
            }

            lock (ViewFormsClass.ViewFormsClassInstance)
            {
                IncrementLoading();
                try
                {
                    // Both the caller's list and the store are cleared before getAll, so the
                    // result holds only freshly fetched rows with no duplicates from earlier
                    // loads.
                    pList.Clear();
                    ViewFormsClass.ViewFormsClassInstance.Clear();
                    ViewFormsClass.ViewFormsClassInstance.getAll();
                    for (int i = 0; i < ViewFormsClass.ViewFormsClassInstance.WorkList.Count; i++)
                    {
                        var x = (ViewFormsCl)ViewFormsClass.ViewFormsClassInstance.WorkList[i];
                        // Freshly loaded rows match the store, so they start Clean and Save skips
                        // them until edited.
                        x.Dirty = RecordStatus.Clean;
                        pList.Add(x);
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged, not rethrown, so pList may be left partly filled.
                    LogCl.Instance.GuiLogError(e);
                }
                finally
                {
                    DecrementLoading();
                }
            }
        }

        public override void Save(SortableObservableCollection<ViewFormsCl> pList)
        {
            if (IsDesignMode())
            {
                return;
            }
            try
            {
                // Walks backwards because the Delete case removes the row from pList; removing at
                // index i leaves the indices still to visit unchanged.
                for (int i = pList.Count - 1; i >= 0; i--)
                {
                    var x = pList[i];
                    if (x.Dirty == RecordStatus.Clean)
                    {
                        continue;
                    }

                    switch (x.Dirty)
                    {
                        case RecordStatus.Change:
                            // A changed row replaces the matching entry in the store's WorkList,
                            // found by WorkList's own equality, or is appended when no entry
                            // matches.
                            if (ViewFormsClass.ViewFormsClassInstance.WorkList.Contains((ViewFormsStruc)x))
                            {
                                ViewFormsClass.ViewFormsClassInstance.WorkList[ViewFormsClass.ViewFormsClassInstance.WorkList.IndexOf((ViewFormsStruc)x)] = (ViewFormsStruc)x;
                            }
                            else
                            {
                                ViewFormsClass.ViewFormsClassInstance.WorkList.Add((ViewFormsStruc)x);
                            }
                            break;

                        case RecordStatus.Insert:
                            ViewFormsClass.ViewFormsClassInstance.WorkList.Add((ViewFormsStruc)x);
                            break;
                        // The record with its Delete status is handed to the store's WorkList the
                        // same way as a change, and the row then leaves the visible list.
                        case RecordStatus.Delete:
                            if (ViewFormsClass.ViewFormsClassInstance.WorkList.Contains((ViewFormsStruc)x))
                            {
                                ViewFormsClass.ViewFormsClassInstance.WorkList[ViewFormsClass.ViewFormsClassInstance.WorkList.IndexOf((ViewFormsStruc)x)] = (ViewFormsStruc)x;
                            }
                            else
                            {
                                ViewFormsClass.ViewFormsClassInstance.WorkList.Add((ViewFormsStruc)x);
                            }
                            pList.Remove(x);
                            break;
                    }
                }
                // The store is written once after the whole loop, whether or not any row was
                // dirty.
                ViewFormsClass.ViewFormsClassInstance.setAll();
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }
        }


        /// <summary>
        /// Orders records by FormsXamlId with null sorting after any record; a null first argument
        /// returns 1 even when the second is also null.
        /// </summary>
        int IComparer<ViewFormsStruc>.Compare(ViewFormsStruc x1, ViewFormsStruc x2)
        {
            if (x1 == null)
                return 1;
            if (x2 == null)
                return -1;

            return x1.FormsXamlId.CompareTo(x2.FormsXamlId);
        }

        /// <summary>
        /// Single-row counterpart of Save(list). It uses the same per-status placement, but a
        /// deleted row is not removed from any list here. The store is written only when this row
        /// is not Clean.
        /// </summary>
        public override void Save()
        {
            if (IsDesignMode())
            {
                return;
            }

            try
            {
                if (Description == null) { Description = string.Empty; }
                switch (Dirty)
                {
                    case RecordStatus.Change:
                        if (ViewFormsClass.ViewFormsClassInstance.WorkList.Contains((ViewFormsStruc)this))
                        {
                            ViewFormsClass.ViewFormsClassInstance.WorkList[ViewFormsClass.ViewFormsClassInstance.WorkList.IndexOf((ViewFormsStruc)this)] = (ViewFormsStruc)this;
                        }
                        else
                        {
                            ViewFormsClass.ViewFormsClassInstance.WorkList.Add((ViewFormsStruc)this);
                        }
                        break;
                    case RecordStatus.Insert:
                        ViewFormsClass.ViewFormsClassInstance.WorkList.Add((ViewFormsStruc)this);
                        break;
                    case RecordStatus.Delete:
                        if (ViewFormsClass.ViewFormsClassInstance.WorkList.Contains((ViewFormsStruc)this))
                        {
                            ViewFormsClass.ViewFormsClassInstance.WorkList[ViewFormsClass.ViewFormsClassInstance.WorkList.IndexOf((ViewFormsStruc)this)] = (ViewFormsStruc)this;
                        }
                        else
                        {
                            ViewFormsClass.ViewFormsClassInstance.WorkList.Add((ViewFormsStruc)this);
                        }
                        break;
                }

                if (Dirty != RecordStatus.Clean)
                {
                    ViewFormsClass.ViewFormsClassInstance.setAll();
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e);
            }
        }
        #endregion

        #region interface implementation of IComparer<ViewFormsCl>
        /// <summary>
        /// Orders rows by FormsXamlId with null sorting first: (null, row) gives -1, (row, null)
        /// gives 1, and (null, null) gives 0.
        /// </summary>
        public int Compare(ViewFormsCl x, ViewFormsCl y)
        {
            if (x != null)
            {
                return y != null ? x.FormsXamlId.CompareTo(y.FormsXamlId) : 1;
            }

            return y == null ? 0 : -1;
        }
        #endregion

        /// <summary>
        /// Uses the same FormsXamlId key as both comparers, so sorting agrees whichever is used.
        /// </summary>
        public override int CompareTo(ViewFormsCl other)
        {
            return (FormsXamlId.CompareTo(other.FormsXamlId));
        }

        #region dispose
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Base cleanup runs first, then the row's LclEvent is disposed when one exists.
        /// </summary>
        protected override void Dispose(bool native)
        {
            base.Dispose(native);
            LclEvent?.Dispose();
        }
        #endregion

        #region View Forms Editor properties
        /// <summary>
        /// Stored in the record's ModelCashTemplateId; notification goes through Caliburn's
        /// NotifyOfPropertyChange.
        /// </summary>
        public int ModelId
        {
            get => _workStruc.ModelCashTemplateId;
            set
            {
                _workStruc.ModelCashTemplateId = value;
                NotifyOfPropertyChange(() => ModelId);
                Dirty = RecordStatus.Change;
            }
        }

        public string Blank => string.Empty;

        public bool DoNotDelete => _workStruc.DoNotDelete;

        /// <summary>
        /// The delete button is hidden for records flagged DoNotDelete.
        /// </summary>
        public Visibility DeleteButtonVisibility => 
            _workStruc.DoNotDelete
                ? Visibility.Collapsed
                : Visibility.Visible;

        public FormTypeEnum FormType
        {
            get => _workStruc.FormType;
            set
            {
                _workStruc.FormType = value;
                RaisePropertyChanged(() => FormType);
                Dirty = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Plain UI flag: not stored in the record and does not mark the row dirty.
        /// </summary>
        public bool KeepEditorOpen { get; set; }
        #endregion
    }

    /// <summary>
    /// Single shared list model for view forms; rows are loaded through the ViewFormsCl row type
    /// set as WorkStruct.
    /// </summary>
    public class ViewFormsViewModel : PhdBaseViewModel<ViewFormsCl>
    {
        /// <summary>
        /// An empty filter shows every row.
        /// </summary>
        private string _viewFormsFilterString = "";

        public ViewFormsViewModel()
        {
            ViewModelName = "ViewForms";
            if (IsDesignMode())
            {
                return;
            }
            // The row instance serves as the loader and saver for the whole list (see Load).
            WorkStruct = new ViewFormsCl();
        }

        public override void Load()
        {
            _workList?.Clear();
            // LoadList clears the list again and refills it from the store.
            WorkStruct.LoadList(_workList);
        }

        public override ViewFormsCl this[ViewFormsCl index]
        {
            get
            {
                // With no match, the getter returns a new, unsaved row rather than null.
                var x = new ViewFormsCl();
                // Loads only when the list is empty, as GetById does, so unsaved edits are kept.
                if (_workList.Count == 0)
                {
                    Load();
                }
                foreach (var myObject in _workList.Where(t => t.FormsXamlId == index.FormsXamlId))
                {
                    x = myObject;
                    break;
                }

                return x;

            }
            set
            {
                // Replaces the first row with the same FormsXamlId; when none exists nothing
                // happens.
                if (value == null) { throw new ArgumentNullException(nameof(value)); }
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.FormsXamlId == index.FormsXamlId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        public static bool IsDesignMode()
        {
            // WPF's default value for IsInDesignModeProperty is true only inside a designer, so
            // this detects design time without needing a live element.
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }

        #region Implementation of Singleton pattern
        private static readonly object StopLock = new object();

        /// <summary>
        /// Volatile so that a thread passing the unlocked null check sees a fully constructed
        /// instance.
        /// </summary>
        private static volatile ViewFormsViewModel _csqVm;

        public static ViewFormsViewModel Instance
        {
            get
            {
                // Design time gets a new, uncached instance on every call.
                if (IsDesignMode())
                {
                    return new ViewFormsViewModel();
                }

                // Double-checked locking: the lock is taken only while no instance exists, and the
                // second check stops two racing threads from each creating one.
                if (_csqVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csqVm == null)
                        {
                            _csqVm = new ViewFormsViewModel();
                        }
                    }
                }

                return _csqVm;
            }
        }
        #endregion

        #region ViewFormsView property

        public ListCollectionView ViewFormsView
        {
            get
            {
                // A missing or empty list is replaced by a new collection whose view is grouped by
                // GroupLabel and filtered; a later Load fills this same collection.
                if (_workList == null || _workList.Count == 0)
                {
                    _workList = new SortableObservableCollection<ViewFormsCl>();
                    // DeferRefresh batches the grouping and filter changes so the view refreshes
                    // once when the using block ends.
                    using (_workList.CollectionView.DeferRefresh())
                    {
                        _workList.CollectionView.GroupDescriptions.Clear();
                        _workList.CollectionView.GroupDescriptions.Add(new PropertyGroupDescription() { PropertyName = "GroupLabel" });
                        _workList.CollectionView.Filter = ViewFormsFilter;
                    }
                }

                return _workList.CollectionView;
            }
        }

        public string ViewFormsFilterString
        {
            get
            {
                return _viewFormsFilterString;
            }
            set
            {
                // Re-setting the filter inside DeferRefresh makes the view re-run ViewFormsFilter
                // on every row when the block ends.
                _viewFormsFilterString = value;
                RaisePropertyChanged("FilterString");
                using (_workList.CollectionView.DeferRefresh())
                {
                    _workList.CollectionView.GroupDescriptions.Clear();
                    _workList.CollectionView.GroupDescriptions.Add(new PropertyGroupDescription()
                    {
                        PropertyName = "GroupLabel",
                    });
                    _workList.CollectionView.Filter = ViewFormsFilter;
                }
            }
        }

        /// <summary>
        /// Case-insensitive substring match against Label, GroupLabel, then Description; for
        /// example "sal" keeps a row labelled "Sales Summary". Items that are not ViewFormsCl are
        /// rejected whenever a filter is set.
        /// </summary>
        private bool ViewFormsFilter(object item)
        {
            var c = item as ViewFormsCl;
            if (string.IsNullOrEmpty(_viewFormsFilterString))
            {
                return true;
            }
            if (c != null && c.Label.ToUpper().Contains(_viewFormsFilterString.ToUpper()))
            {
                return true;
            }
            if (c != null && c.GroupLabel.ToUpper().Contains(_viewFormsFilterString.ToUpper()))
            {
                return true;
            }
            if (c != null && c.Description.ToUpper().Contains(_viewFormsFilterString.ToUpper()))
            {
                return true;
            }

            return false;
        }
        #endregion

        public override void Save()
        {
            base.Save();
            // Tells bindings that WorkList changed after the base save.
            RaisePropertyChanged(() => WorkList);
        }

        /// <summary>
        /// Loads only when the list is empty; returns null when no row has the id.
        /// </summary>
        public ViewFormsCl GetById(int formsXamlId)
        {
            if (_workList.Count == 0)
            {
                Load();
            }
            return _workList.FirstOrDefault(s => s.FormsXamlId == formsXamlId);
        }

        public bool OpenViewForm(int formId, FormTypeEnum formType = FormTypeEnum.NonGraph)
        {
            // An already open pane for this form is brought forward instead of opening another.
            if (ViewManager.ActivatePane(formId, formType, true))
            {
                return true;
            }

            var v = GetById(formId);
            if (v == null)
            {
                return false;
            }

            // The row is sent as the payload of the Form_AddingToView event; false is returned
            // only when the id is unknown.
            var e = new PhdEventArgs<string>("Add Form To View", v);
            PhdEventMgrCl.EventManager.Fire("Form_AddingToView", null, e);
            return true;
        }

        /// <summary>
        /// Exact, case-sensitive label match returning the first row in list order, or null when
        /// none matches.
        /// </summary>
        public ViewFormsCl GetByLabel(string formLabel)
        {
            if (_workList.Count == 0)
            {
                Load();
            }

            var list = _workList.Where(s => s.Label == formLabel);
            if (!list.Any())
            {
                return null;
            }
            return list.First();
        }
    }
}
