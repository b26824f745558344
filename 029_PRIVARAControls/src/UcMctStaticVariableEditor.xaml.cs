#region Using

using System;
using System.Diagnostics.CodeAnalysis;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;

using PRIVARA.Common;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Core;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;
using PRIVARA.Common.Events;
using PRIVARA.Resources;

#endregion

namespace PRIVARA.Controls
{
	#region UcMctStaticVariableEditor Class

	/// <summary>
	/// Interaction logic for UcMctStaticVariableEditor.xaml
	/// </summary>
	[SuppressMessage("Maintainability", "CA1506:AvoidExcessiveClassCoupling",
			Justification = "")]
	public partial class UcMctStaticVariableEditor : IFormBuilderComponent
	{
		#region Protected variables

		/// <summary>
		/// Event manager used for all communication between the client and the server components
		/// </summary>
		protected localEventCl LclEvent;

		#endregion

		#region Construction and Destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="UcMctStaticVariableEditor"/> class.
		/// </summary>
		public UcMctStaticVariableEditor()
		{
			// The event manager is created before InitializeComponent, so it already exists when
			// any XAML handler runs.
			LclEvent = new localEventCl();
			InitializeComponent();
			DeleteStatVarCommand = new DelegateCommand<object>(DeleteStatVarExecuted);
		}
		#endregion

		#region Properties

		/// <summary>Gets or sets the delete stat var command. </summary>
		/// <value>The delete stat var command.</value>
		public ICommand DeleteStatVarCommand { get; set; }

		/// <summary>
		/// Gets or sets HasBeenLoaded.
		/// </summary>
		/// <value>True or False.</value>
		public bool HasBeenLoaded { get; set; }

		#endregion
		#region Methods

		/// <summary> Executed the delete stat var. </summary>
		/// <param name="param"> The parameter. </param>
		private void DeleteStatVarExecuted(object param)
		{
			// A static variable removes itself through its parent; if it has no parent nothing
			// happens.
			if (param is StaticVariableDeckCl)
			{
				StaticVariableDeckCl sv = param as StaticVariableDeckCl;
				sv?.Parent?.RemoveStaticVariable(sv);
				return;
			}

			if (param is ModelDeckSegmentEditorCl)
			{
				RemoveSegment(param as ModelDeckSegmentEditorCl);
			}
		}

		/// <summary>	Remove the  MultiSegment. </summary>
		/// <param name="s"> The selected MultiSegment Item. </param>
		private void RemoveSegment(ModelDeckSegmentEditorCl s)
		{
			// The segment is marked Removed before it leaves the collection, so the removal can
			// still be tracked after it is gone from the list.
			s.Dirty = RecordStatus.Delete;
			s.Deck.Segments.Remove(s);

			// SegmentsChanged runs inside an Increment/DecrementLoading pair, so the deck can
			// treat the change as loading rather than as a user edit. The pair must stay balanced,
			// so DecrementLoading must not be skipped.
			StaticVariableDeckCl.IncrementLoading();
			s.Deck.SegmentsChanged();
			StaticVariableDeckCl.DecrementLoading();

			// The deck is expanded again, so the remaining segments stay visible after the grid
			// refreshes.
			s.Deck.IsExpanded = true;
			CurrentCaseCl.Instance.EventMgr.Fire(EventList.StaticVariables.SegmentDeleted, this, new PhdEventArgs<string>("Static Variable SegmentDeleted", s));
		}

		#endregion
		#region Disposable

		/// <summary>
		/// Dispose method
		/// </summary>
		public void Dispose()
		{
			LclEvent.Dispose();
			DialogWindow.DetachBehaviors(StatVarList);
			DialogWindow.RemoveCustomCellValuePresenterStyles(StatVarList);
		}

		#endregion

		#region App Events & Delegates

		/// <summary>	Calls when this form is deactivated. </summary>
		[SuppressMessage("Design", "CC0091:Use static method", Justification = "<Pending>")]
		public void OnFormDeactivated()
		{
			StatVarList.ExecuteCommand(DataPresenterCommands.EndEditModeAndDiscardChanges);
		}

		#endregion

