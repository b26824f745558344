/*
 * Adds two field layouts, looked up as resources of the XamDataGrid, to the grid and marks the
 * record that matches the bound ActiveRecord. OnAttached calls Configure, which loads and keys the
 * layouts before adding them. After attachment, each change to ActiveRecord runs SetActiveRecord,
 * which compares scenario Ids and tags every record in the grid's Records collection as either
 * "Active" or empty.
 */
using Infragistics.Windows.DataPresenter;
using System.Windows;
using System.Windows.Interactivity;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.ScenarioManager;

namespace PRIVARA.Behaviors.Scenarios
{
	public class AllScenariosLayoutBehavior : Behavior<XamDataGrid>
	{
		public static DependencyProperty ActiveRecordProperty = DependencyProperty
			.Register("ActiveRecord", typeof(object), typeof(AllScenariosLayoutBehavior), new PropertyMetadata(OnActiveRecordChanged));

		/// <summary>
		/// Changes made before the behavior is attached are ignored here, so a value bound before
		/// attachment only takes effect on the next change.
		/// </summary>
		protected static void OnActiveRecordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AllScenariosLayoutBehavior behavior = d as AllScenariosLayoutBehavior;
			if (behavior == null || behavior.AssociatedObject == null)
				return;

			behavior.SetActiveRecord();
		}

		public object ActiveRecord
		{
			get { return GetValue(ActiveRecordProperty); }
			set { SetValue(ActiveRecordProperty, value); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			this.Configure();
		}


		/// <summary>
		/// Set by InitializeLayouts and added to the grid by Configure.
		/// </summary>
		FieldLayout _scenariosParentLayout;
		FieldLayout _scenarioChildLayout;

		protected void Configure()
		{
			InitializeLayouts();
			this.AssociatedObject.FieldLayouts.Add(_scenariosParentLayout);
			this.AssociatedObject.FieldLayouts.Add(_scenarioChildLayout);
		}

		protected void InitializeLayouts()
		{
			_scenariosParentLayout = (FieldLayout)this.AssociatedObject.TryFindResource("ScenariosParent");

			// The resource name is reused as the layout's Key.
			_scenariosParentLayout.Key = "ScenariosParent";

			_scenarioChildLayout = (FieldLayout)this.AssociatedObject.TryFindResource("ScenarioChild");

			_scenarioChildLayout.Key = "ScenarioChild";
		}

		protected void SetActiveRecord()
		{
			// -1 means "no id". If ActiveRecord is not a ScenarioViewModel, no record can match
			// and every tag is cleared. For example, with an active Id of 7 and records with Ids 3
			// and 7, the second record is tagged "Active" and passed to ScrollRecordIntoView, and
			// the first is tagged with an empty string.
			int activeRecordId = -1;
			ScenarioViewModel currentRecord = this.ActiveRecord as ScenarioViewModel;
			if (currentRecord != null)
				activeRecordId = currentRecord.Id;

			foreach (Record r in this.AssociatedObject.Records)
			{
				int recordId = -1;
				DataRecord currentDataRecord = r as DataRecord;
				if (currentDataRecord != null)
				{
					ScenarioViewModel scenario = currentDataRecord.DataItem as ScenarioViewModel;
					if (scenario != null)
						recordId = scenario.Id;
				}

				if (recordId != -1 && activeRecordId != -1 && recordId == activeRecordId)
				{
					r.Tag = "Active";
					Utils.ScrollRecordIntoView(AssociatedObject, r);
				}
				else
					r.Tag = string.Empty;
			}
		}

	}
}
