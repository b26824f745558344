/*
 * Builds the column layout of a XamDataGrid from the DataTable behind a DataView whenever the
 * grid's data source changes, and reacts to edits of the project-start link column. Each column
 * becomes a field whose settings, editor style and enable bindings are chosen by its trimmed,
 * upper-cased name, and a fixed delete column follows. Two lazily built bindings pass row data to
 * converters found as resources on the grid, which decide whether the date, offset and link
 * editors are enabled. When a link value changes, the current case's link state goes to
 * ProjectsViewModel and the enabled state of the row's date and offset editors is re-read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Data;
using PRIVARA.ViewModels;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Helpers;
using System.Windows.Interactivity;
using PRIVARA.Common;

namespace PRIVARA.Behaviors
{
    public class ProjectCasesLayoutAssignmentBehavior : Behavior<XamDataGrid>
    {
        /// <summary>
        /// Resource key looked up on the grid for the Case Name cell presenter style.
        /// </summary>
        const string CaseNameCellStyleName = "CaseNameCellValuePresenterStyle";
        /// <summary>
        /// Optional cell style for the delete column; while it is null, the grid's default
        /// presenter is kept.
        /// </summary>
        public static readonly DependencyProperty DeleteCellStyleProperty = DependencyProperty.Register("DeleteCellStyle", typeof(Style), typeof(ProjectCasesLayoutAssignmentBehavior), new PropertyMetadata(null));
        public Style DeleteCellStyle
        {
            get { return (Style)GetValue(DeleteCellStyleProperty); }
            set { SetValue(DeleteCellStyleProperty, value); }
        }


        public static readonly DependencyProperty DeleteLabelStyleProperty = DependencyProperty.Register("DeleteLabelStyle", typeof(Style), typeof(ProjectCasesLayoutAssignmentBehavior), new PropertyMetadata(null));
        public Style DeleteLabelStyle
        {
            get { return (Style)GetValue(DeleteLabelStyleProperty); }
            set { SetValue(DeleteLabelStyleProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataValueChanged += AssociatedObject_DataValueChanged;
            AssociatedObject.DataSourceChanged += AssociatedObject_DataSourceChanged;
        }

        private void AssociatedObject_DataSourceChanged(object sender, RoutedPropertyChangedEventArgs<IEnumerable> e)
        {
            // A null source is ignored and the previous fields stay in place; a source that is not
            // a DataView is ignored as well.
            if(e.NewValue != null)
            {
                var table = e.NewValue as DataView;
                if (table == null) return;
                var judgementGrid = sender as XamDataGrid;
                if (judgementGrid == null) return;
                // A layout with extended record selection and no cell or field selection is
                // created only when the grid has none; after that, the first existing layout is
                // reused and refilled on each source change.
                if (judgementGrid.FieldLayouts.Count <= 0)
                {
                    judgementGrid.FieldLayouts.Add(new FieldLayout
                    {
                        Settings =
                        {
                            SelectionTypeCell = Infragistics.Windows.Controls.SelectionType.None,
                            SelectionTypeRecord = Infragistics.Windows.Controls.SelectionType.Extended,
                            SelectionTypeField = Infragistics.Windows.Controls.SelectionType.None,
                            LabelLocation = LabelLocation.Default,
                            HighlightAlternateRecords = true,

                        },
                        FieldSettings = { CellClickAction = CellClickAction.SelectCell }
                    });
                }
                GenerateCaseFieldLayout(table.Table, judgementGrid.FieldLayouts[0]);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DataValueChanged -= AssociatedObject_DataValueChanged;
            AssociatedObject.DataSourceChanged -= AssociatedObject_DataSourceChanged;
        }


        /// <summary>
        /// Cached binding, built on the first read after attach. If the
        /// ProjectCaseLinkedRowConverter resource is missing, it returns null and tries again on
        /// the next read. Its path DataItem is resolved against the editor's DataContext, and the
        /// converter output sets IsEnabled of the date and offset editors.
        /// </summary>
        private Binding isLinkedSetterBinding;
        public Binding IsLinkedSetterBinding
        {
            get
            {
                if (isLinkedSetterBinding == null
                    && AssociatedObject != null)
                {
                    IValueConverter _converter = AssociatedObject.TryFindResource("ProjectCaseLinkedRowConverter") as IValueConverter;
                    if (_converter == null) return null;
                    isLinkedSetterBinding = new Binding
                    {
                        Path = new PropertyPath("DataItem"),
                        Converter = _converter
                    };
                }

                return isLinkedSetterBinding;
            }
        }

        private Binding isRecompletionSetterBinding;
        /// <summary>
        /// Same lazy pattern, using ProjectCaseRecompletionRowConverter; it is used only to enable
        /// the link check editor.
        /// </summary>
        public Binding IsRecompletionSetterBinding
        {
            get
            {
                if (isRecompletionSetterBinding == null
                    && AssociatedObject != null)
                {
                    IValueConverter _converter = AssociatedObject.TryFindResource("ProjectCaseRecompletionRowConverter") as IValueConverter;
                    if (_converter == null) return null;
                    isRecompletionSetterBinding = new Binding
                    {
                        Path = new PropertyPath("DataItem"),
                        Converter = _converter
                    };
                }

                return isRecompletionSetterBinding;
            }
        }

        private void GenerateCaseFieldLayout(DataTable pTable, FieldLayout retLayout)
        {
            // Fields are cleared before the null check, so a DataView with no table leaves the
            // layout empty, without even the delete column.
            retLayout.Fields.Clear();
            if (pTable == null) return;
            foreach (DataColumn tableColumn in pTable.Columns)
            {
                // Example: a column named ' Linked_to_Project_Start ' gets name
                // Linked_to_Project_Start, label 'Linked to Project Start' and switch key
                // LINKED_TO_PROJECT_START, whose case then overrides the label. Matching uses the
                // upper-cased name, so 'Case Name' hits CASE NAME.
                Field tempField = new Field
                {
                    Name = tableColumn.ColumnName.Trim(),
                    Label = tableColumn.ColumnName.Trim().Replace("_", " ")
                };
                switch (tableColumn.ColumnName.Trim().ToUpper())
                {
                    case "PROJECTID":
                    case "CASEID":
                    case "STATUS":
                        // Id and status columns are read-only and are edited as strings.
                        tempField.Settings = new FieldSettings
                        {
                            EditAsType = typeof(string),
                            CellMinWidth = 100,
                            CellMaxWidth = 0,
                            AllowEdit = false,

                        };
                        break;

                    case "CASE NAME":
                        tempField.Settings = new FieldSettings()
                        {
                            CellMinWidth = 100,
                            AllowEdit = false,
                            CellClickAction = CellClickAction.SelectCell,
                        };
                        var cellPresenterStyle = AssociatedObject.TryFindResource(CaseNameCellStyleName);
                        // When the style resource is not found, the method returns at once, so
                        // this column, every later column and the delete column are not added to
                        // the layout.
                        if (cellPresenterStyle is null) return;
                        tempField.Settings.CellValuePresenterStyle = cellPresenterStyle as Style;
                        break;

                    case "CASE ECO START":
                        tempField.Settings = new FieldSettings()
                        {
                            CellMinWidth = 92,
                            CellMaxWidth = 92,
                            AllowResize = false,
                            DataItemUpdateTrigger = DataItemUpdateTrigger.OnCellValueChange,
                            DataValueChangedNotificationsActive = true
                           
                        };
                        if(tempField.EditorStyle is null)
                        {
                            // Set editor style to not allow input if appropriate
                            Style dateValidEditStyle = new Style();

                            // BasedOn takes the implicit XamDateTimeEditor style if one is in
                            // scope, so the default editor look is kept and only the constraint
                            // and enable setters are added.
                            dateValidEditStyle.BasedOn =
                                AssociatedObject.TryFindResource(typeof(XamDateTimeEditor)) as Style;

                            var validDateConstraint = new ValueConstraint()
                            {
                                MinExclusive = CurrentUserClass.DefaultDate // Date has to be later than
                            };

                            Setter validDateSetter = new Setter(ValueEditor.ValueConstraintProperty, validDateConstraint);
                            dateValidEditStyle.Setters.Add(validDateSetter);

                            // Add Enabled Setter
                            dateValidEditStyle.Setters.Add(new Setter(UIElement.IsEnabledProperty, IsLinkedSetterBinding));

                            dateValidEditStyle.TargetType = typeof(XamDateTimeEditor);
                            tempField.EditorStyle = dateValidEditStyle;

                            // AllowEdit of the whole column follows
                            // ProjectsViewModel.Instance.SelectedCaseIsLinked, while the IsEnabled
                            // setter above is evaluated per editor through the converter.
                            var allowEditBinding = new Binding();
                            allowEditBinding.Source = ProjectsViewModel.Instance;
                            allowEditBinding.Path = new PropertyPath("SelectedCaseIsLinked");
                            BindingOperations.SetBinding(tempField, Field.AllowEditProperty, allowEditBinding);
                        }
                        break;

                    case "OFFSET FROM PROJECT DATE":
                        tempField.Settings = new FieldSettings()
                        {
                            CellMinWidth = 125,
                            CellMaxWidth = 125,
                            AllowResize = false,
                            DataItemUpdateTrigger = DataItemUpdateTrigger.OnCellValueChange,
                            DataValueChangedNotificationsActive = true
                        };
                        // Set editor style to not allow input if appropriate
                        if (tempField.EditorStyle is null)
                        {
                            Style positiveIntEditStyle = new Style();

                            positiveIntEditStyle.BasedOn =
                                AssociatedObject.TryFindResource(typeof(XamNumericEditor)) as Style;

                            // MinInclusive 0 accepts 0 and positive offsets and rejects negatives;
                            // for example, -3 fails validation.
                            var greaterZeroConstraint = new ValueConstraint()
                            {
                                MinInclusive = 0
                            };

                            Setter greaterZeroSetter = new Setter(ValueEditor.ValueConstraintProperty, greaterZeroConstraint);
                            positiveIntEditStyle.Setters.Add(greaterZeroSetter);
                            // Unlike the date column, no AllowEdit binding is set here, so only
                            // the converter's IsEnabled result limits input.
                            positiveIntEditStyle.Setters.Add(new Setter(UIElement.IsEnabledProperty, IsLinkedSetterBinding));

                            positiveIntEditStyle.TargetType = typeof(XamNumericEditor);
                            tempField.EditorStyle = positiveIntEditStyle;
                        }

                        break;

                    case "LINKED_TO_PROJECT_START":
                        tempField.Label = "LINK TO PROJECT START";
                        // Commit on data update, the OnCellValueChange trigger and active
                        // value-change notifications let each checkbox click reach the row and the
                        // DataValueChanged handler below.
                        tempField.Settings = new FieldSettings()
                        {
                            CellMinWidth = 132,
                            CellMaxWidth = 132,
                            AllowResize = false,
                            EditModeBehaviorOnDataUpdate = EditModeBehaviorOnDataUpdate.Commit,
                            DataItemUpdateTrigger = DataItemUpdateTrigger.OnCellValueChange,
                            DataValueChangedNotificationsActive = true
                        };
                        // Set editor style to not allow input if appropriate
                        if (tempField.EditorStyle is null)
                        {
                            Style checkEnabledStyle = new Style
                            {
                                BasedOn = AssociatedObject.TryFindResource(typeof(XamCheckEditor)) as Style,
                                TargetType = typeof(XamCheckEditor),

                            };

                            // The enabled state comes from the recompletion converter, not the
                            // linked converter used by the date and offset editors.
                            checkEnabledStyle.Setters.Add(new Setter(UIElement.IsEnabledProperty, IsRecompletionSetterBinding));
                            tempField.EditorStyle = checkEnabledStyle;
                        }
                        break;
                    default:
                        tempField.Settings = new FieldSettings { CellMinWidth = 100 };
                        break;
                }
                retLayout.Fields.Add(tempField);
            }
            // The delete field is appended after the data columns.
            retLayout.Fields.Add(CreateDeleteField());
        }

        private Field CreateDeleteField()
        {
            // Unbound and fixed to the far edge, so it carries no data and keeps its place at that
            // edge while the other fields scroll.
            var f = new Field
                    {
                        Name = "DeleteField",
                        FixedLocation = FixedFieldLocation.FixedToFarEdge,
                        Width = new FieldLength(25, FieldLengthUnitType.Pixel),
                        Tag = "HideFieldOnLock",
                        BindingType = BindingType.Unbound,
                        Settings = { AllowResize = false, LabelWidth = 0, CellMinWidth = 25 }
                    };
            if (DeleteCellStyle is not null)
            {
                f.Settings.CellValuePresenterStyle = DeleteCellStyle;
            }
            if (DeleteLabelStyle is not null)
            {
                f.Settings.LabelPresenterStyle = DeleteLabelStyle;
            }

            return f;
        }

        private void AssociatedObject_DataValueChanged(object sender, DataValueChangedEventArgs e)
        {
            // Only edits of the link column pass, compared case-insensitively through ToUpper; a
            // missing record, field or field name ends the handler.
            if (e.Record == null ||
                e.Field == null || String.IsNullOrEmpty(e.Field.Name) ||
                e.Field.Name.ToUpper() != "LINKED_TO_PROJECT_START")
                return;
            
            if(e.Record.DataItem is DataRowView rowView)
            {
                DataRow editedRow = rowView.Row;
                // When the edited row is the current case, its link value is copied to
                // ProjectsViewModel and the change is flagged. caseId must hold an int and the
                // link column a bool, or the casts throw.
                if(editedRow != null && (int)editedRow["caseId"] == CurrentCaseCl.Instance.CaseId)
                {
                    bool caseLinked = (bool)editedRow["Linked_to_Project_Start"];
                    ProjectsViewModel.Instance.CurrentCaseLinkChanged = true;
                    ProjectsViewModel.Instance.CurrentCaseIsLinked = caseLinked;
                }
            }

            // Every cell of the record is visited. A CASEID cell that matches the current case
            // sets the change flag again, whether or not the data item was a DataRowView.
            foreach (Cell c in e.Record.Cells)
            {
                if (!String.IsNullOrEmpty(c.Field.Name) && c.Field.Name.ToUpper() == "CASEID")
                {
                    if (c.Value != null && (int)c.Value == CurrentCaseCl.Instance.CaseId)
                    {
                        ProjectsViewModel.Instance.CurrentCaseLinkChanged = true;
                    }
                }
                if (!String.IsNullOrEmpty(c.Field.Name))
                {
                    if (c.Field.Name.ToUpper() != "CASE ECO START" &&
                        c.Field.Name.ToUpper() != "OFFSET FROM PROJECT DATE")
                        continue;
                    // For the date and offset cells, the IsEnabled binding on the editor is
                    // re-read so its converter sees the new link value; cells with no presenter or
                    // editor are skipped.
                    CellValuePresenter presenter = CellValuePresenter.FromCell(c);
                    if (presenter?.Editor != null)
                    {
                        //Force revalidation
                        BindingExpression b = presenter.Editor.GetBindingExpression(UIElement.IsEnabledProperty);
                        if (b is not null)
                        {
                            b.UpdateTarget();
                        }
                    }
                }
            }
        }
    }
}
