/*
 * A WPF user control that hosts an Infragistics XamDataGrid for editing deck segment rows and
 * exposes it through IDataGridControl and IFocusableControl. On load it styles the grid with
 * either ribbon resources or the default caret style, then wires the paste and select-all menu
 * items and key binding to SegmentEditorBehavior. Dependency properties choose ribbon styling and
 * switch the grid between immediate and deferred scrolling. Grid event handlers clear selection on
 * Escape, block StartDate editing for rows shown with a link date, and select the record under a
 * right-click.
 */
namespace PRIVARA.Graphics.Projections
{
  using System;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;
  using Infragistics.Windows.DataPresenter;
  using Infragistics.Windows.DataPresenter.Events;
  using Infragistics.Windows.Editors;
  using PRIVARA.Controls;
  using PRIVARA.Graphics.ViewModels;
  using PRIVARA.Utilities;
  using PRIVARA.ViewModels.GridEditor;

  /// <summary>
  /// UcDeckSegmentEditor.xaml の相互作用ロジック
  /// </summary>
  public partial class UcDeckSegmentEditor : UserControl, IDataGridControl, IFocusableControl
  {
    public UcDeckSegmentEditor()
    {
      InitializeComponent();
    }

    //--------------------------------------------------------------------------------

    public DeckSegmentEditorViewModel ViewModel => DataContext as DeckSegmentEditorViewModel;

    //--------------------------------------------------------------------------------

    public XamDataGrid DataGrid => DeckSegmentDataGrid;

    //--------------------------------------------------------------------------------

    public void SetFocus()
    {
      DataGrid.Focus();
    }

    //--------------------------------------------------------------------------------

    void OnDeckSegmentLoaded(object sender, RoutedEventArgs e)
    {
      // UseRibbonStyle has no change callback, so its value is read only here at load time;
      // setting it after the control has loaded does not restyle the grid.
      if (UseRibbonStyle)
      {
        ApplyRibbonStyle();
      }
      else
      {
        ApplyCaretBrushStyle("DefaultCaretElementStyle");

        AddDeckItemButton.Foreground = Brushes.White;
      }

      // bind behavior commands to controls
      PasteMenuItem.DataContext = SegmentEditorBehavior;
      SelectAllMenuItem.DataContext = SegmentEditorBehavior;
      SelectAllKeyBinding.Command = SegmentEditorBehavior.SelectAllCommand;
    }

    //--------------------------------------------------------------------------------

    void OnDataGridPreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Escape only acts while the view model holds a selected segment set; hot points are redrawn
      // before the grid selection is cleared.
      if (e.Key == Key.Escape && ViewModel.SelectedDeckSegs != null)
      {
        GraphManager.DrawSegmentHotPoints();
        DeckSegmentDataGrid.SelectedItems.Records.Clear();
      }
    }

    //--------------------------------------------------------------------------------

    void ApplyRibbonStyle()
    {
      // DeckSchedHist上のAddDeckItemButton's style
      object resource;

      // Each ribbon resource is optional: when a lookup fails, that part of the grid keeps its
      // default look and the remaining styles are still applied.
      if (TryFindResource("RibbonAddButtonStyle") is Style resourceStyle)
      {
        AddDeckItemButton.Style = resourceStyle;
        AddDeckItemButton.HorizontalAlignment = HorizontalAlignment.Right;
        AddDeckItemButton.Margin = new Thickness(3);
        // The button moves to column 1 of its parent Grid and is right-aligned there.
        Grid.SetColumn(AddDeckItemButton, 1);
      }

      // Dataグリッド用スタイル
      if (TryFindResource("RibbonLabelPresenterStyle") is Style labelStyle)
      {
        DeckSegmentDataGrid.FieldSettings.LabelPresenterStyle = labelStyle;
      }

      if (TryFindResource("RibbonCellValuePresenterStyle") is Style cellStyle)
      {
        DeckSegmentDataGrid.FieldSettings.CellValuePresenterStyle = cellStyle;
      }

      if (TryFindResource("RibbonDataRecordCellArea") is Style recordStyle)
      {
        DeckSegmentDataGrid.FieldLayoutSettings.DataRecordCellAreaStyle = recordStyle;
      }

      // Grid編集用セルスタイル
      if (TryFindResource("RibbonGraphMonthDateStyle") is Style dateEditorStyle)
      {
        // Editor styles are matched by field name in the first field layout, so FieldLayouts must
        // already hold at least one layout; a field that is not found is skipped.
        if (DeckSegmentDataGrid.FieldLayouts[0].Fields.FirstOrDefault(f => f.Name == "StartDate") is var field && field != null)
        {
          field.Settings.EditorStyle = dateEditorStyle;
        }
      }

      if (TryFindResource("RibbonGraphValueStyle") is Style valueEditorStyle)
      {
        if (DeckSegmentDataGrid.FieldLayouts[0].Fields.FirstOrDefault(f => f.Name == "ScaledDeckValue") is var field && field != null)
        {
          field.Settings.EditorStyle = valueEditorStyle;
        }
      }

      if (TryFindResource("RibbonGraphMonthOffsetStyle") is Style offsetStyle)
      {
        if (DeckSegmentDataGrid.FieldLayouts[0].Fields.FirstOrDefault(f => f.Name == "MonthOffsetString") is var field && field != null)
        {
          field.Settings.EditorStyle = offsetStyle;
        }
      }

      // set background color to main window default color
      resource = TryFindResource("MainRibbonControlBackgroundBrush");
      // The lookup only checks that the brush exists; SetResourceReference then binds the
      // background to the resource key, so later replacement of that brush resource also updates
      // the grid.
      if (resource != null)
        DeckSegmentDataGrid.SetResourceReference(BackgroundProperty, "MainRibbonControlBackgroundBrush");

      ApplyCaretBrushStyle("RibbonCaretElementStyle");

      // row selectorの表示領域
      DeckSegmentDataGrid.FieldLayoutSettings.RecordSelectorExtent = 1;
    }

