/*
 * Adds keyboard and mouse handling across the editors of a form. On attach or Loaded, LoadEditors
 * walks ribbon tabs, ribbon groups and panels under the associated element, collects supported
 * editors into Editors in tree order, and hooks key and mouse handlers on each one. Tab and
 * Shift+Tab move focus cyclically through enabled, visible editors via GetNextEditor. Enter on a
 * TextBox or TextEditorBase does the same when TabOnEnterKey is set; otherwise it commits the
 * value and refocuses the same editor. FocusControlSelectText holds the per-type focus and
 * selection rules and reports whether the key or click counts as handled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;

using PRIVARA.Behaviors;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.Core.Extensions;
using PRIVARA.Utilities;

namespace PRIVARA.Controls.Behaviors {
  public class FormEditorsBehavior : BehaviorBase<FrameworkElement> {
    /// <summary>
    /// When false, Enter on a text editor commits the value and stays on that editor instead of
    /// moving on.
    /// </summary>
    public static readonly DependencyProperty TabOnEnterKeyProperty = DependencyProperty.Register("TabOnEnterKey", typeof(bool), typeof(FormEditorsBehavior), new UIPropertyMetadata(false));

    public bool TabOnEnterKey {
      get { return (bool)GetValue(TabOnEnterKeyProperty); }
      set { SetValue(TabOnEnterKeyProperty, value); }
    }

    /// <summary>
    /// The order in which editors are collected is the tab order GetNextEditor follows.
    /// </summary>
    public List<Control> Editors { get; } = new List<Control>();

    public void ReloadEditors() {
      // Before the element is loaded, the Loaded handler performs the load, so reloading here is
      // skipped.
      if (!AssociatedObject.IsLoaded) {
        return;
      }
      foreach (var editor in Editors) {
        RemoveEditorHandlers(editor);
      }
      LoadEditors();
    }

    protected override void OnAttached() {
      base.OnAttached();

      // An element that is already loaded gets its editors now; the Loaded handler still covers
      // later loads.
      if (AssociatedObject.IsLoaded) {
        LoadEditors();
      }

      AssociatedObject.Loaded += OnAssociatedObjectLoaded;
    }

    protected override void OnDetaching() {
      base.OnDetaching();

      AssociatedObject.Loaded -= OnAssociatedObjectLoaded;

      // Handlers are removed before the list is cleared, so no editor keeps calling into a
      // detached behavior.
      foreach (var editor in Editors) {
        RemoveEditorHandlers(editor);
      }
      Editors.Clear();
    }

    private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e) {
      LoadEditors();
    }

    private void LoadEditors() {
      // Clears first so repeated Loaded events do not add an editor twice; handlers from the
      // earlier load are removed before clearing.
      foreach (var editor in Editors) {
        RemoveEditorHandlers(editor);
      }
      Editors.Clear();
      AddControl(AssociatedObject, Editors);

      foreach (var editor in Editors) {
        AssignEditorHandlers(editor);
      }
    }

    /// <summary>
    /// Only ribbon tabs, ribbon groups and Panel children are searched, so editors inside other
    /// containers such as a Border or ContentControl are not collected. Items that are not a
    /// FrameworkElement arrive as null and are skipped.
    /// </summary>
    private void AddControl(FrameworkElement element, List<Control> elements) {
      if (element == null) {
        return;
      }
      if (element is RibbonTabItem tab) {
        foreach (var group in tab.RibbonGroups) {
          AddControl(group, elements);
        }
      } else if (element is RibbonGroup group) {
        foreach (var item in group.Items) {
          AddControl(item as FrameworkElement, elements);
        }
      } else if (element is Panel panel) {
        foreach (var child in panel.Children) {
          AddControl(child as FrameworkElement, elements);
        }
      } else if (element is Control control) {
        // An IFocusableControl is accepted before the type list is checked, whatever its concrete
        // type.
        if (control is IFocusableControl) {
          elements.Add(control);
          return;
        }
        if (control is TextBox || control is XamDateTimeEditor || control is XamNumericEditor || control is XamTextEditor || control is LinkedDateButton || control is ComboBox) {
          elements.Add(control);
        }
      }
    }

    private void AssignEditorHandlers(Control editor) {
      editor.PreviewKeyDown += OnControlKeyDown;
      // Only text editors get the click handlers, which select their text when they take focus.
      if (editor is TextBox || editor is TextEditorBase) {
        editor.MouseDoubleClick += OnControlDoubleClick;
        editor.PreviewMouseLeftButtonDown += OnTextBoxLeftButtonDown;
      };
    }

    private void RemoveEditorHandlers(Control editor) {
      editor.PreviewKeyDown -= OnControlKeyDown;
      if (editor is TextBox || editor is TextEditorBase) {
        editor.MouseDoubleClick -= OnControlDoubleClick;
        editor.PreviewMouseLeftButtonDown -= OnTextBoxLeftButtonDown;
      }
    }

    private void OnControlKeyDown(object sender, KeyEventArgs e) {
      if (!(sender is Control control)) {
        return;
      }
      // Grid controls first get the Excel-like key handling; if that consumes the key, tab
      // navigation is skipped.
      if (control is IDataGridControl) {
        if (DataGridEditingBehavior.OnExcelLikeKeyAction(((IDataGridControl)control).DataGrid, e.Key, true)) {
          e.Handled = true;
          return;
        }
      }

      //enter key needs to be handled only for text editor control because other editors like text box, date editor and combo box
      //on enter key fires model data changed event
      var enterKeyIsForTabKey = e.Key == Key.Return && (control is TextBox || control is TextEditorBase);

      if (e.Key == Key.Tab || enterKeyIsForTabKey) {
        // Tab or Enter combined with Ctrl or Alt is left to other handlers.
        if (PHDWinWPFHelper.ControlKeyIsDown || PHDWinWPFHelper.AltKeyIsDown) {
          return;
        }
        // Enter without TabOnEnterKey stays on the current editor instead of navigating.
        var navigateIfTabKeyOnly = true;
        if (enterKeyIsForTabKey) {
          if (!TabOnEnterKey) {
            navigateIfTabKeyOnly = false;
          }
        }
        Control nextEditor;
        var openDropDownOnSelect = true;
        if (navigateIfTabKeyOnly) {
          nextEditor = GetNextEditor(sender as Control, PHDWinWPFHelper.ShiftKeyIsDown);
        } else {
          //Feature: dropdown windows cannot be selected by entering only date
          if (control is XamDateTimeEditor dateEditor && string.IsNullOrWhiteSpace(dateEditor.Text)) {
            return;
          }
          // Commits the typed value, then refocuses the same editor with drop-downs kept closed.
          ApplyChangesOnControl(control);
          nextEditor = control;
          openDropDownOnSelect = false;
        }
        if (nextEditor == null) {
          return;
        }
        // The key is marked handled only when a focus action succeeded; otherwise default keyboard
        // navigation still receives it.
        if (FocusControlSelectText(nextEditor, openDropDownOnSelect, enterKeyIsForTabKey)) {
          e.Handled = true;
        }
      }
    }

    private void OnTextBoxLeftButtonDown(object sender, MouseButtonEventArgs e) {
      // ValueEditor senders keep their own mouse handling.
      if (sender is Infragistics.Windows.Editors.ValueEditor) {
        return;
      }
      if (!(sender is UIElement target)) {
        return;
      }
      // A click into an unfocused box focuses it and selects all. Marking the click handled stops
      // it from replacing that selection with a caret. Once the box has focus, clicks behave
      // normally.
      if (target.IsKeyboardFocusWithin) {
        return;
      }
      if (FocusControlSelectText(sender as Control, false, false)) {
        e.Handled = true;
      }
    }

    private void OnControlDoubleClick(object sender, MouseButtonEventArgs e) {
      if (sender is Infragistics.Windows.Editors.ValueEditor) {
        return;
      }
      FocusControlSelectText(sender as Control, false, false);
    }

    private void ApplyChangesOnControl(Control control) {
      if (control is null) {
        return;
      }
      if (control is TextBox textBox) {
        if (!textBox.IsReadOnly) {
          //update text source because lost focus event does not fire if focus is by enter key
          var bp = textBox.GetBindingExpression(TextBox.TextProperty);
          bp?.UpdateSource();
        }
      } else if (control is ValueEditor valueEditor) {
        if (valueEditor.IsInEditMode && !valueEditor.IsReadOnly) {
          // Ends edit mode, passing true to accept the edited value before the editor is
          // refocused.
          valueEditor.EndEditMode(true, false);
        }
      }
    }

    /// <summary>
    /// Returns true when a focus action was taken that callers may treat as consuming the key or
    /// click. An IFocusableControl gets focus but yields false.
    /// </summary>
    public static bool FocusControlSelectText(Control control, bool openDropDownOnSelect = true, bool isEnterAction = false) {
      if (control is null) {
        return false;
      }
      var result = false;
      if (control is TextBox textBox) {
        textBox.Focus();
        textBox.SelectAll();
        result = true;
      } else if (control is XamDateTimeEditor dateEditor) {
        if (openDropDownOnSelect) {
          dateEditor.Focus();
          if (!dateEditor.IsDropDownOpen) {
            dateEditor.ExecuteCommand(MaskedEditorCommands.SelectSection);
            dateEditor.ExecuteCommand(MaskedEditorCommands.ToggleDropDown);
            result = true;
          }
        } else if (dateEditor.IsDropDownOpen) {
          dateEditor.ExecuteCommand(MaskedEditorCommands.ToggleDropDown);
          dateEditor.Focus();
          dateEditor.ExecuteCommand(MaskedEditorCommands.SelectSection);
          result = true;
        } else if (isEnterAction) {
          if (dateEditor.SelectedText == dateEditor.Text) {
            dateEditor.ExecuteCommand(MaskedEditorCommands.ToggleDropDown);
          } else {
            dateEditor.Focus();
            if (dateEditor.IsReadOnly) {
              dateEditor.SelectAll();
            } else {
              dateEditor.StartEditMode();
            }
            result = true;
          }
        }
      } else if (control is XamMaskedEditor maskedEditor) {
        maskedEditor.Focus();
        if (isEnterAction) {
          maskedEditor.StartEditMode();
        } else {
          maskedEditor.ExecuteCommand(MaskedEditorCommands.SelectSection);
        }
        result = true;
      } else if (control is XamTextEditor textEditor) {
        textEditor.Focus();
        if (isEnterAction) {
          textEditor.StartEditMode();
        } else {
          textEditor.SelectAll();
        }
        result = true;
      } else if (control is LinkedDateButton dateButton) {
        dateButton.Focus();
        dateButton.Open();
        result = true;
      } else if (control is ComboBox comboBox) {
        comboBox.Focus();
        // The drop-down opens only on the Tab path, never for Enter or for mouse focus.
        if (openDropDownOnSelect && !comboBox.IsDropDownOpen && !isEnterAction) {
          comboBox.IsDropDownOpen = true;
        }
        result = true;
      } else if (control is IFocusableControl focusableControl) {
        // The result stays false here, so the key is not marked handled.
        focusableControl.SetFocus();
      }
      return result;
    }

    /// <summary>
    /// Moves cyclically from element. With four editors, going forward from index 3 wraps to 0, and
    /// going backward from 0 wraps to 3. An element missing from the list (IndexOf -1) goes forward
    /// to 0 or backward to the last editor. Null is returned when there are fewer than two editors.
    /// </summary>
    private Control GetNextEditor(Control element, bool getPrevious) {
      if (element is null || Editors is null || Editors.Count <= 1) {
        return null;
      }
      var index = Editors.IndexOf(element);
      if (getPrevious) {
        if (index <= 0) {
          index = Editors.Count - 1;
        } else {
          index--;
        }
      } else {
        index++;
        if (index >= Editors.Count) {
          index = 0;
        }
      }
      var next = Editors[index];
      // Disabled or hidden editors are skipped by recursing from them in the same direction. When
      // every other editor is skipped, the walk comes back to element and returns it.
      while (next != element) {
        if (next.IsEnabled && next.IsVisible) {
          break;
        }
        next = GetNextEditor(next, getPrevious);
      }
      return next;
    }

    /// <summary>
    /// Uses WPF focus navigation from the focused element, going backward when Shift is down.
    /// Returns false when the focused element is not a UIElement.
    /// </summary>
    public static bool TabToNextControl() {
      var elem = Keyboard.FocusedElement as UIElement;
      if (elem is null) {
        return false;
      }
      return PHDWinWPFHelper.TabToNextControl(elem, PHDWinWPFHelper.ShiftKeyIsDown ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next);
    }
  }
}
