/*
 * Drives the form designer. It owns the surface view model and the grid, panel and alignment
 * handlers, and backs the property sheet with a dictionary of values keyed by property name. A
 * selection change on the surface calls UpdatePropertiesOnSelectionChanged. That reads the
 * selected element into the property sheet with UpdatingModel set. While it is set, setters that
 * push edits to elements (alignment, font size, show label, read only) only store.
 * OnDesignerLoaded has to run before the surface exists and the alignment buttons are wired.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.Controls.Windows.Handlers;
using PRIVARA.Controls.Windows.Interfaces;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Windows.Surface
{
    /// <summary>
    /// The form designer: the surface of the form being designed and the property sheet showing the
    /// selected elements' properties. Property sheet values are read from the selected element after
    /// each selection change; values set by the user are written to the selected elements.
    /// </summary>
    public class DesignerViewModel : INotifyPropertyChanged, IPropertySheetViewModel, IDragAndDropSurface
    {
        /// <summary>
        /// A picture stretch mode as listed in the property sheet.
        /// </summary>
        public class StretchItem
        {
            public string Description { get; set; }
            /// <summary>
            /// Holds the Stretch value boxed; Description is its enum name.
            /// </summary>
            public object Data { get; set; }
        }

        /// <summary>
        /// May be null; OnDesignerLoaded only notifies it when present.
        /// </summary>
        private readonly IDesignerDragView _view;
        private readonly bool _isNew;
        private readonly PanelHandler _panelHandler;
        private readonly AlignmentHandler _alignmentHandler;
        /// <summary>
        /// Backing store of the property sheet properties, keyed by the calling property's name; a
        /// missing key means the getter returns its default.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public DesignerViewModel(ViewFormsCl form, IDesignerDragView view, bool isNew)
        {
            Form = form;
            _view = view;
            _isNew = isNew;
            // Built before the handlers, so it already exists when they are given this.
            SurfaceModel = new DesignSurfaceViewModel(this);
            GridHandler = new GridHandler();
            _panelHandler = new PanelHandler(this);
            _alignmentHandler = new AlignmentHandler(this);
            AvailableFonts = Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToList();
            // One item per Stretch value, in enum order, each described by its name.
            StretchList = Enum.GetValues(typeof(Stretch)).Cast<Stretch>()
                .Select(s => new StretchItem { Description = s.ToString(), Data = s }).ToList();
            ListOfFieldTypes = new List<FieldType>
            {
                new FieldType { Description = "Text Box", Type = typeof(FieldTextBox) },
                new FieldType { Description = "Combo Box", Type = typeof(ComboBox) },
                new FieldType { Description = "Check Box", Type = typeof(CheckBox) },
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Surface

        public ViewFormsCl Form { get; }

        public DesignSurfaceViewModel SurfaceModel { get; }

        public GridHandler GridHandler { get; }

        /// <summary>
        /// The items container the form's elements are placed on.
        /// </summary>
        public ItemsControl Surface => SurfaceModel.Surface as ItemsControl;

        /// <summary>
        /// Set while the property sheet is being filled from the selection, so its values are not
        /// written back to the elements.
        /// </summary>
        public bool UpdatingModel { get; set; }

        public bool Loading
        {
            // While true, the surface model still updates adorners on a selection change but skips
            // the breadcrumb and property sheet refresh.
            get { return SurfaceModel.Loading; }
            set { SurfaceModel.Loading = value; }
        }

        public DependencyObject SelectedObject
        {
            get { return SurfaceModel.SelectedObject; }
            // Replaces the selection; null clears it, since Select first clears and then adds
            // nothing.
            set { SurfaceModel.Select(value, false); }
        }

        public Collection<DependencyObject> SelectedObjects
        {
            get { return SurfaceModel.SelectedObjects; }
            set
            {
                // Fills the existing collection instead of replacing it, so holders of
                // SelectedObjects keep seeing the current selection; a null value leaves it empty.
                SurfaceModel.SelectedObjects.Clear();
                value?.ToList().ForEach(SurfaceModel.SelectedObjects.Add);
                // Refreshes the property sheet directly rather than through the surface model's
                // selection change.
                UpdatePropertiesOnSelectionChanged();
            }
        }

        public int SelectedObjectCount => SurfaceModel.SelectedObjects.Count;

        public int SelectedTabIndex { get; set; }

        DesignerViewModel IPropertySheetViewModel.Designer
        {
            // Always this; the setter ignores its value.
            get { return this; }
            set { }
        }

        /// <summary>
        /// Puts the form on the surface once the designer is shown: the saved form, or an empty one
        /// for a new form or one whose XAML can't be read.
        /// </summary>
        public void OnDesignerLoaded()
        {
            // Kept so the view can be told which surface was replaced.
            UIElement oldSurface = SurfaceModel.Surface;
            // Loading is skipped for a new form. It also fails, and an empty surface is made, when
            // Form or its XAML is null or blank, the XAML doesn't parse or its root isn't a
            // UIElement.
            if (_isNew || !SurfaceModel.LoadDesignSurface(Form?.FormXaml))
            {
                SurfaceModel.SetNewDesignSurface();
            }

            // Only a DesignerView gets the surface put in its container and its alignment buttons
            // wired.
            if (_view is DesignerView designerView)
            {
                designerView.surfaceView.designSurfaceContainer.Content = SurfaceModel.Surface;
                WireAlignmentButtons(designerView.surfaceView);
            }

            _view?.OnSurfaceChanged(oldSurface, SurfaceModel.Surface);
        }

        public Point GetSurfacePosition()
        {
            // (0, 0) when there is no items container surface.
            return Surface == null ? new Point() : Mouse.GetPosition(Surface);
        }

        public void CheckObjectState(DependencyObject objectToSelect, bool addToExistingSelection, bool isSelectAll)
        {
            // Select all wins over the other arguments and selects every element placed directly
            // on the surface.
            if (isSelectAll)
            {
                SurfaceModel.SelectAllRootObjects();
                return;
            }

            SurfaceModel.Select(objectToSelect, addToExistingSelection);
        }

        public void AddControlToSurface(UIElement control, ItemsContainer childItemsContainer = null)
        {
            if (control == null)
            {
                return;
            }

            // The element goes into the given child container, else onto the surface. If both are
            // null nothing is added, but it is still numbered and selected.
            ItemsControl target = childItemsContainer ?? Surface;
            target?.Items.Add(control);
            // The number is one past the highest among the surface's root elements. Example: root
            // numbers 1, 2 and 5 give the new element 6.
            SurfaceModel.AddNewTabNumber(control);
            // Selecting the new element alone triggers the adorner and property sheet refresh.
            SurfaceModel.Select(control, false);
        }

        public void UnselectAllObjects()
        {
            SurfaceModel.ClearSelection();
        }

        /// <summary>
        /// Refreshes the property sheet from the new selection.
        /// </summary>
        public void UpdatePropertiesOnSelectionChanged()
        {
            // Notifies first, then reads the new element's values into the sheet.
            OnPropertyChanged(nameof(SelectedObject));
            OnPropertyChanged(nameof(SelectedObjectCount));
            RefreshViewModelFromUiElement();
        }

        /// <summary>
        /// Reads the property sheet's values from the element (by default the selected one).
        /// </summary>
        public void RefreshViewModelFromUiElement(DependencyObject element = null)
        {
            // Set for the whole read and cleared in finally, so even after a handler throws, later
            // user edits are written back again.
            UpdatingModel = true;
            try
            {
                DependencyObject selected = element ?? SurfaceModel.SelectedObject;
                // The font group is shown only with a selection. Picture and rectangle groups are
                // collapsed on every refresh.
                FontGroupVisibility = selected == null ? Visibility.Collapsed : Visibility.Visible;
                PictureVisibility = Visibility.Collapsed;
                RectangleVisibility = Visibility.Collapsed;
                if (selected == null)
                {
                    return;
                }

                // The size is text in the current culture, e.g. 10.5 reads "10.5" or "10,5"
                // depending on the culture's decimal sign.
                SelectedFontSize = TextElementFontSize(selected);
                // Only exactly Bold counts; SemiBold or Black reads as not bold.
                SelectedFontBold = System.Windows.Documents.TextElement.GetFontWeight(selected) == FontWeights.Bold;
                SelectedFontItalic = System.Windows.Documents.TextElement.GetFontStyle(selected) == FontStyles.Italic;

                _panelHandler.SetLabelProperties();
                _panelHandler.SetTabOrderNumber();
                _panelHandler.SetTabProperties();
                _panelHandler.SetSpecialBorderProperties();
                _panelHandler.HandleFieldType();
                _panelHandler.SetMultiStaticProperties();
                // Reads the surface model's selected object, not the element argument.
                RepopulateGridInfo();
            }
            finally
            {
                UpdatingModel = false;
            }
        }

        /// <summary>
        /// Lists the rows and columns of the selected designer grid.
        /// </summary>
        public void RepopulateGridInfo()
        {
            // Cleared first, so any selection that isn't a grid leaves both lists empty.
            GridRows.Clear();
            GridColumns.Clear();
            // Only a PRIVARAGrid whose Content is a Grid has its rows and columns listed.
            if (!(SurfaceModel.SelectedObject is PRIVARAGrid privaraGrid) || !(privaraGrid.Content is Grid grid))
            {
                return;
            }

            for (int i = 0; i < grid.RowDefinitions.Count; i++)
            {
                GridRows.Add(grid.RowDefinitions[i]);
            }

            for (int i = 0; i < grid.ColumnDefinitions.Count; i++)
            {
                GridColumns.Add(grid.ColumnDefinitions[i]);
            }
        }

        /// <summary>The rows of the selected designer grid.</summary>
        public ObservableCollection<RowDefinition> GridRows { get; } = new ObservableCollection<RowDefinition>();

        /// <summary>The columns of the selected designer grid.</summary>
        public ObservableCollection<ColumnDefinition> GridColumns { get; } = new ObservableCollection<ColumnDefinition>();

        #endregion

        #region Property sheet

        public List<FontFamily> AvailableFonts { get; set; }
        public List<StretchItem> StretchList { get; }
        public List<FieldType> ListOfFieldTypes { get; }

        /// <summary>
        /// These getters return the given default until the property is first set.
        /// </summary>
        public Visibility DataSourceVisibility { get => Get(Visibility.Collapsed); set => Set(value); }
        public Visibility FontGroupVisibility { get => Get(Visibility.Collapsed); set => Set(value); }
        public Visibility FieldVisibility { get => Get(Visibility.Collapsed); set => Set(value); }
        public Visibility PictureVisibility { get => Get(Visibility.Collapsed); set => Set(value); }
        public Visibility RectangleVisibility { get => Get(Visibility.Collapsed); set => Set(value); }

        public TextAlignment SelectedTextAlignment
        {
            get => Get(TextAlignment.Left);
            // Pushed to the elements only when the value changed and the sheet isn't being filled
            // from the selection.
            set { if (Set(value) && !UpdatingModel) _alignmentHandler.OnSelectedTextAlignmentChanged(); }
        }

        public string SelectedFontSize
        {
            get => Get(string.Empty);
            set { if (Set(value) && !UpdatingModel) _panelHandler.OnSelectedFontSizeChanged(); }
        }

        public bool SelectedFieldShowLabel
        {
            get => Get(false);
            set { if (Set(value) && !UpdatingModel) _panelHandler.SetSelectedFieldShowLabelProperty(value); }
        }

        public bool SelectedFieldReadOnly
        {
            get => Get(false);
            set { if (Set(value) && !UpdatingModel) _panelHandler.SetFieldTextBoxReadOnlyProperty(value); }
        }

        /// <summary>
        /// -1 stands for no font selected, as for a selector's SelectedIndex.
        /// </summary>
        public int SelectedFontIndex { get => Get(-1); set => Set(value); }
        /// <summary>
        /// These only store the value and raise PropertyChanged.
        /// </summary>
        public bool SelectedFontBold { get => Get(false); set => Set(value); }
        public bool SelectedFontItalic { get => Get(false); set => Set(value); }
        public bool SelectedTextCanWrap { get => Get(false); set => Set(value); }
        public string SelectedValueFieldName { get => Get(string.Empty); set => Set(value); }
        public string SelectedDisplayFieldName { get => Get(string.Empty); set => Set(value); }
        public string SelectedTableName { get => Get(string.Empty); set => Set(value); }
        public string SelectedDataSource { get => Get(string.Empty); set => Set(value); }
        public FieldType SelectedFieldType { get => Get<FieldType>(null); set => Set(value); }
        public string LabelText { get => Get(string.Empty); set => Set(value); }
        public string NoteText { get => Get(string.Empty); set => Set(value); }
        public string TabOrder { get => Get(string.Empty); set => Set(value); }
        public bool CanBeTabbed { get => Get(false); set => Set(value); }
        public bool ShowTabBorder { get => Get(false); set => Set(value); }
        public bool IsTopTabGroup { get => Get(false); set => Set(value); }
        public bool IsBottomTabGroup { get => Get(false); set => Set(value); }
        public bool IsLeftTabGroup { get => Get(false); set => Set(value); }
        public bool IsRightTabGroup { get => Get(false); set => Set(value); }
        public bool MultiStaticFieldIsExpanded { get => Get(false); set => Set(value); }
        public bool MultiStaticFieldShowExpander { get => Get(false); set => Set(value); }
        public Color BackgroundColor { get => Get(Colors.Transparent); set => Set(value); }
        public Color BorderColor { get => Get(Colors.Transparent); set => Set(value); }
        public Color TextColor { get => Get(Colors.Black); set => Set(value); }
        public StretchItem PictureStretch { get => Get<StretchItem>(null); set => Set(value); }

        #endregion

        #region Private

        /// <summary>
        /// Each button calls the alignment handler, which works on the current selection when
        /// clicked.
        /// </summary>
        private void WireAlignmentButtons(DesignSurfaceView surfaceView)
        {
            surfaceView.AlignLeft.Click += (s, e) => _alignmentHandler.AlignLeftObject();
            surfaceView.AlignTop.Click += (s, e) => _alignmentHandler.AlignTopObject();
            surfaceView.AlignBottom.Click += (s, e) => _alignmentHandler.AlignBottomObject();
            surfaceView.AlignRight.Click += (s, e) => _alignmentHandler.AlignRightObject();
            surfaceView.CenterHorizontally.Click += (s, e) => _alignmentHandler.CenterHorizontally();
            surfaceView.CenterVertically.Click += (s, e) => _alignmentHandler.CenterVertically();
            surfaceView.SameHeight.Click += (s, e) => _alignmentHandler.SameHeight();
            surfaceView.SameWidth.Click += (s, e) => _alignmentHandler.SameWidth();
            surfaceView.SameSize.Click += (s, e) => _alignmentHandler.SameSize();
            surfaceView.ToFront.Click += (s, e) => _alignmentHandler.ToFront();
            surfaceView.ToBack.Click += (s, e) => _alignmentHandler.ToBack();
        }

        private static string TextElementFontSize(DependencyObject element)
        {
            // The attached TextElement font size, read on any element, formatted with the current
            // culture.
            return System.Windows.Documents.TextElement.GetFontSize(element).ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        private T Get<T>(T defaultValue, [CallerMemberName] string name = null)
        {
            // The stored value is cast to T, so it has to have been stored with the same type.
            // CallerMemberName supplies the property's name as the key.
            return _values.TryGetValue(name, out object value) ? (T)value : defaultValue;
        }

        /// <summary>
        /// Stores the value; false when it didn't change.
        /// </summary>
        private bool Set<T>(T value, [CallerMemberName] string name = null)
        {
            // Equals handles nulls. A first Set stores and notifies even when the value equals the
            // getter's default, since the key is still absent. For example, the first
            // SelectedFieldShowLabel = false returns true.
            if (_values.TryGetValue(name, out object old) && Equals(old, value))
            {
                return false;
            }

            // Stored before notifying, so listeners reading the property see the new value.
            _values[name] = value;
            OnPropertyChanged(name);
            return true;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