		#region Delegates
		/// <summary>	Statvarlist preview keydown. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">		Event information. </param>
		private void StatVarListPreviewKeyDown(object sender, KeyEventArgs e)
		{
			var grd = (XamDataGrid)sender;

			if (grd.ActiveCell == null)
			{
				return;
			}

			// Return commits the edit by moving to the cell below, and the StartEditMode call that
			// follows puts that cell straight into edit mode, so entries can be typed one per
			// line.
			if (e.Key == Key.Return && grd.ActiveCell.IsInEditMode)
			{
				grd.ExecuteCommand(DataPresenterCommands.CellBelow);
			}

			// Any key pressed on an active cell starts edit mode, so typing on a selected cell
			// begins editing without double-clicking.
			grd.ExecuteCommand(DataPresenterCommands.StartEditMode);

			if (e.Key == Key.F2)
			{
				// F2 is marked handled so the grid does not toggle edit mode off again after
				// StartEditMode.
				e.Handled = true;
			}


		}
		/// <summary>	Event handler. Called by StatVarList for assigning field layout to item events. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">		Event information. </param>
		private void XamGridGridAssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
		{
			var d = e.Item as StaticVariableDeckCl;
			if (d == null)
			{
				return;
			}

			// Multi-segment decks get their own field layout; every other type uses the Segments
			// layout.
			if (d.TypeOf == StaticVarTypeEnum.MultiNumeric)
			{
				e.FieldLayout = ((XamDataGrid)sender).FieldLayouts["MultiSegment"];
			}
			else
			{
				e.FieldLayout = ((XamDataGrid)sender).FieldLayouts["Segments"];
			}

			StatVarList.ExecuteCommand(DataPresenterCommands.ToggleRecordIsExpanded, e.ParentExpandableFieldRecord);
		}
		/// <summary>	Event handler. Called by StatVarList for initialize record events. </summary>
		/// <param name="sender">	Source of the event. </param>
		/// <param name="e">		Event information. </param>
		private void IdListInitializeRecord(object sender, InitializeRecordEventArgs e)
		{

			var record = e.Record as DataRecord;
			if (record == null)
			{
				return;
			}

			var data = record?.DataItem as StaticVariableDeckCl;
			if (data == null)
			{
				return;
			}

			// Records whose layout has no EditValue field, such as multi-segment decks, get no
			// typed editor.
			if (record.Cells.All(x => x.Field.Name.ToString(System.Globalization.CultureInfo.InvariantCulture) != "EditValue"))
			{
				return; //-or MULTI SEGMENT
			}

			Cell cell = record.Cells["EditValue"];
			if (cell == null)
			{
				return;
			}

			// A style already on the cell is kept, so a record initialised again does not get a
			// second editor style.
			if (cell.EditorStyle != null)
			{ //Do not want to override existing style
				return;
			}

			switch (data.TypeOf)
			{
				case StaticVarTypeEnum.SingleNumeric:
					var numStyle = new Style(
						typeof(XamNumericEditor),
						(Style)FindResource(typeof(XamNumericEditor))
					)
					{
						// The value binds to DataItem.EditValue and only writes back on lost
						// focus, so the source changes once per edit rather than on every
						// keystroke.
						Setters = {
							new Setter(
								ValueEditor.ValueProperty,
								new Binding
								{
									Path = new PropertyPath("DataItem.EditValue"),
									Mode = BindingMode.TwoWay,
									UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
								}
							),
							new Setter( XamMaskedEditor.MaskProperty , "{double:-13.8}" ),
							new Setter( XamMaskedEditor.TrimFractionalZerosProperty , true ),
							new Setter(HorizontalAlignmentProperty , HorizontalAlignment.Left)
						}
					};
					cell.EditorStyle = numStyle;
					cell.EditAsType = typeof(double);
					break;
				case StaticVarTypeEnum.Date:
					var dateStyle = new Style(
						typeof(XamDateTimeEditor),
						(Style)FindResource(typeof(XamDateTimeEditor))
					)
					{
						Setters = {
							new Setter(
								ValueEditor.ValueProperty,
								new Binding
								{
									Path = new PropertyPath("DataItem.EditValue"),
									Mode = BindingMode.TwoWay,
									UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
								}
							),
							new Setter(HorizontalAlignmentProperty , HorizontalAlignment.Left),
							new Setter(PaddingProperty, new Thickness(4, 0, 4, 0)),
							new Setter(XamMaskedEditor.MaskProperty , "mm/dd/yyyy"),
							new Setter(ValueEditor.FormatProperty , "M/d/yyyy")
					}
					};
					cell.EditorStyle = dateStyle;
					cell.EditAsType = typeof(DateTime);
					break;
				case StaticVarTypeEnum.Model:

					var txtStyle = new Style(
						typeof(XamTextEditor),
						(Style)FindResource(typeof(XamTextEditor))
					)
					{
						Setters = {
							new Setter(
								ValueEditor.ValueProperty,
								new Binding
								{
									Path = new PropertyPath("DataItem.DisplayValue"),
									Mode = BindingMode.OneWay,
									UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
								}
							),
							new Setter(HorizontalAlignmentProperty , HorizontalAlignment.Left),
							new Setter(PaddingProperty, new Thickness(4, 0, 4, 0))
						}
					};
					cell.EditorStyle = txtStyle;
					cell.EditAsType = typeof(string);
					break;
			}

			// The record's expansion state is toggled as the last step, after the editor is set
			// up, matching the toggle done when the field layout is assigned.
			StatVarList.ExecuteCommand(DataPresenterCommands.ToggleRecordIsExpanded, e.Record);
		}
		#endregion
	}

	#endregion
}
