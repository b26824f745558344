/*
 * Builds a three-level XamDataGrid layout for report groups on top of CaseLayoutBehavior. A
 * "Header" layout sits at the top, and the group layout hangs under it through the
 * "MainHeaderToBlind" field. The case layout hangs under the group layout through the group-case
 * relation field. CreateLayouts adds the two parent layouts after the base ones, and
 * CustomizeCaseLayout sets the parent links on the case layout. ConfigurationCompleted then
 * attaches SingleExpansionBehavior to the group layout. The style properties have no change
 * callbacks and are read only while fields are built, so they must be set before layouts are
 * created.
 */
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using PRIVARA.Behaviors;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.ViewModels.Reports;

namespace PRIVARA.Behaviors.Reports;

public class ReportGroupLayoutBehavior : CaseLayoutBehavior
{
	#region Fields

	/// <summary>
	/// Keys are shared by every instance; parent links between layouts depend on them, while the
	/// header branches in InitializeParentFieldLayout test the literal "Header".
	/// </summary>
	public static string AllFieldLayoutKey = "Header";
	public static string GroupFieldLayoutKey = ReportGroupData.GroupTableName;
	public static string CaseFieldLayoutKey = ReportGroupData.GroupCaseRelationName;

	public static readonly DependencyProperty EditGroupButtonStyleProperty =
	DependencyProperty.Register("EditGroupButtonStyle",
	 typeof(Style),
	 typeof(ReportGroupLayoutBehavior),
	 new PropertyMetadata(null));

	public static readonly DependencyProperty AddButtonStyleProperty =
	DependencyProperty.Register("AddButtonStyle",
	 typeof(Style),
	 typeof(ReportGroupLayoutBehavior),
	 new PropertyMetadata(null));

	public static readonly DependencyProperty DeleteGroupButtonStyleProperty =
	DependencyProperty.Register("DeleteGroupButtonStyle",
	 typeof(Style),
	 typeof(ReportGroupLayoutBehavior),
	 new PropertyMetadata(null));

	public static readonly DependencyProperty DeleteCaseButtonStyleProperty =
	DependencyProperty.Register("DeleteCaseButtonStyle",
	 typeof(Style),
	 typeof(ReportGroupLayoutBehavior),
	 new PropertyMetadata(null));

	public static readonly DependencyProperty GroupEditorStyleProperty =
	DependencyProperty.Register("GroupEditorStyle",
	 typeof(Style),
	 typeof(ReportGroupLayoutBehavior),
	 new PropertyMetadata(null));
	public static readonly DependencyProperty AllGroupEditorStyleProperty =
	DependencyProperty.Register("AllGroupEditorStyle",
	 typeof(Style),
	 typeof(ReportGroupLayoutBehavior),
	 new PropertyMetadata(null));

	public static readonly DependencyProperty CaseCountCellStyleProperty =
	DependencyProperty.Register("CaseCountCellStyle",
	 typeof(Style),
	 typeof(ReportGroupLayoutBehavior),
	 new PropertyMetadata(null));
	#endregion

	#region Public and Protected Methods
	public Style EditGroupButtonStyle
	{
		get
		{
			return (Style)GetValue(EditGroupButtonStyleProperty);
		}
		set
		{
			SetValue(EditGroupButtonStyleProperty, value);
		}
	}

	public Style AddButtonStyle
	{
		get
		{
			return (Style)GetValue(AddButtonStyleProperty);
		}
		set
		{
			SetValue(AddButtonStyleProperty, value);
		}
	}

	public Style DeleteGroupButtonStyle
	{
		get
		{
			return (Style)GetValue(DeleteGroupButtonStyleProperty);
		}
		set
		{
			SetValue(DeleteGroupButtonStyleProperty, value);
		}
	}

	public Style DeleteCaseButtonStyle
	{
		get
		{
			return (Style)GetValue(DeleteCaseButtonStyleProperty);
		}
		set
		{
			SetValue(DeleteCaseButtonStyleProperty, value);
		}
	}

	public Style GroupEditorStyle
	{
		get
		{
			return (Style)GetValue(GroupEditorStyleProperty);
		}
		set
		{
			SetValue(GroupEditorStyleProperty, value);
		}
	}

