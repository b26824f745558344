namespace PRIVARA.Behaviors.Scenarios
{
    using Infragistics.Windows.Controls;
    using Infragistics.Windows.DataPresenter;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using PRIVARA.Common;
    using PRIVARA.ViewModels;
    using PRIVARA.ViewModels.CaseList;
    using PRIVARA.ViewModels.Classes;
    using PRIVARA.ViewModels.Reports;
    using PRIVARA.ViewModels.ScenarioManager;
    using BindingType = Infragistics.Windows.DataPresenter.BindingType;
    using CellClickAction = Infragistics.Windows.DataPresenter.CellClickAction;
    using LabelLocation = Infragistics.Windows.DataPresenter.LabelLocation;

    /// <summary>
    /// Keeps two parallel case layouts that differ only in the far-edge button column, so a row can
    /// show or hide the delete button by using one layout or the other.
    /// </summary>
    public class ProjectScenarioLayoutBehavior : System.Windows.Interactivity.Behavior<XamDataGrid>
    {
        private const string ParentCellStyleName = "ParentGroupCellValuePresenterStyle";
        private IList<SortFieldViewModel> _orderedFields;

        private FieldLayout _caseFieldLayout;
        private FieldLayout _caseFieldLayoutNoDelete;

        /// <summary>
        /// Set for the whole of Configure so that property changes raised while the grid is being
        /// rebuilt do not start a second, nested rebuild.
        /// </summary>
        private bool _loadingDataSource;

        public static DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(DataTable), typeof(ProjectScenarioLayoutBehavior),
                new PropertyMetadata(OnItemsSourceChanged));

        /// <summary>
        /// Item source changed event handler
        /// </summary>
        /// <param name="d">The dependency object</param>
        /// <param name="e">The event arguments</param>
        protected static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ProjectScenarioLayoutBehavior behavior) ||
                (behavior.AssociatedObject == null))
            {
                return;
            }

            behavior.UpdateOnItemsSourceChanged();
        }

        /// <summary>
        /// Update by changing data source
        /// </summary>
        private void UpdateOnItemsSourceChanged()
        {
            // Ignored while Configure runs, because Configure ends by calling SetDataSource
            // itself.
            if (_loadingDataSource)
            {
                return;
            }

            // Columns are rebuilt only when there are sort fields and at least one row; an empty
            // or null table just rebinds the grid and keeps the current columns.
            if ((SortedFields != null) && SortedFields.Any() && (ItemsSource != null) && (ItemsSource.Rows.Count > 0))
            {
                Configure(false);
            }
            else
            {
                SetDataSource();
            }
        }

        /// <summary>
        /// Gets or sets the Items Source
        /// </summary>
        public DataTable ItemsSource
        {
            get => (DataTable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static DependencyProperty ActiveCaseProperty =
            DependencyProperty.Register("ActiveCase", typeof(int), typeof(ProjectScenarioLayoutBehavior),
                new PropertyMetadata(OnActiveCaseChanged));

        /// <summary>
        /// Active case changed event handler
        /// </summary>
        /// <param name="d">The dependency object</param>
        /// <param name="e">The event arguments</param>
        protected static void OnActiveCaseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ProjectScenarioLayoutBehavior behavior) ||
                (behavior.AssociatedObject == null))
            {
                return;
            }

            behavior.SetActiveCase();
        }

        /// <summary>
        /// Gets or sets the ActiveCase
        /// </summary>
        public int ActiveCase
        {
            get => (int)GetValue(ActiveCaseProperty);
            set => SetValue(ActiveCaseProperty, value);
        }

        public static readonly DependencyProperty DeleteButtonStyleProperty =
            DependencyProperty.Register("DeleteButtonStyle", typeof(Style), typeof(ProjectScenarioLayoutBehavior),
                null);

        /// <summary>
        /// Gets or sets the DeleteButtonStyle.
        /// </summary>
        public Style DeleteButtonStyle
        {
            get => (Style)GetValue(DeleteButtonStyleProperty);
            set => SetValue(DeleteButtonStyleProperty, value);
        }

        public static readonly DependencyProperty NoDeleteButtonStyleProperty =
            DependencyProperty.Register("NoDeleteButtonStyle", typeof(Style), typeof(ProjectScenarioLayoutBehavior),
                null);

        /// <summary>
        /// Gets or sets the NoDeleteButtonStyle.
        /// </summary>
        public Style NoDeleteButtonStyle
        {
            get => (Style)GetValue(NoDeleteButtonStyleProperty);
            set => SetValue(NoDeleteButtonStyleProperty, value);
        }

        /// <summary>
        /// The dependency property for sorted fields
        /// </summary>
        public static DependencyProperty SortedFieldsProperty =
            DependencyProperty.Register("SortedFields", typeof(SortFieldViewModelCollection), typeof(ProjectScenarioLayoutBehavior),
                new PropertyMetadata(OnSortedFieldsChanged));

        /// <summary>
        /// Sorted fields changed event handler
        /// </summary>
        /// <param name="d">The dependency object</param>
        /// <param name="e">The event arguments</param>
        private static void OnSortedFieldsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null or wrongly typed new value leaves the existing layouts and ordered fields
            // untouched.
            if (!(e.NewValue is SortFieldViewModelCollection))
            {
                return;
            }

            if (!(d is ProjectScenarioLayoutBehavior behavior) ||
                (behavior.AssociatedObject == null))
            {
                return;
            }

            behavior.UpdateOnSortedFieldsChanged();
        }

        /// <summary>
        /// Update by changing sorted fields
        /// </summary>
        private void UpdateOnSortedFieldsChanged()
        {
            if (_loadingDataSource)
            {
                return;
            }

            // The ordered list must be rebuilt before Configure, because GenerateCaseFieldLayout
            // reads it.
            GenerateOrderedFields();
            Configure(true);
        }

        /// <summary>
        /// Gets or sets the collection of sorted fields
        /// </summary>
        public SortFieldViewModelCollection SortedFields
        {
            get => (SortFieldViewModelCollection)GetValue(SortedFieldsProperty);
            set => SetValue(SortedFieldsProperty, value);
        }

        /// <summary>
        /// The dependency property for parent group cell field editor style
        /// </summary>
        public static readonly DependencyProperty GroupEditorStyleProperty =
            DependencyProperty.Register("GroupEditorStyle", typeof(Style), typeof(ProjectScenarioLayoutBehavior),
                null);

        /// <summary>
        /// Gets or sets the Parent Group Cell Field Editor Style.
        /// </summary>
        public Style GroupEditorStyle
        {
            get => (Style)GetValue(GroupEditorStyleProperty);
            set => SetValue(GroupEditorStyleProperty, value);
        }

        /// <summary>
        /// The configure.
        /// </summary>
        /// <param name="loadData">
        /// Flag to determine whether the layout should be loaded.
        /// </param>
        protected void Configure(bool loadData)
        {
            // The order below matters: the data source is detached and old layouts are cleared
            // before new ones are built, and the table is bound again only after both layouts are
            // in the grid.
            _loadingDataSource = true;
            CleanCaseFieldLayout();
            AssociatedObject.DataSource = null;
            AssociatedObject.FieldLayouts.Clear();

            InitializeLayouts();
            GenerateCaseFieldLayout(ref _caseFieldLayout);
            // Both layouts get the same data columns, so the two row forms stay aligned apart from
            // the button column.
            GenerateCaseFieldLayout(ref _caseFieldLayoutNoDelete);
            AddDeleteButton();
            AddNoDeleteButton();

            AssociatedObject.FieldLayouts.Add(_caseFieldLayout);
            AssociatedObject.FieldLayouts.Add(_caseFieldLayoutNoDelete);

            if (loadData)
            {
                // If ItemSource has a value at this time, it indicates that the fields are changed.
                // In this case, we need to set up the layout filed according to the new scenario data.
                if (ItemsSource != null)
                {
                    // New sort fields may name columns that the current table lacks; SetupLayout
                    // asks for the cases to be loaded again in that case.
                    SetupLayout();
                }
                else
                {
                    ScenariosFlyoutViewModel.Instance.SetActiveScenario(CurrentUser.ScenarioId);
                }
            }

            SetDataSource();
            // Reset only after SetDataSource, so the bind inside Configure cannot re-enter it.
            _loadingDataSource = false;
        }

        /// <summary>
        /// Set up the layout for new active fields
        /// </summary>
        private void SetupLayout()
        {
            if (ItemsSource == null)
            {
                return;
            }

            // Every field in the layout is checked, including Case Name and the unnamed button
            // column; one missing column is enough to start a reload, and the loop stops after the
            // first.
            foreach (var field in _caseFieldLayout.Fields)
            {
                // The data has not loaded to the scenario.
                if (ItemsSource.Columns.Cast<object>().All(column => column.ToString() != field.Name))
                {
                    if (ScenariosFlyoutViewModel.Instance.ActiveScenario != null)
                    {
                        ScenariosFlyoutViewModel.Instance.DemandLoadCases(CurrentUserClass.Instance.ProjectId,
                            ScenariosFlyoutViewModel.Instance.ActiveScenario.Id);
                    }
                    else
                    {
                        ScenariosFlyoutViewModel.Instance.SetActiveScenario(CurrentUser.ScenarioId);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Adds the delete button as an additional read-only column field
        /// </summary>
        private void AddDeleteButton()
        {
            var field = new Field
            {
                BindingType = BindingType.Unbound,
                Name = string.Empty,
                Width = new FieldLength(1d, FieldLengthUnitType.Auto),
                FixedLocation = FixedFieldLocation.FixedToFarEdge,
                Settings =
                {
                    CellValuePresenterStyle = DeleteButtonStyle,
                    CellMinWidth = 25,
                    CellMaxWidth = 25,
                    AllowResize = false,
                    LabelClickAction = LabelClickAction.Nothing
                }
            };

            _caseFieldLayout.Fields.Add(field);
        }

        private void AddNoDeleteButton()
        {
            var field = new Field
            {
                BindingType = BindingType.Unbound,
                Name = string.Empty,
                Width = new FieldLength(1d, FieldLengthUnitType.Auto),
                FixedLocation = FixedFieldLocation.FixedToFarEdge,
                Settings =
                {
                    CellValuePresenterStyle = NoDeleteButtonStyle,
                    CellMinWidth = 25,
                    CellMaxWidth = 25,
                    AllowResize = false,
                    LabelClickAction = LabelClickAction.Nothing
                }
            };

            _caseFieldLayoutNoDelete.Fields.Add(field);
        }

        /// <summary>
        /// Generates the fields for the Case Field layout
        /// </summary>
        /// <param name="fl">
        /// The field layout to update
        /// </param>
        protected void GenerateCaseFieldLayout(ref FieldLayout fl)
        {
            if (_orderedFields == null)
            {
                return;
            }

            // Add data columns
            int cnt = 0;
            foreach (SortFieldViewModel sortFieldViewModel in _orderedFields)
            {
                // Show only 2 columns (excluding case names)
                if (cnt == 2)
                {
                    break;
                }

                // Case Name is skipped because every layout already adds it, and blank labels
                // would not match a column; neither one counts toward the two.
                if (sortFieldViewModel.ColumnLabel == "Case Name" || string.IsNullOrEmpty(sortFieldViewModel.ColumnLabel))
                {
                    continue;
                }

                fl.Fields.Add(new Field
                {
                    Name = sortFieldViewModel.ColumnLabel,
                    Width = new FieldLength(1d, FieldLengthUnitType.Star),
                    Settings =
                    {
                        AllowEdit = false,
                        EditAsType = typeof(string),
                        AllowResize = true,
                        CellMinWidth = 12
                    }
                });

                cnt++;
            }
        }

        /// <summary>
        /// Clears the fields [and editors]
        /// </summary>
        protected void CleanCaseFieldLayout()
        {
            if (_caseFieldLayout?.Fields == null)
            {
                return;
            }

            _caseFieldLayout.SortedFields.Clear();
            _caseFieldLayout.Fields.Clear();

            if (_caseFieldLayoutNoDelete?.Fields == null)
            {
                return;
            }

            _caseFieldLayoutNoDelete.SortedFields.Clear();
            _caseFieldLayoutNoDelete.Fields.Clear();
        }

        /// <summary>
        /// Initializes the Field Layouts
        /// </summary>
        protected void InitializeLayouts()
        {
            _caseFieldLayout = new FieldLayout();
            _caseFieldLayoutNoDelete = new FieldLayout();

            InitializeCaseFieldLayout(_caseFieldLayout);
            InitializeCaseFieldLayout(_caseFieldLayoutNoDelete);
        }

        /// <summary>
        /// Initializes a Case Field layout
        /// </summary>
        /// <param name="layout">The field layout to initialize</param>
        protected void InitializeCaseFieldLayout(FieldLayout layout)
        {
            // Both case layouts are given the same key.
            layout.Key = "ScenarioCaseLayout";

            layout.Settings.AutoGenerateFields = false;
            layout.Settings.SelectionTypeCell = SelectionType.None;
            layout.Settings.SelectionTypeField = SelectionType.None;
            layout.Settings.SelectionTypeRecord = SelectionType.Extended;
            layout.Settings.LabelLocation = LabelLocation.Default;
            layout.Settings.HighlightAlternateRecords = true;
            layout.Settings.AllowDelete = false;
            layout.FieldSettings.CellClickAction = CellClickAction.SelectCell;
            layout.FieldSettings.LabelClickAction = LabelClickAction.Nothing;
            layout.FieldSettings.AllowEdit = false;

            AddCaseNameField(layout);
        }

        /// <summary>
        /// Initializes the Parent Field Layout
        /// </summary>
        /// <param name="layout">
        /// The layout.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="relationFieldName">
        /// The relation Field Name.
        /// </param>
        /// <param name="isEditable">
        /// The flag to set the field editable.
        /// </param>
        protected void InitializeParentFieldLayout(FieldLayout layout, string key, string relationFieldName, bool isEditable = false)
        {
            layout.Key = key;

            layout.Settings.SelectionTypeCell = SelectionType.None;
            layout.Settings.SelectionTypeField = SelectionType.None;
            layout.Settings.SelectionTypeRecord = SelectionType.None;
            layout.Settings.LabelLocation = LabelLocation.Hidden;
            layout.FieldSettings.AllowResize = false;

            // Is the parent row.
            var field = new Field
            {
                Name = ReportGroupData.ReportGroupColumnName,
                Width = new FieldLength(1d, FieldLengthUnitType.Star),
                FixedLocation = FixedFieldLocation.FixedToNearEdge,
                Settings =
                {
                    AllowEdit = isEditable,
                    EditorStyle = GroupEditorStyle,
                    AllowResize = true,
                    CellMinWidth = 50
                }
            };

            layout.Fields.Add(field);

            // Relation field.
            layout.Fields.Add(new Field
            {
                Name = relationFieldName,
                Width = FieldLength.Auto,
                Settings =
                {
                    AllowResize = true,
                    CellMinWidth = 12
                }
            });

            // Setting the field style without using the Active style.
            var applyStyleBasedOnColumnId = AssociatedObject.TryFindResource(ParentCellStyleName);
            // When the resource is missing, the parent column keeps the grid's default cell
            // presenter.
            if (applyStyleBasedOnColumnId == null)
            {
                return;
            }

            field.Settings.CellValuePresenterStyle = applyStyleBasedOnColumnId as Style;
        }

        /// <summary>
        /// Generates a valid ordered field list from the collection
        /// </summary>
        protected void GenerateOrderedFields()
        {
            if (this.SortedFields == null)
            {
                return;
            }

            // Re-sequence the fields
            _orderedFields = SortedFields.OrderBy(field => field.Sequence).ToList();
            var count = _orderedFields.Count;
            for (var i = 0; i < count; i++)
            {
                _orderedFields[i].Sequence = i;
            }
        }

        /// <summary>
        /// Sets up the grid's data source
        /// </summary>
        protected void SetDataSource()
        {
            // turn off the current grid, before it is configured
            AssociatedObject.DataSource = null;

            if (ItemsSource != null)
            {
                // Binding DefaultView means the grid follows the table's default view and its sort
                // or filter settings.
                AssociatedObject.DataSource = ItemsSource.DefaultView;
            }
        }

        /// <summary>
        /// Set All case's tag as empty, so they will not be highlighted.
        /// And set the active case's tag as active, so it will be highlighted
        /// </summary>
        protected void SetActiveCase()
        {
            // Case ids of zero or less are treated as no active case, and existing highlights are
            // left unchanged.
            if (ActiveCase <= 0)
            {
                return;
            }

            if (ItemsSource == null)
            {
                return;
            }

            var activeCase = ScenariosFlyoutViewModel.Instance.GetCase(ActiveCase);
            if (activeCase == null)
            {
                return;
            }

            // The second argument lets the grid search for the record when it is not already in
            // view, so the active case can still be highlighted and scrolled to.
            var activeRecord = AssociatedObject.GetRecordFromDataItem(activeCase, true);
            foreach (var record in AssociatedObject.Records)
            {
                if (activeRecord == record)
                {
                    continue;
                }

                // Every other record loses its "Active" tag, so only one row is highlighted at a
                // time.
                record.Tag = string.Empty;
            }

            // When the case has no record in this grid, all highlights have already been cleared
            // and no row is marked.
            if (activeRecord == null)
            {
                return;
            }

            activeRecord.Tag = "Active";
            AssociatedObject.ScrollRecordIntoView(activeRecord);
        }

        protected void AddCaseNameField(FieldLayout layout)
        {
            var field = new Field
            {
                Name = "Case Name",
                Width = new FieldLength(2d, FieldLengthUnitType.Star),
                Settings =
                {
                    AllowResize = true,
                    CellMinWidth = 100
                }
            };

            layout.Fields.Add(field);
        }
    }
}
