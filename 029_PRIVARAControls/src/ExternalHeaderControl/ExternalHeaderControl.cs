/*
 * Builds a column header row for an Infragistics data presenter outside the presenter itself, from
 * one of its field layouts. After the control template has been applied, Initialize clears any
 * earlier header and copies the dependency property values and template parts into a fresh
 * WorkingHeaderConfiguration. It then picks the field layout, groups its fields by fixed location
 * and chooses a layout manager for the layout's sizing mode. Finally it checks the width rules for
 * that manager and passes the configuration to the manager, which does the actual header building.
 * The configuration and manager are kept in fields until the next Initialize or Dispose clears
 * them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Controls.ExternalHeaderControl
{
    /// <summary>
    /// The template must supply a ScrollViewer, a Grid and a ContentPresenter under these names, or
    /// OnApplyTemplate throws.
    /// </summary>
    [TemplatePart(Name = HeaderScrollViewerPartName, Type = typeof(ScrollViewer))]
    [TemplatePart(Name = HeaderContentPartName, Type = typeof(Grid))]
    [TemplatePart(Name = LeftSpacerPartName, Type = typeof(ContentPresenter))]
    public class ExternalHeaderControl : Control
    {
        #region Private Var.
        private const string HeaderScrollViewerPartName = "PART_HeaderScrollViewer";

        private const string HeaderContentPartName = "PART_HeaderContent";

        private const string LeftSpacerPartName = "PART_LeftSpacer";

        private const string HeaderScrollViewerPartDoesNotExistError =
            "The ScrollViewer part is missing from the control template";

        private const string HeaderContentPartDoesNotExistError =
            "The header content part is missing from the control template";

        private const string LeftSpacerPartDoesNotExistError = "The left spacer part is missing from the control template";

        private const string NullGridError = "The DataPresenter property cannot be null";

        private const string NullFieldLayoutError = "The field layout cannot be null";

        private const string EmptyFieldLayoutsError = "The provided XamDataGrid has no field layouts";

        private const string LayoutDoesNotExistError =
            "The layout specified by the FieldLayoutKey property does not exist in the DataPresenter's FieldLayouts collection";

        private const string InvalidFieldLayoutError = "The specified field layout is invalid";

        /// <summary>
        /// Template parts found in OnApplyTemplate; they stay null until the template is applied.
        /// </summary>
        private ScrollViewer _headerScrollViewerPart;

        private Grid _headerContentPart;

        private ContentPresenter _leftSpacerPart;

        /// <summary>
        /// Chosen anew on each Initialize by GetLayoutManager; ValidateLayout and GetVariableField
        /// test its concrete type, so it must be set before they run.
        /// </summary>
        private HeaderLayoutManager _workingLayoutManager;

        private WorkingHeaderConfiguration _workingConfiguration;

        /// <summary>
        /// Set once the template has been applied; until then Initialize does nothing.
        /// </summary>
        private bool _templateApplied;
        #endregion

        #region Public Properties

        /// <summary>
        /// None of these properties has a change callback, so their values are read only when
        /// Initialize runs. A later change shows in the header only after Initialize is called
        /// again.
        /// </summary>
        public static readonly DependencyProperty DataPresenterProperty = DependencyProperty.Register(
            "DataPresenter", typeof(DataPresenterBase), typeof(ExternalHeaderControl), new PropertyMetadata(null));

        public DataPresenterBase DataPresenter
        {
            get { return (DataPresenterBase) GetValue(DataPresenterProperty); }
            set { SetValue(DataPresenterProperty, value); }
        }

        /// <summary>
        /// Matched against the string form of each field layout's Key; null or whitespace selects
        /// the first layout.
        /// </summary>
        public static readonly DependencyProperty FieldLayoutKeyProperty =
            DependencyProperty.Register(
                "FieldLayoutKey", typeof(string), typeof(ExternalHeaderControl), new PropertyMetadata(null));

        public string FieldLayoutKey
        {
            get { return (string) GetValue(FieldLayoutKeyProperty); }
            set { SetValue(FieldLayoutKeyProperty, value); }
        }

        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(
            "HeaderTemplate", typeof(DataTemplate), typeof(ExternalHeaderControl), new PropertyMetadata(null));

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate) GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public static readonly DependencyProperty FixedFieldSplitterTemplateProperty = DependencyProperty.Register(
            "FixedFieldSplitterTemplate", typeof(DataTemplate), typeof(ExternalHeaderControl), new PropertyMetadata(null));

        public DataTemplate FixedFieldSplitterTemplate
        {
            get { return (DataTemplate) GetValue(FixedFieldSplitterTemplateProperty); }
            set { SetValue(FixedFieldSplitterTemplateProperty, value); }
        }

        public static readonly DependencyProperty LeftSpacerTemplateProperty = DependencyProperty.Register(
            "LeftSpacerTemplate", typeof(DataTemplate), typeof(ExternalHeaderControl), new PropertyMetadata(null));

        public DataTemplate LeftSpacerTemplate
        {
            get { return (DataTemplate) GetValue(LeftSpacerTemplateProperty); }
            set { SetValue(LeftSpacerTemplateProperty, value); }
        }

        /// <summary>
        /// The numeric properties default to 0.0 and are passed on to the layout manager unchanged.
        /// </summary>
        public static readonly DependencyProperty LeftIndentationProperty = DependencyProperty.Register(
            "LeftIndentation", typeof(double), typeof(ExternalHeaderControl), new PropertyMetadata(0.0));

        public double LeftIndentation
        {
            get { return (double) GetValue(LeftIndentationProperty); }
            set { SetValue(LeftIndentationProperty, value); }
        }

        public static readonly DependencyProperty FixedFieldSplitterWidthProperty = DependencyProperty.Register(
            "FixedFieldSplitterWidth", typeof(double), typeof(ExternalHeaderControl), new PropertyMetadata(0.0));

        public double FixedFieldSplitterWidth
        {
            get { return (double) GetValue(FixedFieldSplitterWidthProperty); }
            set { SetValue(FixedFieldSplitterWidthProperty, value); }
        }

        public static readonly DependencyProperty MinimumHeaderWidthProperty = DependencyProperty.Register(
            "MinimumHeaderWidth", typeof(double), typeof(ExternalHeaderControl), new PropertyMetadata(0.0));

        public double MinimumHeaderWidth
        {
            get { return (double) GetValue(MinimumHeaderWidthProperty); }
            set { SetValue(MinimumHeaderWidthProperty, value); }
        }

        public static readonly DependencyProperty ResizeHandleWidthProperty =
            DependencyProperty.Register(
                "ResizeHandleWidth", typeof(double), typeof(ExternalHeaderControl), new PropertyMetadata(0.0));

        public double ResizeHandleWidth
        {
            get { return (double) GetValue(ResizeHandleWidthProperty); }
            set { SetValue(ResizeHandleWidthProperty, value); }
        }
        #endregion

        #region Constructor

        static ExternalHeaderControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExternalHeaderControl),
                new FrameworkPropertyMetadata(typeof(ExternalHeaderControl)));
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The order matters: the old header goes first, then SetWorkingConfiguration chooses the
        /// layout manager that ValidateLayout depends on, and the manager is initialized only after
        /// validation passes. Any failed check throws InvalidOperationException.
        /// </summary>
        public void Initialize()
        {
            if (!_templateApplied) return;
            ClearContent();
            SetWorkingConfiguration();
            ValidateLayout(_workingConfiguration);
            _workingLayoutManager.Initialize(_workingConfiguration);
        }

        /// <summary>
        /// Removes the generated header and releases the layout manager through ClearContent; the
        /// template parts are kept, so Initialize can be called again afterwards.
        /// </summary>
        public void Dispose()
        {
            ClearContent();
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// The flag is set before the parts are looked up, so Initialize is enabled even when a
        /// lookup below throws.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _templateApplied = true;
            _headerScrollViewerPart = Template.FindName(HeaderScrollViewerPartName, this) as ScrollViewer;
            if (_headerScrollViewerPart == null) throw new InvalidOperationException(HeaderScrollViewerPartDoesNotExistError);
            _headerContentPart = Template.FindName(HeaderContentPartName, this) as Grid;
            if (_headerContentPart == null) throw new InvalidOperationException(HeaderContentPartDoesNotExistError);
            _leftSpacerPart = Template.FindName(LeftSpacerPartName, this) as ContentPresenter;
            if (_leftSpacerPart == null) throw new InvalidOperationException(LeftSpacerPartDoesNotExistError);
        }

        /// <summary>
        /// Enforces width rules on the chosen layout: it must have fields, and at most one field
        /// may have a star width, no greater than 1*. Under ExtendedLayoutManager that star field
        /// must also be LastField. Each other field must have either no width or an absolute one,
        /// except LastField under ExtendedLayoutManager. For example, fields of 100, 1* and no
        /// width pass, while 100, 1* and Auto fail because Auto is neither star nor absolute. A
        /// layout with no star field passes after the first two checks.
        /// </summary>
        private void ValidateLayout(WorkingHeaderConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            var fieldLayout = configuration.FieldLayout;
            if (fieldLayout == null) throw new InvalidOperationException(NullFieldLayoutError);
            if (fieldLayout.Fields.Count == 0) throw new InvalidOperationException(InvalidFieldLayoutError);
            var starFields = fieldLayout.Fields.Where(field => field.Width != null && field.Width.Value.IsStar).ToList();
            if (starFields.Count == 0) return;
            if (starFields.Count > 1) throw new InvalidOperationException(InvalidFieldLayoutError);
            var starField = starFields[0];
            if (starField.Width != null)
            {
                // Width.Value.Value is the star factor, so 0.5* and 1* pass but 2* throws.
                if (starField.Width.Value.Value > 1) throw new InvalidOperationException(InvalidFieldLayoutError);
            }
            if (_workingLayoutManager is ExtendedLayoutManager && !Equals(configuration.LastField, starField)) throw new InvalidOperationException(InvalidFieldLayoutError);
            if (fieldLayout.Fields.Any(field => !Equals(field, starField) && !(_workingLayoutManager is ExtendedLayoutManager && Equals(field, configuration.LastField)) && field.Width != null && !field.Width.Value.IsAbsolute)) throw new InvalidOperationException(InvalidFieldLayoutError);
        }

        /// <summary>
        /// Empties the header grid's children and columns, then drops the configuration and
        /// disposes the layout manager. If the grid has no column definitions, it returns before
        /// the configuration and manager are touched.
        /// </summary>
        private void ClearContent()
        {
            if (_headerContentPart == null) return;
            if (_headerContentPart.Children == null) return;
            _headerContentPart.Children.Clear();
            if (_headerContentPart.ColumnDefinitions.Count <= 0) return;
            _headerContentPart.ColumnDefinitions.Clear();
            _workingConfiguration = null;
            if (_workingLayoutManager == null) return;
            _workingLayoutManager.Dispose();
            _workingLayoutManager = null;
        }

        /// <summary>
        /// Copies the current property values and template parts into a new configuration object,
        /// then resolves the field layout and derived field sets. The data presenter must be set
        /// and must have at least one field layout, or this throws.
        /// </summary>
        private void SetWorkingConfiguration()
        {
            _workingConfiguration = new WorkingHeaderConfiguration
            {
                HeaderContentGrid = _headerContentPart,
                HeaderScrollViewer = _headerScrollViewerPart,
                LeftSpacer = _leftSpacerPart,
                DataPresenter = DataPresenter,
                LeftIndentation = LeftIndentation,
                FixedFieldSplitterWidth = FixedFieldSplitterWidth,
                FixedFieldSplitterTemplate = FixedFieldSplitterTemplate,
                HeaderTemplate = HeaderTemplate,
                MinimumHeaderWidth = MinimumHeaderWidth,
                ResizeHandleWidth = ResizeHandleWidth
            };
            var layoutKey = FieldLayoutKey;
            if (_workingConfiguration.DataPresenter == null) throw new InvalidOperationException(NullGridError);
            if (_workingConfiguration.DataPresenter.FieldLayouts == null ||
                _workingConfiguration.DataPresenter.FieldLayouts.Count == 0) throw new InvalidOperationException(EmptyFieldLayoutsError);
            // With a key, the first layout whose Key.ToString() equals it wins; layouts with a
            // null key never match. No match leaves null, which the next check turns into an
            // exception.
            _workingConfiguration.FieldLayout = string.IsNullOrWhiteSpace(FieldLayoutKey)
                ? _workingConfiguration.DataPresenter.FieldLayouts[0]
                : _workingConfiguration.DataPresenter.FieldLayouts.FirstOrDefault(layout => layout.Key != null && layout.Key.ToString() == layoutKey);
            if (_workingConfiguration.FieldLayout == null) throw new InvalidOperationException(LayoutDoesNotExistError);
            // The manager is picked here, before the field lists are built, because
            // GetVariableField below checks its type.
            _workingLayoutManager = GetLayoutManager(_workingConfiguration.FieldLayout);
            // Each list keeps the fields' order in the layout's Fields collection. Every field
            // falls into exactly one of the three lists by its FixedLocation.
            _workingConfiguration.OrderedFixedNearFields = _workingConfiguration.FieldLayout.Fields.Where(
                field => field.FixedLocation == FixedFieldLocation.FixedNear).ToList();
            _workingConfiguration.OrderedScrollableFields = _workingConfiguration.FieldLayout.Fields.Where(
                field => field.FixedLocation == FixedFieldLocation.Scrollable).ToList();
            _workingConfiguration.OrderedFixedFarFields = _workingConfiguration.FieldLayout.Fields.Where(
                field => field.FixedLocation == FixedFieldLocation.FixedFar).ToList();
            // The rightmost header is the last fixed-far field when there are any, otherwise the
            // last scrollable one. Fixed-near fields are never chosen.
            _workingConfiguration.LastField = _workingConfiguration.OrderedFixedFarFields.Any()
                ? _workingConfiguration.OrderedFixedFarFields.Last()
                : _workingConfiguration.OrderedScrollableFields.Last();
            _workingConfiguration.VariableField = GetVariableField(_workingConfiguration);
        }

        /// <summary>
        /// Returns the field whose width absorbs leftover space. The first star-width field is
        /// returned if there is one. Otherwise LastField is returned under ExtendedLayoutManager,
        /// and null under the other managers.
        /// </summary>
        private Field GetVariableField(WorkingHeaderConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (configuration.FieldLayout == null) throw new InvalidOperationException(NullFieldLayoutError);
            if (configuration.FieldLayout.Fields.Count == 0) return null;
            var starField = configuration.FieldLayout.Fields.FirstOrDefault(field => field.Width != null && field.Width.Value.IsStar);
            if (starField != null) return starField;
            return _workingLayoutManager is ExtendedLayoutManager ? configuration.LastField : null;
        }

        /// <summary>
        /// ExtendLastField fit mode takes priority over star widths. So a layout in that mode gets
        /// ExtendedLayoutManager even if it has a star field, and ValidateLayout then requires that
        /// star field to be the last one. Without that mode, any star field selects
        /// StarLayoutManager and all-absolute or unset widths select DefinedLayoutManager.
        /// </summary>
        private HeaderLayoutManager GetLayoutManager(FieldLayout layout)
        {
            if (layout == null) throw new ArgumentNullException("layout");
            if (LayoutIsExtendLastField(layout)) return new ExtendedLayoutManager();
            return layout.Fields.Any(field => field.Width != null && field.Width.Value.IsStar) ? new StarLayoutManager() : new DefinedLayoutManager();
        }

        /// <summary>
        /// The layout's own AutoFitMode decides, except that Default defers to the data presenter's
        /// FieldLayoutSettings. For example, layout Default with presenter ExtendLastField gives
        /// true, while layout Always gives false whatever the presenter says.
        /// </summary>
        private bool LayoutIsExtendLastField(FieldLayout layout)
        {
            if (layout == null) throw new ArgumentNullException("layout");
            return layout.Settings.AutoFitMode == AutoFitMode.ExtendLastField ||
                   (layout.Settings.AutoFitMode == AutoFitMode.Default &&
                    layout.DataPresenter.FieldLayoutSettings.AutoFitMode == AutoFitMode.ExtendLastField);
        }
        #endregion Private Methods
    }
}
