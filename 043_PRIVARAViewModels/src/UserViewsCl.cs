/*
 * Wraps one saved user view record (label, group, protection level, view XAML and its view
 * contents) as a bindable view model, and also serves as the model of the dialog that saves a view
 * under a new name. Property setters write straight into the wrapped UserViewsStruc, raise change
 * notifications and mark the record as changed. Save pushes dirty records into the shared
 * UserViewsClass work list and calls setAll. LoadList then rebuilds the GUI list under a lock by
 * calling getAll and converting each struct back into a view model. Labels are stored with
 * underscores in place of spaces, shown with spaces, and made unique against every label in the
 * shared work list.
 */
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.EventManager;
using PRIVARA.Core.Extensions;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels {

/// <summary> Used to get data from and update UserViewsStruc elements and properties. </summary>
public class UserViewsCl : PhdBaseCl<UserViewsCl>, IComparer<UserViewsCl>, IEqualityComparer<UserViewsCl>, IDialogViewModel, IAccessable {
  string _automationId;
  public string AutomationId {
    get { return _automationId; }
    set { _automationId = value; }
  }
  /// <summary>
  /// An empty group is defaulted to "Display" and written back, so later saves and uniqueness
  /// checks see the same value.
  /// </summary>
  public string GroupLabel {
    get {
      if (string.IsNullOrEmpty(_workStruc.GroupLabel)) _workStruc.GroupLabel = "Display";
      return _workStruc.GroupLabel;
    }
    set {
      _workStruc.GroupLabel = value;
      RaisePropertyChanged("GroupLabel");
      // A new record keeps Insert so Save adds it rather than replacing an entry; any other state
      // becomes Change.
      if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change;
    }
  }
  public int ViewsXamlId {
    get { return _workStruc.ViewsXamlId; }
    set {
      _workStruc.ViewsXamlId = value;
      RaisePropertyChanged("ViewsXamlId");
      if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change;
    }
  }
  public string Label {

    get
    {
      // In dialog edit mode the getter returns the raw text being typed, and the stored label is
      // only set in Accept; otherwise a stored "My_View" is shown as "My View".
      if (_trimNewLabelOnSave) { return _editLabel; }
      if (_workStruc.Label == null) { _workStruc.Label = string.Empty; }
      return _workStruc.Label.Trim().Replace('_', ' ');
    }
    set {
      if (value == null) return;
      if (_trimNewLabelOnSave) _editLabel = value;
      else {
        // Normalizes input, e.g. " My View " becomes "My_View"; an unchanged label returns early
        // without a notification.
        var newLabel = value.Trim().Replace(" ", "_");
        if (_workStruc.Label == newLabel)
          return;

        string nextFreeLabel = GetUniquelabel(newLabel, _workStruc.GroupLabel);
        // GetUniquelabel hands back the same name when it is free, so equality means the name can
        // be stored as is.
        if (newLabel == nextFreeLabel) {
          _workStruc.Label = newLabel;
          if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change;
        }
        else {
          // Assigns the suggested free name through this same setter, which converts it back to
          // underscores and runs the check again before storing it.
          Label = nextFreeLabel.Replace('_', ' ');
          DialogService.Instance.ShowMessage(
            "The label is already in use. Please select a new label.",
            "Duplicate Label",
            false,
            null, null,
            PrivaraMessageBoxModes.Warning);
        }
      }
      // Reached after a store, after the nested assignment and in edit mode, but not on null or an
      // unchanged label.
      RaisePropertyChanged("Label");
    }
  }
  /// <summary>
  /// Holds the uncommitted dialog text when _trimNewLabelOnSave is set.
  /// </summary>
  string _editLabel;
  /// <summary>
  /// Backing record read and written by every persisted property; the conversion operators hand out
  /// this same object.
  /// </summary>
  UserViewsStruc _workStruc;
  /// <summary>
  /// Fixed by the dialog constructor; selects whether Label edits go to _editLabel or straight to
  /// the record.
  /// </summary>
  bool _trimNewLabelOnSave;
  public string ToolTip
  {
    // Returns a reason for each locked case that IsReadOnlyView also treats as read only, and null
    // when the view can be edited.
    get
    {
      if (ProtectionLevel == ProtectionLevels.PRIVARA)
        return "A default view can't be edited.";
      if (ProtectionLevel == ProtectionLevels.Public && UserId != CurrentUser.CurrentUserId)
        return "Public views from other users can't be edited.";
      return null;
    }
  }
  /// <summary>
  /// Captured from the record when converting from a struct, so callers can compare it with the
  /// current ProtectionLevel; new views start as Private.
  /// </summary>
  public ProtectionLevels InitialProtection { get; set; }
  public ProtectionLevels ProtectionLevel {
    get {
      return _workStruc.Protection;
    }
    set {
      _workStruc.Protection = value;
      RaisePropertyChanged("ProtectionLevel");
      if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change;
    }
  }

  public int UserId { get { return _workStruc.UserId; } }
  public string ViewXaml {
    get {
      return _workStruc.ViewXaml;
    }
    set {
      _workStruc.ViewXaml = value;
      RaisePropertyChanged("ViewXaml");
      if (Dirty != RecordStatus.Insert) Dirty = RecordStatus.Change;
    }
  }
  public bool IsHomeLayout {
    get {
      // The home view is stored on the current user rather than on this record, so changing it
      // never dirties the record.
      return CurrentUserClass.Instance.HomeViewId == ViewsXamlId;
    }
    set {
      // Assigning false clears nothing and only raises notifications; FavoriteIconVisibility is
      // notified too because it is derived from this value.
      if (value) CurrentUserClass.Instance.HomeViewId = ViewsXamlId;
      RaisePropertyChanged("IsHomeLayout");
      RaisePropertyChanged("FavoriteIconVisibility");
    }
  }
  public Visibility FavoriteIconVisibility {
    get {
      return IsHomeLayout ? Visibility.Visible : Visibility.Collapsed;
    }
  }
  string _hotKey;
  /// <summary>
  /// Kept only in this object and not in the record, so Save does not persist it.
  /// </summary>
  public string HotKey
  { get { return _hotKey; }
    set
    {
      if (_hotKey == value) return;
      _hotKey = value;
      RaisePropertyChanged("HotKey");
      RaisePropertyChanged("HasHotKey");
    }
  }
  public bool HasHotKey => !string.IsNullOrEmpty(HotKey);

  /// <summary>
  /// Reads the status from the record so the state travels with the struct into the work list; the
  /// setter stores the value through the base first, then copies it across.
  /// </summary>
  public override RecordStatus Dirty { get => _workStruc.Status;
      set { base.Dirty = value;
      _workStruc.Status = base.Dirty;
      }
  }
  private bool _canChangeAccessType = true;

  /// <summary>
  /// In design mode _workStruc stays null. At run time a fresh record starts as Insert with an
  /// empty content list. LoadList also creates an instance of this kind only to use it as the label
  /// comparer.
  /// </summary>
  public UserViewsCl() {
    if (IsDesignMode())
      return;
    InitialProtection = ProtectionLevels.Private;
    _workStruc = new UserViewsStruc() {
      Status = RecordStatus.Insert,
      ViewContent = new phdBaseListCl<ViewContentStruc>()
    };
    HeaderIconTemplateName = "HeaderDefaultIcon";

  }

  /// <summary>
  /// The label is made unique through ValidateName before it is stored, and _editLabel is seeded
  /// with its display form, so the dialog opens with a free name.
  /// </summary>
  public UserViewsCl(string label, bool trimNewLabelOnSave, Action<UserViewsCl> saveXmlCallback = null) : this() {
    _trimNewLabelOnSave = trimNewLabelOnSave;
    SaveViewXml = saveXmlCallback;
    _workStruc.Label = ValidateName(label);
    if (_workStruc.Label == null) { _workStruc.Label = string.Empty; }

    _editLabel = _workStruc.Label.Trim().Replace('_', ' ');
    ConfigureIDialog();
  }
  /// <summary> Converts from UserViewsStruc to UserViewsCl. </summary>
  public static explicit operator UserViewsCl(UserViewsStruc x) {
    // Wraps the given struct without copying it, so edits made through the view model change that
    // struct directly.
    if ( x == null ) throw new InvalidOperationException();
    var result = new UserViewsCl() { _workStruc = x };
    result.InitialProtection = result.ProtectionLevel;
    foreach (ViewContentStruc y in x.ViewContent) {
      result.ViewContent.Add((ViewContentCl)y);
      ((ViewContentCl)y).IsUsed = true;
    }
    return result;
  }
  /// <summary> Converts from UserViewsCl to UserViewsStruc. </summary>
  public static explicit operator UserViewsStruc(UserViewsCl x) {
    if ( x == null ) throw new InvalidOperationException();
    var result = x._workStruc;
    // Only contents still marked Insert are merged into the record's list.
    var viewContents  = from v in x.ViewContent where (v.Dirty == RecordStatus.Insert) select v;
    foreach ( var vc in viewContents )
    {
      // A content is skipped when a NonGraph entry with the same view id already has the same
      // control id or form id. Otherwise it is converted and appended.
      if (!(from v in result.ViewContent
            where v.ViewsXmalId.Equals(vc.ViewsXamlId) &&
              ( ((v.FormType.Equals (FormTypeEnum.NonGraph)) && v.ControlId.Equals (vc.ControlId)) ||
                ((v.FormType.Equals (FormTypeEnum.NonGraph)) && v.FormsXmalId.Equals (vc.FormsXamlId)) )
            select v).Any()) result.ViewContent.Add((ViewContentStruc)vc);
    }

    return x._workStruc;
  }

  /// <summary>
  /// Invoked by Accept before Save, so the caller can write the current layout into the record
  /// first.
  /// </summary>
  public Action<UserViewsCl> SaveViewXml { get; }

  /// <summary>
  /// Converts spaces to underscores, then adds a "_{0}" iteration suffix when the name clashes with
  /// any label in the shared work list, with the result capped at 60 characters; exceptions are not
  /// caught here.
  /// </summary>
  public static string ValidateName(string name) {
    name = name.Replace(" ", "_");

    name = StringExtensions.GetUniqueLabel(name,
      (from uv in UserViewsClass.UserViewsClassInstance.WorkList
       select uv.Label.Replace(" ", "_")),
      "_{0}",
      60);
    return name;

  }

  #region "IPhdBase trophy cabinet -> Save method and its support artifacts."
  /// <summary>
  /// Change replaces the matching struct in the work list or appends it. Insert always appends.
  /// Delete keeps the struct in the work list with its Delete status and removes the item from
  /// pList. setAll runs once after the loop. Errors are logged and shown in a dialog, not rethrown.
  /// </summary>
  public override void Save(SortableObservableCollection<UserViewsCl> pList) {
    try {
      for (int I = 0; I < pList.Count; I++) {
        UserViewsCl S = pList[I];
        if (S.Dirty != RecordStatus.Clean) {
          switch (S.Dirty) {
            case RecordStatus.Change:
            if (UserViewsClass.UserViewsClassInstance.WorkList.Contains((UserViewsStruc)S)) {
              UserViewsClass.UserViewsClassInstance.WorkList[UserViewsClass.UserViewsClassInstance.WorkList.IndexOf((UserViewsStruc)S)] = (UserViewsStruc)S;
            }
            else {
              UserViewsClass.UserViewsClassInstance.WorkList.Add((UserViewsStruc)S);
            }

            break;
            case RecordStatus.Insert:
            UserViewsClass.UserViewsClassInstance.WorkList.Add((UserViewsStruc)S);
            break;
            case RecordStatus.Delete:
            if (UserViewsClass.UserViewsClassInstance.WorkList.Contains((UserViewsStruc)S)) {
              UserViewsClass.UserViewsClassInstance.WorkList[UserViewsClass.UserViewsClassInstance.WorkList.IndexOf((UserViewsStruc)S)] = (UserViewsStruc)S;
            }
            else {
              UserViewsClass.UserViewsClassInstance.WorkList.Add((UserViewsStruc)S);
            }
            pList.Remove(S);
            // Removal shifts later items down by one, so the index steps back to avoid skipping
            // the next record.
            I--;
            break;
          }
        }
      }
      UserViewsClass.UserViewsClassInstance.setAll();
    }
    catch (Exception ex) {
      LogCl.Instance.GuiLogError(ex, sourceFilePath: "C:\\privara_vc\\PHDWin\\PRIVARA.ViewModels\\Generated ViewModels\\UserViewsViewModel.cs",
                       errLine: 417, memberName: "Save",
                       dialog: true,
                       subsys: LogSubsysEnum.Database, level: LogLevelEnum.Error);
    }
  }

  public override void Save() {
    try {
      if (Dirty == RecordStatus.Clean) return;
      // The group is defaulted here as well, because a new record may never have read GroupLabel.
      if (string.IsNullOrEmpty(_workStruc.GroupLabel)) _workStruc.GroupLabel = "Display";
      switch (Dirty) {
        case RecordStatus.Change:
        if (UserViewsClass.UserViewsClassInstance.WorkList.Contains((UserViewsStruc)this)) {
          UserViewsClass.UserViewsClassInstance.WorkList[UserViewsClass.UserViewsClassInstance.WorkList.IndexOf((UserViewsStruc)this)] = (UserViewsStruc)this;
        }
        else {
          UserViewsClass.UserViewsClassInstance.WorkList.Add((UserViewsStruc)this);
        }
        break;
        case RecordStatus.Insert:
        UserViewsStruc tmp = (UserViewsStruc)this;
        // The conversion returns the wrapped record, so this also sets this object's ViewsXamlId
        // to -1.
        tmp.ViewsXamlId = -1;
        UserViewsClass.UserViewsClassInstance.WorkList.Add(tmp);
        break;
        case RecordStatus.Delete:
        if (UserViewsClass.UserViewsClassInstance.WorkList.Contains((UserViewsStruc)this)) {
          UserViewsClass.UserViewsClassInstance.WorkList[UserViewsClass.UserViewsClassInstance.WorkList.IndexOf((UserViewsStruc)this)] = (UserViewsStruc)this;
        }
        else {
          UserViewsClass.UserViewsClassInstance.WorkList.Add((UserViewsStruc)this);
        }
        // Drops this wrapper from the shared GUI list; the struct stays in the work list for
        // setAll.
        UserViewsViewModel.Instance.WorkList.Remove(this);
        break;
      }
      UserViewsClass.UserViewsClassInstance.setAll();
      // The reload disposes and replaces every wrapper in the shared list, including this one if
      // it is still there.
      LoadList(UserViewsViewModel.Instance.WorkList);
    }
    catch (Exception ex) {
      LogCl.Instance.GuiLogError(ex, sourceFilePath: "C:\\privara_vc\\PHDWin\\PRIVARA.ViewModels\\Generated ViewModels\\UserViewsViewModel.cs",
                       errLine: 470, memberName: "Save",
                       dialog: true,
                       subsys: LogSubsysEnum.Database, level: LogLevelEnum.Error);
    }
  }
  #endregion
  #region "IComparer<UserViewsCl> members -> int Compare(x, y)."
  /// <summary> Compares the ViewsXamlId properties of the two objects. </summary>
  public int Compare(UserViewsCl x, UserViewsCl y) {
    // Null sorts before any instance, and two nulls are equal; otherwise instances are ordered by
    // ViewsXamlId.
    if ( x != null )
      if ( y != null )
        return ( x.ViewsXamlId.CompareTo(y.ViewsXamlId) );
      else return 1;
    else if ( y != null )
      return -1;
    else
      return 0;
  }
  #endregion

  public override int CompareTo(UserViewsCl other) {
    return ( ViewsXamlId.CompareTo(other.ViewsXamlId) );
  }

  /// <summary> Used by methods that are manually coded in non-generated partial class declaration to prime the workStruc for database insertion. </summary>
  public void PrimeUnique(ref UserViewsStruc workStruc, UserViewsCl cv) {
    workStruc.ViewsXamlId = cv.ViewsXamlId;
  }

  /// <summary>
  /// Equality is by label, case-insensitive under the current culture; two nulls are equal, and a
  /// null label never matches. LoadList relies on this to skip duplicate labels.
  /// </summary>
  public bool Equals(UserViewsCl x, UserViewsCl y) {
    return x == null && y == null || x != null && y != null && x.Label != null && y.Label != null && x.Label.Equals(y.Label, StringComparison.CurrentCultureIgnoreCase);
  }

  public int GetHashCode(UserViewsCl obj) {
    int hashViewsXamlId = ViewsXamlId > 0 ? ViewsXamlId.GetHashCode() : 0;
    int hashLabel = !string.IsNullOrEmpty(Label) ? Label.GetHashCode() : 0;
    return hashViewsXamlId ^ hashLabel;
  }
  #region IDialog members
  public void ConfigureIDialog() {
    DialogTitle = UIResources.SaveViewAsTitle;
    DialogRightTitle = string.Empty;
    CanResize = false;
    DefaultHeight = Double.NaN;
    DefaultWidth = Double.NaN;
    MinimumHeight = Double.NaN;
    MinimumWidth = Double.NaN;
    // Starts as Cancel, so closing the dialog without Accept reports Cancel.
    DialogResult = PrivaraDialogResults.Cancel;
    // The Accept button is enabled only while CanAccept returns true.
    AcceptCommand = new DelegateCommand(Accept, CanAccept);
    CloseCommand = new DelegateCommand(Close);
  }
  public ICommand AcceptCommand { get; private set; }
  public ICommand CloseCommand { get; private set; }
  public string FormIdQualifier { get; set; }
  public string DialogTitle { get; set; }
  /// <summary>
  /// Used in DialogWindow style as a place to put the name of the group opening this view.
  /// </summary>
  public string DialogRightTitle { get; set; }
  public bool CanResize { get; set; }
  public double DefaultHeight { get; set; }
  public double DefaultWidth { get; set; }
  public double MinimumHeight { get; set; }
  public double MinimumWidth { get; set; }
  public PrivaraDialogResults DialogResult { get; set; }
  public Action<PrivaraDialogResults> OnDialogClosed { get; set; }
  /// <summary>
  /// Function to determine if the dialog can be closed when user clicks the X in the upper right corner
  /// </summary>
  public Func<bool, bool> CanCloseDialog { get; set; }
  /// <summary>
  /// Used to control visibility of X in upper-right of dialog
  /// </summary>
  public bool HideDialogCloseButton => false;
  void Close() {
    DialogService.Instance.CloseDialogByViewModel(this);
  }
  void Accept() {
    string newLabel;
    // In edit mode the typed text is normalized like the Label setter does; otherwise the stored
    // label is used.
    if (_trimNewLabelOnSave) newLabel = _editLabel.Trim().Replace(" ", "_");
    else newLabel = _workStruc.Label;

    if (string.IsNullOrEmpty(_workStruc.GroupLabel)) _workStruc.GroupLabel = "Display";
    string nextFreeLabel = GetUniquelabel(newLabel, _workStruc.GroupLabel);
    if (newLabel == nextFreeLabel) {
      // Store, callback and Save run before the event fires, so New_View listeners see the saved
      // record. The event carries the label and ViewsXamlId as Label and ViewsXamlId read at that
      // point.
      _workStruc.Label = nextFreeLabel;
      SaveViewXml?.Invoke(this);
      Save();
      PhdEventArgs<Tuple<string, int>> newViewEventArgs = new PhdEventArgs<Tuple<string, int>>(
        "New_View", new Tuple<string, int>(Label, ViewsXamlId));
      EventMgr.Fire("New_View", this, newViewEventArgs);
      Close();
    }
    else {
      // In edit mode this only replaces the typed text with the free suggestion, and the dialog
      // stays open.
      Label = nextFreeLabel.Replace('_', ' ');
      DialogService.Instance.ShowMessage(
        "The name is already in use. Please select a new name.",
        DialogTitle,
        false,
        null, null,
        PrivaraMessageBoxModes.Warning);
    }
  }
  bool CanAccept() {
    // Uses the Label getter, so in edit mode text of only whitespace disables Accept.
    return Label.Trim().Length > 0;
  }
  #endregion
  #region Custom View properties
  /// <summary>
  /// Set by IsReadOnlyView for public views owned by another user.
  /// </summary>
  public bool DoNotDelete => _workStruc.DoNotDelete;

  private SortableObservableCollection<ViewContentCl> _viewContent;
  public SortableObservableCollection<ViewContentCl> ViewContent {
    get {
      return _viewContent ?? (_viewContent = new SortableObservableCollection<ViewContentCl>());
    }
    set {
      _viewContent = value;
    }
  }
  /// <summary>
  /// ActiveForm and SelectedForm change the record without a notification and without dirtying it;
  /// LoadList uses them to flag the matching contents.
  /// </summary>
  public int ActiveForm {
    get {
      return _workStruc.ActiveForm;
    }
    set {
      _workStruc.ActiveForm = value;
    }
  }
  public int SelectedForm {
    get {
      return _workStruc.SelectedForm;
    }
    set {
      _workStruc.SelectedForm = value;
    }
  }
  #endregion

  #region Data sync methods
  /// <summary> Refresh GUI list from phd-Table. </summary>
  ///
  public override void LoadList(SortableObservableCollection<UserViewsCl> pList) {
    // The lock on the shared UserViewsClass instance keeps the clear, getAll and rebuild from
    // running at the same time as another load. IncrementLoading and DecrementLoading bracket the
    // work even when it throws.
    if (IsDesignMode()) return;
    bool lockWasTaken = false;
    try {
      Monitor.Enter(UserViewsClass.UserViewsClassInstance, ref lockWasTaken);
      IncrementLoading();

      try{
        if (pList.Count > 0) {
          // Existing wrappers are disposed before the list is cleared, because every entry is
          // replaced with a fresh conversion.
          pList.ForEach(v => v.Dispose());
          pList.Clear();
        }
        UserViewsClass.UserViewsClassInstance.WorkList.Clear();
        UserViewsClass.UserViewsClassInstance.getAll();
        foreach (UserViewsStruc aStruc in UserViewsClass.UserViewsClassInstance.WorkList) {
          var cl = (UserViewsCl) aStruc;
          // A record whose label matches one already added, ignoring case, is left out.
          if (!pList.Contains(cl, new UserViewsCl())) {
            cl.ViewContent = new SortableObservableCollection<ViewContentCl>();
            foreach (ViewContentStruc item in aStruc.ViewContent) {
              var vc = (ViewContentCl) item;
              vc.Parent = cl;
              // Ids of zero or below mean no form is selected or active.
              if (aStruc.SelectedForm > 0 && item.FormsXmalId == aStruc.SelectedForm) {
                vc.IsSelected = true;
              }
              if (aStruc.ActiveForm > 0 && item.FormsXmalId == aStruc.ActiveForm) {
                vc.IsActive = true;
              }
              cl.ViewContent.Add(vc);
              vc.IsUsed = true;
            }
            cl.CanChangeAccessType = !IsReadOnlyView(cl._workStruc);
            // Marked Clean last, so freshly loaded records are skipped by Save until edited.
            cl.Dirty = RecordStatus.Clean;
            pList.Add(cl);
          }
        }
      }
      catch (Exception ex) {
        LogCl.Instance.GuiLogError(ex, sourceFilePath: "C:\\privara_vc\\PHDWin\\PRIVARA.ViewModels\\Non-Generated ViewModels\\UserViewsViewModel - NG.cs",
                         errLine: 111, memberName: "LoadList",
                         dialog: true,
                         subsys: LogSubsysEnum.Database, level: LogLevelEnum.Error);
      }
      finally { DecrementLoading();}
    }
    finally {
      // The lock is released only when Enter actually acquired it.
      if (lockWasTaken) Monitor.Exit(UserViewsClass.UserViewsClassInstance);
    }
    // The count is recorded after the lock is released, as the size of the list just loaded.
    UserViewsViewModel.InitialWorkListCount = pList.Count;
  }
  #endregion

  public static bool IsReadOnlyView(UserViewsStruc workStruc) {
    // Default views are always read only.
    if (workStruc.Protection == ProtectionLevels.PRIVARA) {
      return true;
    }
    if (workStruc.UserId != CurrentUser.CurrentUserId &&
          workStruc.Protection == ProtectionLevels.Public) {
      // Side effect: another user's public view is also flagged DoNotDelete on the struct.
      workStruc.DoNotDelete = true;
      return true;
    }
    return false;
  }

  /// <summary>
  /// Same normalization and suffixing as ValidateName, but when GetUniqueLabel throws, the error is
  /// logged and the name is returned with only spaces replaced.
  /// </summary>
  public static string GetUniquelabel(string newLabel, string group) {
    newLabel = newLabel.Replace(" ", "_");
    try {
      newLabel = StringExtensions.GetUniqueLabel(newLabel,
        from uv in UserViewsClass.UserViewsClassInstance.WorkList select uv.Label.Replace(" ", "_"),
        iterationFormat:"_{0}",
        maxLength:60);
    }
    catch (Exception ex) {
      LogCl.Instance.GuiLogError(ex, sourceFilePath: "C:\\privara_vc\\PHDWin\\PRIVARA.ViewModels\\Non-Generated ViewModels\\UserViewsViewModel - NG.cs",
                       errLine: 166, memberName: "GetUniquelabel",
                       dialog: true,
                       subsys: LogSubsysEnum.Database, level: LogLevelEnum.Error);
    }
    return newLabel;
  }
  public string HeaderIconTemplateName { get; set; }
  /// <summary>
  /// LoadList sets this to the inverse of IsReadOnlyView, and it notifies the view so access
  /// controls can follow.
  /// </summary>
  public bool CanChangeAccessType
  {
    get => _canChangeAccessType;
    set
    {
      _canChangeAccessType = value;
      RaisePropertyChanged(nameof(CanChangeAccessType));
    }
  }
}
}
