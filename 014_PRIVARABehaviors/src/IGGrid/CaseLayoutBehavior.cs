/*
 * Builds one grid field layout for a DataView. It starts with a read-only "Case Name" column that
 * is pinned to the near edge and 250 pixels wide. It then adds one read-only 150-pixel text column
 * for each entry in OrderedFields. The finished layout goes to the subclass hook
 * CustomizeCaseLayout before CreateLayouts returns it. Both style properties are read while the
 * fields are created, so they must be set before CreateLayouts runs.
 */
using System.Windows;
using Infragistics.Windows.DataPresenter;
using System.Collections.Generic;
using System.Data;

namespace PRIVARA.Behaviors.IGGrid
{
	public abstract class CaseLayoutBehavior : LayoutBehaviorBase<DataView>
	{
		/// <summary>
		/// Holds the layout built by the latest CreateLayouts call; each call replaces it with a
		/// new instance.
		/// </summary>
		private FieldLayout _caseFieldLayout;

		protected CaseLayoutBehavior()
		{
		}

		#region Dependency properties

		#region CaseNameCellStyle
		public static readonly DependencyProperty CaseNameCellStyleProperty =
			DependencyProperty.Register("CaseNameCellStyle", typeof(Style), typeof(CaseLayoutBehavior),
				new PropertyMetadata(null));

		public Style CaseNameCellStyle
		{
			get { return (Style)GetValue(CaseNameCellStyleProperty); }
			set { SetValue(CaseNameCellStyleProperty, value); }
		}
		#endregion

		#region ApplyCaseNameCellStyleToAllFields
		public static readonly DependencyProperty ApplyCaseNameCellStyleToAllFieldsProperty =
			 DependencyProperty.Register("ApplyCaseNameCellStyleToAllFields", typeof(bool), typeof(CaseLayoutBehavior),
				 new PropertyMetadata(false));

		public bool ApplyCaseNameCellStyleToAllFields
		{
			get { return (bool)GetValue(ApplyCaseNameCellStyleToAllFieldsProperty); }
			set { SetValue(ApplyCaseNameCellStyleToAllFieldsProperty, value); }
		}
		#endregion



		#endregion

		protected override IList<FieldLayout> CreateLayouts()
		{
			_caseFieldLayout = CreateCaseLayout();
			CustomizeCaseLayout(_caseFieldLayout);

			// The returned list only ever contains the single case layout.
			return new List<FieldLayout> { _caseFieldLayout };
		}

		/// <summary>
		/// Receives the layout after every field has been added, so a subclass can adjust or append
		/// fields.
		/// </summary>
		protected abstract void CustomizeCaseLayout(FieldLayout caseLayout);

		private FieldLayout CreateCaseLayout()
		{
			var result = new FieldLayout();
			// Order matters: the Case Name field is added first and so comes ahead of every
			// generated column.
			InitializeCaseFieldLayout(result);
			GenerateCaseFieldLayout(result);

			return result;
		}

		private void InitializeCaseFieldLayout(FieldLayout layout)
		{
			var caseNameField = new Field
			{
				Name = "Case Name",
				Settings =
				{
					EditAsType = typeof(string),
					AllowEdit = false,
					CellMinWidth = 100.0,
				},
				Width = new FieldLength(250, FieldLengthUnitType.Pixel),
				FixedLocation = FixedFieldLocation.FixedToNearEdge
			};

			if (CaseNameCellStyle != null)
			{
				caseNameField.Settings.CellValuePresenterStyle = CaseNameCellStyle;
			}

			layout.Fields.Add(caseNameField);
		}

		private void GenerateCaseFieldLayout(FieldLayout layout)
		{
			if (OrderedFields == null)
			{
				return;
			}

			foreach (var field in OrderedFields)
			{
				// An OrderedFields entry labelled "Case Name" is skipped so the pinned column is
				// not added twice.
				if (field.ColumnLabel == "Case Name") { continue; } //Skip this

				var gridField = new Field
				{
					Name = field.ColumnLabel,
					Width = new FieldLength(150, FieldLengthUnitType.Pixel),
					Settings =
					{
						EditAsType = typeof(string),
						CellMinWidth = 100.0,
						AllowEdit = false
					}
				};

				// Other columns get the case-name style only when the flag is true and the style
				// is non-null; otherwise they keep the default cell presenter.
				if (ApplyCaseNameCellStyleToAllFields && CaseNameCellStyle != null)
				{
					gridField.Settings.CellValuePresenterStyle = CaseNameCellStyle;
				}

				layout.Fields.Add(gridField);
			}
		}
	}
}
