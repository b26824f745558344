/*
 * Holds the list of saved user views, the selected view and the "manage views" dialog workflow for
 * a single shared view model. Load fills the work list through WorkStruct, and CollectionView
 * exposes it with a filter driven by FilterString and FilterDisplayMode. Edits made in the dialog
 * are tracked in three side lists: original names, deleted labels and imported views.
 * AcceptManageViews turns these into View_Renamed and View_Deleted events before saving and
 * reloading, while CancelManageViews drops them and reloads. Either path re-selects the previously
 * selected view by id, or else the first view, and then closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Resources;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Utilities;
using System.Diagnostics;
using PRIVARA.ViewModels.ViewDialog;
using PRIVARA.PhdSql.Tables.Rpt;

namespace PRIVARA.ViewModels
{
   public class UserViewsViewModel : PhdBaseViewModel<UserViewsCl>
   {
      #region Fields

      /// <summary>
      /// Singleton instance; volatile so the double-checked lock in Instance never hands out a
      /// half-built object.
      /// </summary>
      private static volatile UserViewsViewModel _csqVm;
      private static readonly object StopLock = new object();
      private string _filterString = "";
      private int _filterDisplayMode = (int)Enums.FilterDisplayMode.All;
      private bool _userViewsAreEnabled;
      private UserViewsCl _selectedItem;
      private ICommand _cancelManageViewsCommand;
      private ICommand _acceptManageViewsCommand;
      /// <summary>
      /// Views imported during the current dialog session; emptied on both accept and cancel.
      /// </summary>
      private List<UserViewsCl> _importedViews;
      /// <summary>
      /// Snapshot of view id to label taken by InitializeNames, compared on accept to detect
      /// renames.
      /// </summary>
      private Dictionary<int, string> _originalNamesViews;
      /// <summary>
      /// Labels of views removed in the dialog, broadcast as View_Deleted on accept.
      /// </summary>
      private List<string> _deletedViews;
      /// <summary>
      /// Holds the exact delegate instance registered for "ViewIdChanging" on the singleton.
      /// </summary>
      private Func<object, PhdEventArgs<string>, bool> _onViewChanging;
      #endregion

      #region Constructors

      public UserViewsViewModel()
      {
         WorkStruct = new UserViewsCl();
         ViewModelName = "UserViews";
      }

      #endregion

      #region Methods
      public override void Load()
      {
         // Fills the bound collection in place through the loader held in WorkStruct.
         WorkStruct.LoadList(_workList);
      }
      /// <summary>
      /// Looks a view up by ViewsXamlId rather than by reference.
      /// </summary>
      public override UserViewsCl this[UserViewsCl index]
      {
         get
         {
            // With no match, the getter returns this fresh empty view, not null.
            UserViewsCl item = new UserViewsCl();
            foreach (UserViewsCl foundAccount in _workList.Where(t => t.ViewsXamlId == index.ViewsXamlId))
            {
               item = foundAccount;
               break;
            }
            return item;

         }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // IndexOf on a null from FirstOrDefault gives -1, so an unknown id leaves the list
            // unchanged.
            var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ViewsXamlId == index.ViewsXamlId));
            if (pos >= 0) _workList[pos] = value;
         }
      }
      #endregion

      #region Properties

      internal static int InitialWorkListCount { get; set; }
      /// <summary>
      /// Lazily creates the shared instance under StopLock and subscribes it to "ViewIdChanging"
      /// before publishing it, so no caller sees an unsubscribed instance.
      /// </summary>
      public static UserViewsViewModel Instance
      {
         get
         {
            if (_csqVm == null)
            {
               lock (StopLock)
               {
                  if (_csqVm == null)
                  {
                     UserViewsViewModel viewModel = new UserViewsViewModel();
                     viewModel._onViewChanging = viewModel.OnViewChanging;
                     viewModel.LclEvent.addEventItem("ViewIdChanging", viewModel._onViewChanging);
                     _csqVm = viewModel;
                  }
               }
            }
            return _csqVm;
         }
      }

      /// <summary>
      /// Forwards a view id change as a CurrentViewId change notification, since that property
      /// stores nothing itself.
      /// </summary>
      private bool OnViewChanging(object sender, PhdEventArgs<string> ea)
      {
         RaisePropertyChanged("CurrentViewId");
         return false;
      }

      public int CurrentViewId
      {
         // Backed by the current user's state, so every reader sees the same id.
         get { return CurrentUserClass.Instance.CurrentViewId; }
         set { CurrentUserClass.Instance.CurrentViewId = value; }
      }
      public ListCollectionView CollectionView
      { 
         get
         { 
            // A null or empty list is replaced by a new collection with Filter attached;
            // DeferRefresh makes the filter assignment trigger one refresh only.
            if (_workList == null || _workList.Count == 0)
            {
               _workList = new SortableObservableCollection<UserViewsCl>();
               using (_workList.CollectionView.DeferRefresh())
               {
                  _workList.CollectionView.Filter = Filter;
               }
            }
            return _workList.CollectionView;
         }
      }

      public bool UserViewsAreEnabled
      {
         get
         {
            return _userViewsAreEnabled;
         }
         set
         {
            _userViewsAreEnabled = value;
            RaisePropertyChanged("UserViewsAreEnabled");
         }
      }

 
      public UserViewsCl SelectedItem
      {
         get
         {
            return _selectedItem;
         }

         set
         {
            // Null and re-selecting the same view are ignored, so no event or layout reload
            // happens for them.
            if (value == null) return;
            if (_selectedItem == value) return;

            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "UserViewsViewModel.SelectedItem", new StackFrame(0, true).GetFileLineNumber(), "Start of Setter");

            try
            {
               if (_selectedItem != null)
               {
                  LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "UserViewsViewModel.SelectedItem", new StackFrame(0, true).GetFileLineNumber(), "Before firing EventList.View.Changing");
                  // Announces the outgoing view's id before the switch, while _selectedItem still
                  // holds the old view.
                  EventMgr.Fire("View_Changing", this, new PhdEventArgs<int>("View Changing", _selectedItem.ViewsXamlId));
                  LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "UserViewsViewModel.SelectedItem", new StackFrame(0, true).GetFileLineNumber(), "After firing EventList.View.Changing");
               }

               // Example: with no case open (id 0), moving from view A to "BLANK" remembers A.
               // With a case open, the old view is remembered unless it is "BLANK"
               // (case-insensitive). A null old view is stored as null in that branch.
               if ((CurrentUserClass.Instance.CurrentCaseId <= 0 && _selectedItem != null && value?.Label.ToUpper() == "BLANK")
                  || (CurrentUserClass.Instance.CurrentCaseId > 0 && _selectedItem?.Label.ToUpper() != "BLANK"))
               {
                  LastSelectedView = _selectedItem;
               }
               
               _selectedItem = value;

               (Application.Current.MainWindow as IMainWindow)?.LoadSelectedViewLayout();
            }
            finally
            {
               // Raised in finally so bindings update even if the event or the layout reload
               // throws.
               RaisePropertyChanged("SelectedItem");
               LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "UserViewsViewModel.SelectedItem", new StackFrame(0, true).GetFileLineNumber(), "End of Setter");
            }
         }
      }

      public UserViewsCl LastSelectedView { get; private set; }

      public string FilterString
      {
         get
         {
            return _filterString;
         }

         set
         {
            _filterString = value;
            RaisePropertyChanged("FilterString");

            // Re-assigning the filter inside DeferRefresh forces the view to re-evaluate every
            // item once; the wait cursor covers that pass.
            MouseManager.SetCursor(true);
            if (_workList != null)
            {
               using (_workList.CollectionView.DeferRefresh())
               {
                  _workList.CollectionView.Filter = Filter;
               }
            }

            MouseManager.SetCursor(false);
         }
      }

      public int FilterDisplayMode
      {
         get
         {
            return _filterDisplayMode;
         }

         set
         {
            _filterDisplayMode = value;
            RaisePropertyChanged("FilterDisplayMode");

            MouseManager.SetCursor(true);
            if (_workList != null)
            {
               using (_workList.CollectionView.DeferRefresh())
               {
                  _workList.CollectionView.Filter = Filter;
               }
            }
            MouseManager.SetCursor(false);
         }
      }

      #endregion

      #region Calculated or referential properties

      /// <summary>
      /// With no text, only the display mode decides. With text, the label must contain it
      /// case-insensitively and then the same mode test applies. Pin mode keeps Public views and
      /// Key mode keeps Private views; for example, text "fin" in Pin mode keeps a Public view
      /// labelled "Finance" and hides a Private one.
      /// </summary>
      private bool Filter(object item)
      {
         UserViewsCl currentViewItem = item as UserViewsCl;
         if (string.IsNullOrWhiteSpace(_filterString))
         {
            if (_filterDisplayMode == (int)Enums.FilterDisplayMode.All)
               return true;

            //show pin only
            if (currentViewItem != null && _filterDisplayMode == (int)Enums.FilterDisplayMode.Pin && currentViewItem.ProtectionLevel == ProtectionLevels.Public)
            {
               return true;
            }

            //show key only
            if (currentViewItem != null && _filterDisplayMode == (int)Enums.FilterDisplayMode.Key && currentViewItem.ProtectionLevel == ProtectionLevels.Private)
            {
               return true;
            }

            // An unknown mode, or a non-view item, is filtered out.
            return false;
         }

         if (currentViewItem != null && currentViewItem.Label.ToUpper().Contains(_filterString.ToUpper()))
         {
            if (_filterDisplayMode == (int)Enums.FilterDisplayMode.All)
               return true;

            //show pin only
            if (_filterDisplayMode == (int)Enums.FilterDisplayMode.Pin && currentViewItem.ProtectionLevel == ProtectionLevels.Public)
            {
               return true;
            }

            //show key only
            if (_filterDisplayMode == (int)Enums.FilterDisplayMode.Key && currentViewItem.ProtectionLevel == ProtectionLevels.Private)
            {
               return true;
            }
            return false;
         }

         return false;
      }

      #endregion
      #region Methods 

      /// <summary>
      /// Must run before dialog edits so AcceptManageViews can compare labels; Dictionary.Add
      /// throws if two views share a ViewsXamlId.
      /// </summary>
      public void InitializeNames()
      {
         _originalNamesViews = new Dictionary<int, string>();
         foreach (UserViewsCl view in Instance.WorkList)
         {
            _originalNamesViews.Add(view.ViewsXamlId, view.Label);

         }
      }

      /// <summary>
      /// Only the label is remembered, because the View_Deleted broadcast sent on accept identifies
      /// views by name. The view's row is marked deleted, so the save on accept deletes it through
      /// UserViewsClass; the reload on cancel drops the mark.
      /// </summary>
      public void RemoveView(UserViewsCl view)
      {
         if (_deletedViews == null)
         {
            _deletedViews = new List<string>();
         }
         _deletedViews.Add(view.Label);
         view.Dirty = RecordStatus.Delete;
         WorkList.Remove(view);
      }

      #endregion

      #region Commands

      /// <summary>
      /// Manage Views Event Actions
      /// </summary>
      public ICommand CancelManageViewsCommand
      {
         get { return _cancelManageViewsCommand ?? (_cancelManageViewsCommand = new DelegateCommand(CancelManageViews)); }
      }

      /// <summary>
      ///    Revert the process of highlighting names to their original values, like they were before the edits were made. 
      ///    Remove saved imported views from add/edit process unless selected then reload workspace after refresh. 
      ///    Close the manage views window.
      /// </summary>
      private void CancelManageViews()
      {
         // The loading counter is raised before the list changes and lowered only after
         // re-selection, bracketing the reload and selection changes.
         PhdBaseCl<UserViewsCl>.IncrementLoading();

         _originalNamesViews = null;
         _deletedViews = null;

         if (_importedViews != null)
         {
            foreach (UserViewsCl importedView in _importedViews)
            {
               try
               {
                  // Imported views were already saved by AddImportedViews; they are marked Delete
                  // and taken out of the list here.
                  importedView.Dirty = RecordStatus.Delete;
                  Instance.WorkList.Remove(importedView);
               }
               catch (Exception exc)
               {
                  LogCl.Instance.GuiLogError(exc, true, LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0);
               }
            }

            _importedViews = null;
         }
         UserViewsCl selectedItem = SelectedItem;
         // A selected view marked deleted cannot be restored, so selection falls back to the first
         // view.
         if (selectedItem.Dirty == RecordStatus.Delete) selectedItem = null;

         // Reloading discards every unsaved edit, including delete marks set by RemoveView.
         Load();

         // Re-selects by id because Load produces new objects, so the old reference is no longer
         // in the list.
         var newViews = WorkList.Where(x => (selectedItem != null) && (x.ViewsXamlId == selectedItem.ViewsXamlId)).ToList();
         if ((selectedItem != null) && newViews.Any())
         {
            Instance.SelectedItem = newViews.First();
         }
         else if (WorkList.Count > 0)
         {
            SelectedItem = WorkList.First();
         }

         PhdBaseCl<UserViewsCl>.DecrementLoading();
         ViewDialogViewModel.Instance.DialogResult = Classes.PrivaraDialogResults.Cancel;
         DialogService.Instance.CloseDialogByViewModel(ViewDialogViewModel.Instance);
      }

      /// <summary>
      /// Manage Views Event Actions
      /// </summary>
      public ICommand AcceptManageViewsCommand
      {
         get
         {
            return _acceptManageViewsCommand ?? (_acceptManageViewsCommand = new DelegateCommand(AcceptManageViews, CanAcceptManageViews));
         }
      }

      /// <summary>
      /// Read-only views are skipped and labels are normalised by ValidateName. The caller's list
      /// is emptied afterwards.
      /// </summary>
      public void ImportViews(List<UserViewsStruc> views)
      {
         List<UserViewsCl> valList = new List<UserViewsCl>();
         foreach (UserViewsStruc view in views)
         {
            if (UserViewsCl.IsReadOnlyView(view)) continue;
            view.Label = UserViewsCl.ValidateName(view.Label);
            valList.Add((UserViewsCl)view);
         }
         AddImportedViews(valList);
         views.Clear();
      }

      public void AddImportedViews(List<UserViewsCl> importList)
      {
         if (_importedViews == null)
         {
            _importedViews = new List<UserViewsCl>();
         }
         _importedViews.AddRange(importList);
         ((DelegateCommand)AcceptManageViewsCommand).RaiseCanExecuteChanged();
         // Saves every view collected this session, including ones imported by earlier calls.
         foreach (UserViewsCl userView in _importedViews)
         {
            userView.Save();
         }
         importList.Clear();
      }

      /// <summary>
      /// Example: deleting one of five views leaves four rows against an InitialWorkListCount of 5,
      /// so OK enables even if every remaining row is Clean.
      /// </summary>
      private bool CanAcceptManageViews()
      {
         return WorkList.Any(view => view.Dirty != RecordStatus.Clean) ||
                InitialWorkListCount != WorkList.Count ||
                ((_importedViews != null) && (_importedViews.Any()));
      }

      /// <summary>
      ///    Saved highlighted name for revert back to original if click cancel instead of OK.
      ///    Send out a broadcast telling all open windows to check views for updates, if any of names changed.
      ///    Save and accept all changes.
      ///    Remove saved imported views from add/edit process unless selected then reload workspace after refresh.  
      ///    Close manage views window.
      /// </summary>
      private void AcceptManageViews()
      {
         // Imported views are already saved, so accepting only forgets them rather than removing
         // them.
         _importedViews = null;

         if (_originalNamesViews != null)
         {
            foreach (KeyValuePair<int, string> nv in _originalNamesViews)
            {
               UserViewsCl entry = WorkList.FirstOrDefault(v => v.ViewsXamlId == nv.Key);
               // Only rows marked Change with a label differing from the snapshot fire
               // View_Renamed, carrying the old name and then the new name.
               if (entry?.Dirty == RecordStatus.Change)
               {
                  if (entry.Label != nv.Value)
                  {
                     PhdEventArgs<Tuple<string, string>> nvEventargs = new PhdEventArgs<Tuple<string, string>>("View_Renamed", new Tuple<string, string>(nv.Value, entry.Label));
                     EventMgr.Fire("View_Renamed", this, nvEventargs);
                  }
	            }
            }
            _originalNamesViews = null;
         }

         if (_deletedViews != null)
         {
            // One View_Deleted event fires per removed label, before Save runs.
            foreach (string viewName in _deletedViews)
            {
               PhdEventArgs<string> deleteEvArgs = new PhdEventArgs<string>("View_Deleted", viewName);
               EventMgr.Fire("View_Deleted", this, deleteEvArgs);
            }
            _deletedViews = null;
         }

         UserViewsCl selectedItem = SelectedItem;
         if (selectedItem.Dirty == RecordStatus.Delete) selectedItem = null;

         // Save runs before the reload so the reload reflects inserts, changes and deletes.
         Save();

         PhdBaseCl<UserViewsCl>.IncrementLoading();
         Load();

         var newViews = WorkList.Where(x => (selectedItem != null) && (x.ViewsXamlId == selectedItem.ViewsXamlId)).ToList();
         if ((selectedItem != null) && newViews.Any())
         {
            SelectedItem = newViews.First();
         }
         else if (WorkList.Count > 0)
         {
            SelectedItem = WorkList.First();
         }

         PhdBaseCl<UserViewsCl>.DecrementLoading();
         ViewDialogViewModel.Instance.DialogResult = Classes.PrivaraDialogResults.Yes;
         DialogService.Instance.CloseDialogByViewModel(ViewDialogViewModel.Instance);
      }

      #endregion

      /// <summary>
      /// Looks for content in the selected view matching the pane's form type and control id, and
      /// returns that existing entry. When none matches, a new Insert-marked, used entry bound to
      /// the selected view is added to its content. Returns null when there is no selection or no
      /// pane.
      /// </summary>
      public ViewContentCl AddViewContent(DockablePane paneInfo)
      {
         if ((SelectedItem == null) ||
             (paneInfo == null))
            return null;

         ViewContentCl viewContent = SelectedItem.ViewContent.FirstOrDefault(v => (v.FormType == paneInfo.AddedType) &&
                                                                                  (v.ControlId == paneInfo.ControlId));
         if (viewContent == null)
         {
            ViewContentCl newContent = new ViewContentCl
            {
               FormsXamlId = paneInfo.ControlId,
               ControlId = paneInfo.ControlId,
               FormType = paneInfo.AddedType,
               Dirty = RecordStatus.Insert,
               IsUsed = true,
               ViewsXamlId = SelectedItem.ViewsXamlId
            };
            SelectedItem.ViewContent.Add(newContent);
         }

         return viewContent;
      }

      public void RemoveViewContent(FormTypeEnum formType,
                                    int controlId)
      {
         if (SelectedItem == null) return;

         // Only the first entry matching both form type and control id is removed; no match leaves
         // the content unchanged.
         ViewContentCl viewContent = SelectedItem.ViewContent.FirstOrDefault(v => (v.FormType == formType) && 
                                                                                  (v.ControlId == controlId));
         if (viewContent != null)
         {
            SelectedItem.ViewContent.Remove(viewContent);
         }
      }
   }
}
