/*
 * Builds the XamDataGrid's field layouts for scenario cases from the bound SortedFields and binds
 * ItemsSource as the data source. Configure rebuilds everything: it empties the old fields,
 * detaches the data and layouts, and creates two layouts keyed "ScenarioCaseLayout". Each layout
 * has a Case Name field and up to two generated columns, followed by a delete-button field or a
 * no-delete-button field. Configure then rebinds the data. _loadingDataSource is set for the whole
 * rebuild, so property callbacks raised meanwhile return early. A second class selects a record
 * when it is right-clicked.
 */
using Infragistics.Windows.DataPresenter;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using System.Collections.ObjectModel;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.ViewModels.CaseList;
using System.Collections.Generic;
using System.Collections;
using PRIVARA.ViewModels.Reports;
using PRIVARA.ViewModels.ViewModels;

namespace PRIVARA.Behaviors.Scenarios
{
	/// <summary>
	/// Initializes a grid to view Scenario Case data
	/// </summary>
	public class CaseScenarioLayoutBehavior : Behavior<XamDataGrid>
	{
		/// <summary>
		/// Looked up in InitializeParentFieldLayout. When the resource is absent, the group field
		/// keeps its default cell presenter.
		/// </summary>
		private const string ParentCellStyleName = "ParentGroupCellValuePresenterStyle";

		public static DependencyProperty ItemsSourceProperty = DependencyProperty
			.Register("ItemsSource", typeof(ObservableCollection<ScenarioCase>), typeof(CaseScenarioLayoutBehavior), new PropertyMetadata(OnItemsSourceChanged));

		/// <summary>
		/// Does nothing until the behavior is attached to a grid.
		/// </summary>
		protected static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CaseScenarioLayoutBehavior behavior = d as CaseScenarioLayoutBehavior;
			if (behavior == null || behavior.AssociatedObject == null)
				return;
			behavior.UpdateOnItemsSourceChanged();
		}

		/// <summary>
		/// The layouts are rebuilt only when there are sorted fields and at least one item.
		/// Otherwise only the data source is rebound and the current layouts stay. Configure reads
		/// _orderedFields, which only changes when SortedFields changes, so a new ItemsSource
		/// reuses the last column order.
		/// </summary>
		private void UpdateOnItemsSourceChanged()
		{
			if (_loadingDataSource)
				return;

			if (SortedFields != null && SortedFields.Any() && ItemsSource != null && this.ItemsSource.Count > 0)
				Configure(false);
			else this.SetDataSource();
		}