    //--------------------------------------------------------------------------------

    private void ApplyCaretBrushStyle(string styleName)
    {
      // set caret brush
      Type caretType = typeof(CaretElement);
      // Keying the style by the CaretElement type makes it an implicit style for every caret in
      // the grid; because of the Contains check, the first style added is kept even if Loaded runs
      // again.
      if (!DeckSegmentDataGrid.Resources.Contains(caretType))
      {
        if (TryFindResource(styleName) is Style caretStyle)
          DeckSegmentDataGrid.Resources.Add(caretType, caretStyle);
      }
    }

    //--------------------------------------------------------------------------------
    #region Customized behavior Dependency Properties

    public static DependencyProperty UseRibbonStyleProperty = DependencyProperty.Register("UseRibbonStyle", typeof(bool), typeof(UcDeckSegmentEditor),
                                                                                          new UIPropertyMetadata(false));

    public bool UseRibbonStyle
    {
      get { return (bool)GetValue(UseRibbonStyleProperty); }
      set { SetValue(UseRibbonStyleProperty, value); }
    }

    public static DependencyProperty DeferredScrollingProperty = DependencyProperty.Register("DeferredScrolling", typeof(bool), typeof(UcDeckSegmentEditor),
                                                                                             new UIPropertyMetadata(false, OnDeferredScrollingPropertyChanged));

    //--------------------------------------------------------------------------------

    public bool DeferredScrolling
    {
      get { return (bool)GetValue(DeferredScrollingProperty); }
      set { SetValue(DeferredScrollingProperty, value); }
    }

    //--------------------------------------------------------------------------------

    static void OnDeferredScrollingPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      // The callback is static and shared by every instance, so the instance is taken from the
      // sender and anything else is ignored.
      UcDeckSegmentEditor altoGrid = o as UcDeckSegmentEditor;
      if (altoGrid == null)
        return;

      // Example: true gives DeferredWithScrollTips, so rows update only when the thumb is released
      // and a tip is shown while dragging; false gives Immediate.
      altoGrid.DeckSegmentDataGrid.ScrollingMode = ((bool)e.NewValue) ? ScrollingMode.DeferredWithScrollTips : ScrollingMode.Immediate;
    }
    #endregion // Customized behavior Dependency Properties

    //--------------------------------------------------------------------------------

    void OnDeckSegmentEditModeStarting(object sender, EditModeStartingEventArgs e)
    {
      // Only StartDate cells are checked; edits in every other field start normally.
      if (e.Cell.Field.Name != "StartDate")
        return;

      DataRecord record = e.Cell.Record;
      if (record == null)
        return;

      DeckSegmentViewModel llVm = record.DataItem as DeckSegmentViewModel;
      if (llVm == null)
        return;

      // Rows that display a link date keep their StartDate read-only because edit mode is
      // cancelled before it begins.
      if (llVm.DisplayLinkDate)
        e.Cancel = true;
    }

    //--------------------------------------------------------------------------------

    void OnDataGridPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      // The handler walks up from the clicked element to its enclosing record presenter, so a
      // right-click anywhere inside a row selects that row.
      DataRecordPresenter dataRecordPresenter = PHDWinWPFHelper.TryFindParent<DataRecordPresenter>(e.OriginalSource as DependencyObject);
      DataGridHelper.SelectDataRecordPresenter(dataRecordPresenter);
    }

    //--------------------------------------------------------------------------------

    #region IDataGridControl

    double IDataGridControl.ActualWidth => ActualWidth;

    #endregion // IDataGridControl
  }
}