	public Style AllGroupEditorStyle
	{
		get
		{
			return (Style)GetValue(AllGroupEditorStyleProperty);
		}
		set
		{
			SetValue(AllGroupEditorStyleProperty, value);
		}
	}
	public Style CaseCountCellStyle
	{
		get
		{
			return (Style)GetValue(CaseCountCellStyleProperty);
		}
		set
		{
			SetValue(CaseCountCellStyleProperty, value);
		}
	}
	#endregion

	#region Non-Public Methods

	/// <summary>
	/// Cases allow extended record selection, unlike the single-selection group rows and
	/// unselectable header rows.
	/// </summary>
	protected override void CustomizeCaseLayout(FieldLayout caseLayout)
	{

		caseLayout.Key = CaseFieldLayoutKey;
		caseLayout.Settings.SelectionTypeCell = SelectionType.None;
		caseLayout.Settings.SelectionTypeField = SelectionType.None;
		caseLayout.Settings.SelectionTypeRecord = SelectionType.Extended;
		caseLayout.Settings.LabelLocation = LabelLocation.Default;
		caseLayout.Settings.HighlightAlternateRecords = true;

		caseLayout.FieldSettings.CellClickAction = CellClickAction.SelectCell;
		// These match GroupFieldLayoutKey and the relation field that InitializeParentFieldLayout
		// appends last to the group layout, which nests cases under groups.
		caseLayout.ParentFieldLayoutKey = ReportGroupData.GroupTableName;
		caseLayout.ParentFieldName = ReportGroupData.GroupCaseRelationName;

		// A hidden star-width filler takes the spare width, so the delete column stays at the far
		// edge.
		Field field1 = new Field()
		{
			BindingType = BindingType.Unbound,
			Width = new FieldLength(1, FieldLengthUnitType.Star),
			Visibility = Visibility.Hidden,
		};
		caseLayout.Fields.Add(field1);

		// CreateDeleteField builds a new field on every call, so the delete column is added each
		// time.
		Field? deligateField = CreateDeleteField();
		if (deligateField != null)
		{
			caseLayout.Fields.Add(deligateField);
		}
	}

	/// <summary>
	/// Base layouts come first, then header and group layouts; the group layout is also kept for
	/// ConfigurationCompleted.
	/// </summary>
	protected override IList<FieldLayout> CreateLayouts()
	{
		IList<FieldLayout>? layouts = base.CreateLayouts();

		_groupFieldLayout = new FieldLayout();

		_allFieldLayout = new FieldLayout();

		// The header's last field is "MainHeaderToBlind", which the group layout names as its
		// parent field; the group's last field is the case relation.
		InitializeParentFieldLayout(_allFieldLayout, AllFieldLayoutKey, "MainHeaderToBlind");
		InitializeParentFieldLayout(_groupFieldLayout, GroupFieldLayoutKey, ReportGroupData.GroupCaseRelationName);

		_groupFieldLayout.Settings.SelectionTypeRecord = SelectionType.Single;

		_groupFieldLayout.FieldSettings.CellClickAction = CellClickAction.SelectCell;

		_groupFieldLayout.ParentFieldLayoutKey = AllFieldLayoutKey;
		_groupFieldLayout.ParentFieldName = "MainHeaderToBlind";

		layouts.Add(_allFieldLayout);
		layouts.Add(_groupFieldLayout);

		return layouts;
	}

	/// <summary>
	/// Set in CreateLayouts; ConfigurationCompleted reads _groupFieldLayout and assumes
	/// CreateLayouts has already run.
	/// </summary>
	private FieldLayout _allFieldLayout = null;
	private FieldLayout _groupFieldLayout = null;
	protected override void ConfigurationCompleted()
	{
		base.ConfigurationCompleted();
		// Only group rows get this behavior; header and case layouts do not.
		Interaction.GetBehaviors(_groupFieldLayout)
			.Add(new SingleExpansionBehavior());
	}