		public ObservableCollection<ScenarioCase> ItemsSource
		{
			get { return (ObservableCollection<ScenarioCase>)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public static readonly DependencyProperty DeleteButtonStyleProperty = DependencyProperty
			.Register("DeleteButtonStyle", typeof(Style), typeof(CaseScenarioLayoutBehavior), new PropertyMetadata(null));

		public Style DeleteButtonStyle
		{
			get { return (Style)GetValue(DeleteButtonStyleProperty); }
			set { SetValue(DeleteButtonStyleProperty, value); }
		}

		public static readonly DependencyProperty NoDeleteButtonStyleProperty = DependencyProperty
			.Register("NoDeleteButtonStyle", typeof(Style), typeof(CaseScenarioLayoutBehavior), new PropertyMetadata(null));

		public Style NoDeleteButtonStyle
		{
			get { return (Style)GetValue(NoDeleteButtonStyleProperty); }
			set { SetValue(NoDeleteButtonStyleProperty, value); }
		}

		public static DependencyProperty SortedFieldsProperty = DependencyProperty
			.Register("SortedFields", typeof(SortFieldViewModelCollection), typeof(CaseScenarioLayoutBehavior), new PropertyMetadata(OnSortedFieldsChanged));

		/// <summary>
		/// Returns for a null or non-collection value, so clearing SortedFields leaves the current
		/// layouts and _orderedFields unchanged.
		/// </summary>
		private static void OnSortedFieldsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (!(e.NewValue is SortFieldViewModelCollection))
				return;

			CaseScenarioLayoutBehavior behavior = d as CaseScenarioLayoutBehavior;
			if (behavior == null || behavior.AssociatedObject == null)
				return;
			behavior.UpdateOnSortedFieldsChanged();
		}

		/// <summary>
		/// A copy of SortedFields sorted by Sequence, built by GenerateOrderedFields and read by
		/// GenerateCaseFieldLayout. It stays null until SortedFields changes after attachment.
		/// </summary>
		IList<SortFieldViewModel> _orderedFields;
		/// <summary>
		/// The two layouts get identical keys and columns and differ only in the style of their
		/// trailing button field.
		/// </summary>
		FieldLayout _caseFieldLayout;
		FieldLayout _caseFieldLayoutNoDelete;

		private void UpdateOnSortedFieldsChanged()
		{
			if (this._loadingDataSource)
				return;

			this.GenerateOrderedFields();

			this.Configure(false);
		}

		public SortFieldViewModelCollection SortedFields
		{
			get { return (SortFieldViewModelCollection)GetValue(SortedFieldsProperty); }
			set { SetValue(SortedFieldsProperty, value); }
		}

		public static readonly DependencyProperty GroupEditorStyleProperty = DependencyProperty
			.Register("GroupEditorStyle", typeof(Style), typeof(CaseScenarioLayoutBehavior), new PropertyMetadata(null));

		public Style GroupEditorStyle
		{
			get { return (Style)GetValue(GroupEditorStyleProperty); }
			set { SetValue(GroupEditorStyleProperty, value); }
		}

		/// <summary>
		/// Detaches the data before removing the layouts and rebinds only after the new layouts are
		/// added, so records are generated against the new fields.
		/// </summary>
		protected void Configure(bool loadData)
		{
			// Set until the end of the rebuild, so that ItemsSource or SortedFields callbacks
			// raised during it do not start a nested Configure.
			_loadingDataSource = true;

			this.CleanCaseFieldLayout();

			this.AssociatedObject.DataSource = null;
			this.AssociatedObject.FieldLayouts.Clear();

			this.InitializeLayouts();
			this.GenerateCaseFieldLayout(ref _caseFieldLayout);
			this.GenerateCaseFieldLayout(ref _caseFieldLayoutNoDelete);
			this.AddDeleteButton();
			this.AddNoDeleteButton();
			this.AssociatedObject.FieldLayouts.Add(_caseFieldLayout);
			this.AssociatedObject.FieldLayouts.Add(_caseFieldLayoutNoDelete);

			this.SetDataSource();

			_loadingDataSource = false;
		}

		private void AddDeleteButton()
		{
			// An unbound field with an empty name, fixed 25 pixels wide at the far edge. Its cell
			// content comes entirely from DeleteButtonStyle.
			Field f = new Field
			{
				BindingType = BindingType.Unbound,
				Name = string.Empty,
				Width = new FieldLength(1, FieldLengthUnitType.Auto),
				FixedLocation = FixedFieldLocation.FixedToFarEdge,
				Settings =
				{
					CellValuePresenterStyle = this.DeleteButtonStyle,
					CellMinWidth = 25,
					CellMaxWidth = 25,
					AllowResize = false,
					LabelClickAction = LabelClickAction.Nothing
				}
			};

			this._caseFieldLayout.Fields.Add(f);
		}

		private void AddNoDeleteButton()
		{
			// Same as the delete field, but it uses NoDeleteButtonStyle and goes into the second
			// layout.
			Field f = new Field
			{
				BindingType = BindingType.Unbound,
				Name = string.Empty,
				Width = new FieldLength(1, FieldLengthUnitType.Auto),
				FixedLocation = FixedFieldLocation.FixedToFarEdge,
				Settings =
				{
					CellValuePresenterStyle = this.NoDeleteButtonStyle,
					CellMinWidth = 25,
					CellMaxWidth = 25,
					AllowResize = false,
					LabelClickAction = LabelClickAction.Nothing
				}
			};

			this._caseFieldLayoutNoDelete.Fields.Add(f);
		}

		/// <summary>
		/// Adds at most two columns taken from _orderedFields. Entries labelled "Case Name" are
		/// skipped because AddCaseNameField already adds that field, and empty labels are skipped
		/// too. Because index counts only added columns, the names are always Column2 and then
		/// Column3. For example, labels "Case Name", "", "Cost", "Risk", "Time" give Column2 "Cost"
		/// and Column3 "Risk", and the loop stops before "Time".
		/// </summary>
		protected void GenerateCaseFieldLayout(ref FieldLayout fl)
		{
			if (this._orderedFields == null)
				return;

			int index = 0;
			foreach (var column in this._orderedFields)
			{
				if (index == 2)
					return;

				if (column.ColumnLabel == "Case Name" || string.IsNullOrEmpty(column.ColumnLabel))
					continue;

				var fc = fl.Fields;
				var newField = new Field
				{
					Name = $"Column{index + 2}".Trim(),
					Label = column.ColumnLabel,
					Width = new FieldLength(1, FieldLengthUnitType.Star),
					Settings =
					{
						AllowEdit = false,
						EditAsType = typeof(string),
						AllowResize = true,
						CellMinWidth = 12,
					}
				};
				fc.Add(newField);
				index++;
			}
		}

		/// <summary>
		/// If the first layout is missing, it returns before touching the second one.
		/// </summary>
		protected void CleanCaseFieldLayout()
		{
			if (this._caseFieldLayout == null || this._caseFieldLayout.Fields == null)
				return;

			this._caseFieldLayout.SortedFields.Clear();
			this._caseFieldLayout.Fields.Clear();
			if (this._caseFieldLayoutNoDelete == null || this._caseFieldLayoutNoDelete.Fields == null)
				return;
			this._caseFieldLayoutNoDelete.SortedFields.Clear();
			this._caseFieldLayoutNoDelete.Fields.Clear();
		}

		/// <summary>
		/// Fresh layout objects are created on every Configure. The previous ones were emptied by
		/// CleanCaseFieldLayout.
		/// </summary>
		protected void InitializeLayouts()
		{
			this._caseFieldLayout = new FieldLayout();
			this._caseFieldLayoutNoDelete = new FieldLayout();
			this.InitializeCaseFieldLayout(_caseFieldLayout);
			this.InitializeCaseFieldLayout(_caseFieldLayoutNoDelete);
		}

		private bool _loadingDataSource = false;

		protected void InitializeCaseFieldLayout(FieldLayout layout)
		{
			layout.Key = "ScenarioCaseLayout";
			layout.Settings.AutoGenerateFields = false;
			layout.Settings.SelectionTypeCell = Infragistics.Windows.Controls.SelectionType.None;
			layout.Settings.SelectionTypeField = Infragistics.Windows.Controls.SelectionType.None;
			// Whole records can be selected, including several at once, while single cells and
			// fields cannot.
			layout.Settings.SelectionTypeRecord = Infragistics.Windows.Controls.SelectionType.Extended;
			layout.Settings.LabelLocation = Infragistics.Windows.DataPresenter.LabelLocation.Default;
			layout.Settings.HighlightAlternateRecords = true;
			layout.Settings.AllowDelete = false;
			layout.FieldSettings.CellClickAction = Infragistics.Windows.DataPresenter.CellClickAction.SelectCell;
			layout.FieldSettings.LabelClickAction = Infragistics.Windows.DataPresenter.LabelClickAction.Nothing;
			layout.FieldSettings.AllowEdit = false;
			this.AddCaseNameField(layout);
		}

		/// <summary>
		/// Builds a group layout: a star-width group column fixed to the near edge (editable only
		/// when isEditable is true), then an auto-width column named by relationFieldName. The
		/// group cell style comes from the ParentCellStyleName resource when it is found.
		/// </summary>
		protected void InitializeParentFieldLayout(FieldLayout layout, string key, string relationFieldName, bool isEditable = false)
		{
			layout.Key = key;
			layout.Settings.SelectionTypeCell = Infragistics.Windows.Controls.SelectionType.None;
			layout.Settings.SelectionTypeField = Infragistics.Windows.Controls.SelectionType.None;
			layout.Settings.SelectionTypeRecord = Infragistics.Windows.Controls.SelectionType.None;
			layout.Settings.LabelLocation = Infragistics.Windows.DataPresenter.LabelLocation.SeparateHeader;
			layout.FieldSettings.AllowResize = false;

			var groupField = new Field
			{
				Name = ReportGroupData.ReportGroupColumnName,
				Width = new FieldLength(1, FieldLengthUnitType.Star),
				FixedLocation = FixedFieldLocation.FixedToNearEdge,
				Settings =
				{
					AllowEdit = isEditable,
					EditorStyle = this.GroupEditorStyle,
					AllowResize = true,
					CellMinWidth = 50
				}
			};

			layout.Fields.Add(groupField);

			FieldCollection fieldsCollection = layout.Fields;
			var countField = new Field
			{
				Name = relationFieldName,
				Width = FieldLength.Auto,
				Settings =
				{
					AllowResize = true,
					CellMinWidth = 12,
				}
			};

			fieldsCollection.Add(countField);

			object cellStyle = this.AssociatedObject.TryFindResource(ParentCellStyleName);
			if (cellStyle == null)
				return;

			groupField.Settings.CellValuePresenterStyle = cellStyle as Style;
		}

		protected void GenerateOrderedFields()
		{
			if (this.SortedFields == null)
				return;

			// Sorts by Sequence and then renumbers Sequence contiguously from 0 in sorted order.
			// For example, Sequences 5, 1, 9 are ordered 1, 5, 9 and renumbered 0, 1, 2.
			this._orderedFields = this.SortedFields.OrderBy(field => field.Sequence).ToList();
			int count = this._orderedFields.Count;
			for (int i = 0; i < count; i++)
			{
				this._orderedFields[i].Sequence = i;
			}
		}

		protected void SetDataSource()
		{
			// Cleared first, so assigning the same collection again still rebinds it.
			this.AssociatedObject.DataSource = null;
			if (this.ItemsSource == null)
				return;
			this.AssociatedObject.DataSource = ItemsSource;
		}

		protected void AddCaseNameField(FieldLayout layout)
		{
			// Bound to the item's "Label" member and given twice the star width of the generated
			// columns.
			var newField = new Field
			{
				Name = "Label",
				Label = "Case Name",
				Width = new FieldLength(2, FieldLengthUnitType.Star),
				Settings =
				{
					AllowResize = true,
					CellMinWidth = 100,
				}
			};

			layout.Fields.Add(newField);
		}
	}


	/// <summary>
	/// Selects the data record that has been right clicked and preserves multiple selection
	/// </summary>
	public class SelectRecordOnRightClickBehavior : Behavior<DataRecordPresenter>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			// The handler only sets IsSelected on the clicked record and does not itself clear
			// other records' selection.
			this.AssociatedObject.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(AssociatedObject_MouseRightButtonDown);
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			// A new delegate for the same method and instance compares equal to the one added, so
			// the handler is removed.
			this.AssociatedObject.MouseRightButtonDown -= new System.Windows.Input.MouseButtonEventHandler(AssociatedObject_MouseRightButtonDown);
		}

		private void AssociatedObject_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			(sender as DataRecordPresenter).Record.IsSelected = true;
		}
	}
}