	/// <summary>
	/// Fields are added in this order: pinned 250-pixel name column, star filler, then for
	/// non-header layouts an optional case-count cell and a 25-pixel edit button, then a 25-pixel
	/// add or delete button, and last the relation field. Example: the header gets 4 fields, and a
	/// group layout with CaseCountCellStyle set gets 6. isEditable defaults to false and is never
	/// passed here, so names are read-only.
	/// </summary>
	protected void InitializeParentFieldLayout(FieldLayout layout, string key, string relationFieldName, bool isEditable = false)
	{
		layout.Key = key;
		layout.Settings.SelectionTypeCell = SelectionType.None;
		layout.Settings.SelectionTypeField = SelectionType.None;
		layout.Settings.SelectionTypeRecord = SelectionType.None;
		layout.Settings.LabelLocation = LabelLocation.SeparateHeader;
		layout.FieldSettings.AllowResize = false;

		Field field1 = new Field
		{
			Name = ReportGroupData.ReportGroupColumnName,
			Width = new FieldLength(250, FieldLengthUnitType.Pixel),
			FixedLocation = FixedFieldLocation.FixedToNearEdge,
		};
		field1.Settings.AllowEdit = isEditable;

		// The header name cell and group name cells take separate editor styles, each applied only
		// if set.
		if (key == "Header")
		{
			if (AllGroupEditorStyle != null)
			{
				field1.Settings.EditorStyle = AllGroupEditorStyle;
			}
		}
		else
		{
			if (GroupEditorStyle != null)
			{
				field1.Settings.EditorStyle = GroupEditorStyle;
			}
		}

		layout.Fields.Add(field1);

		Field field4 = new Field()
		{
			BindingType = BindingType.Unbound,
			Width = new FieldLength(1, FieldLengthUnitType.Star),
		};
		layout.Fields.Add(field4);

		if (key != "Header")
		{
			// The case-count column exists only when its style is set, since an unbound field has
			// nothing else to show.
			if (CaseCountCellStyle != null)
			{
				Field field6 = new Field()
				{
					BindingType = BindingType.Unbound,
					Name = string.Empty,
					Width = new FieldLength(1, FieldLengthUnitType.Auto),
					FixedLocation = FixedFieldLocation.FixedToFarEdge,
				};

				field6.Settings.AllowEdit = false;
				field6.Settings.CellValuePresenterStyle = CaseCountCellStyle;
				layout.Fields.Add(field6);
			}

			Field field3 = new Field()
			{
				BindingType = BindingType.Unbound,
				Name = string.Empty,
				Width = new FieldLength(25, FieldLengthUnitType.Pixel),
				FixedLocation = FixedFieldLocation.FixedToFarEdge,
			};
			field3.Settings.CellMinWidth = 25;
			if (EditGroupButtonStyle != null)
			{
				field3.Settings.CellValuePresenterStyle = EditGroupButtonStyle;
			}
			layout.Fields.Add(field3);
		}

		Field field2 = new Field()
		{
			BindingType = BindingType.Unbound,
			Name = string.Empty,
			Width = new FieldLength(25, FieldLengthUnitType.Pixel),
			FixedLocation = FixedFieldLocation.FixedToFarEdge,
		};
		field2.Settings.CellMinWidth = 25;

		// The header row carries the add button and group rows carry the delete-group button.
		var buttonStyle = key == "Header" ? AddButtonStyle : DeleteGroupButtonStyle;
		ApplyCellValuePresenterStyle(field2, buttonStyle);

		layout.Fields.Add(field2);

		// Unnamed-binding field whose name is the child relation, letting the child layout's
		// ParentFieldName attach to it.
		layout.Fields.Add(new Field()
		{
			Name = relationFieldName,
		});
	}

	/// <summary>
	/// Auto width capped at 25 pixels and a zero label height keep the delete column narrow and
	/// without a visible header label.
	/// </summary>
	private Field CreateDeleteField()
	{
		Field field = new Field
		{
			BindingType = BindingType.Unbound,
			Name = "DeleteField",
			Label = string.Empty,
			FixedLocation = FixedFieldLocation.FixedToFarEdge,
			Width = new FieldLength(1, FieldLengthUnitType.Auto),
		};
		field.Settings.CellMaxWidth = 25;
		field.Settings.AllowResize = false;
		field.Settings.LabelMaxHeight = 0;
		ApplyCellValuePresenterStyle(field, DeleteCaseButtonStyle);
		return field;
	}
	#endregion
}
