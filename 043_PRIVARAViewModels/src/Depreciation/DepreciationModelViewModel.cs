using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.ViewModels.Depreciation.Data;

namespace PRIVARA.ViewModels.Depreciation
{
	/// <summary>
	/// The view model used for a single <see cref="ModelDepreciationStruc"/>
	/// </summary>
	public class DepreciationModelViewModel : PhdBaseViewModel
	{
		#region Fields
		/// <summary>
		/// The property name for the <see cref="IsExpanded"/> property
		/// </summary>
		public const string IsExpandedPropertyName = "IsExpanded";

		/// <summary>
		/// Owns the segment collection and forwards each segment's property changes to
		/// OnSegmentPropertyChanged.
		/// </summary>
		private readonly CollectionMonitor<ObservableCollection<DepreciationModelSegmentViewModel>> _segmentMonitor;
		private ObservableCollection<RecoveryPeriodViewModel> _recoveryPeriods;
		private bool _straightlineEnabled;
		private bool _rateEnabled;
		private bool _recoveryPeriodEnabled;
		private bool _isExpanded;
		#endregion

		#region Constructor
		/// <summary>
		/// The default constructor for a <see cref="DepreciationModelViewModel"/>. Calls the customized constructor.
		/// </summary>
		public DepreciationModelViewModel() : this(null)
		{
		}

		/// <summary>
		/// Customized constructor to build the view model from the passed in <param name="model"/>
		/// </summary>
		/// <param name="model">The <see cref="ModelDepreciationStruc"/> to build this view model around</param>
		public DepreciationModelViewModel(ModelDepreciationStruc model)
		{
			// Create a new model if required
			if (model == null)
			{
				// A new model starts with an empty segment list, so Model.segmentList can be
				// enumerated below without a null check.
				model = new ModelDepreciationStruc
				{
					segmentList = new phdBaseListCl<ModelDepreciationSegmentStruc>(),
					ModelsDepreciationId = -5,
					Status = Common.RecordStatus.Insert
				};
			}
			// Set the model here, then build the recovery periods
			Model = model;
			// The recovery period list is loaded before the segment monitor exists, so nothing
			// here may touch Segments yet.
			RecoveryPeriods = DepreciationViewModel.DepreciationModelsData.LoadRecoveryPeriods();
			
			// Determine if we need to turn off straight line
			UpdateStraightlineEnabled();
			// Determine if rate is enabled
			UpdateRateEnabled();

			// Set up the segment monitor
			_segmentMonitor = new CollectionMonitor<ObservableCollection<DepreciationModelSegmentViewModel>>
			{
				MonitorPropertyChanged = true
			};
			_segmentMonitor.PropertyChanged += OnSegmentPropertyChanged;
			
			// Build the segment collection
			var segments = Model.segmentList.Select(seg => new DepreciationModelSegmentViewModel(seg, this));
			// Assigning through the property hands the collection to the monitor, so factor edits
			// on these segments recompute the cumulative column.
			Segments = new ObservableCollection<DepreciationModelSegmentViewModel>(segments);

			// On Load: if there are segments, then update cumulative
			if (Segments.Any())
			{
				// Update the cumulative value for each segment
				UpdateCumulative();
			}

			// Check to see if the recovery period for this model is an option in the combo box
			AddRemoveCustomRecoveryPeriod();
			// Runs after the custom period is added, so a stored period of -1 under a method other
			// than Rate or Nonresidential is reset to 1 here.
			SyncRecoveryPeriodList();
		}
		#endregion

		#region Properties
		/// <summary>
		/// The underlying depreciation model
		/// </summary>
		public ModelDepreciationStruc Model { get; private set; }

		/// <summary>
		/// The segments in this depreciation model
		/// </summary>
		public ObservableCollection<DepreciationModelSegmentViewModel> Segments
		{
			get { return _segmentMonitor.Collection; }
			set
			{
				// Swapping the collection moves monitoring to the new instance; segments in the
				// old one stop updating the cumulative column.
				_segmentMonitor.Collection = value;
				OnPropertyChanged("Segments");
			}
		}

		/// <summary>
		/// The option for recovery periods for the combobox
		/// </summary>
		public ObservableCollection<RecoveryPeriodViewModel> RecoveryPeriods
		{
			get { return _recoveryPeriods; }
			set
			{
				_recoveryPeriods = value;
				OnPropertyChanged("RecoveryPeriods");
			}
		}

		/// <summary>
		/// Whether or not this depreciation model is in use
		/// </summary>
		public bool IsInUse
		{
			get { return Model.DoNotDelete; }
			set
			{
				if (Model.DoNotDelete == value) { return; }
				Model.DoNotDelete = value;
				// Raises "DoNotDelete" rather than "IsInUse", so a binding to IsInUse is not told
				// of the change.
				OnPropertyChanged("DoNotDelete");
			}
		}

		/// <summary>
		/// Whether or not the model is in use for depreciation purposes
		/// </summary>
		public bool IsInUseInDepreciatonPurposes { get; set; }

		/// <summary>
		/// The label for the Depreciatoin Model
		/// </summary>
		public string Label
		{
			get { return Model.Label; }
			set
			{
				if (Model.Label == value) { return; }
				Model.Label = value;
				OnPropertyChanged("Label");
				DepreciationDataUtility.SetDirty(this, Model);
			}
		}

		/// <summary>
		/// The type of depreciation
		/// </summary>
		public int DepreciationMethodId
		{
			get { return Model.ModelDepreciationMethodsId; }
			set
			{
				if (Model.ModelDepreciationMethodsId == value) { return; }
				Model.ModelDepreciationMethodsId = value;
				// Throws if the method lookup returns null for this id.
				Model.ModelDepreciationMethodsLabel = DepreciationViewModel.DepreciationModelsData.GetDepreciationMethodById(value).Value;
				OnPropertyChanged("DepreciationMethodId");

				// Update straight line, recovery period list, and increment
				UpdateStraightlineEnabled();
				// Must run after the method id is stored, because it can force the recovery period
				// to 1 when -1 is no longer allowed.
				SyncRecoveryPeriodList();

				// If it's a custom depreciation, create the list, otherwise delete it
				// Do this after we determine if straight line or not
				UpdateSegmentsForCustomTable();

				// Update Cumulative
				UpdateCumulative();

				// And rate
				UpdateRateEnabled();
				// Raised again because the two calls above may have changed the recovery period
				// without going through its setter.
				OnPropertyChanged("RecoveryPeriod");

				DepreciationDataUtility.SetDirty(this, Model);
			}
		}

		/// <summary>
		/// The Id of the Depreciation Convention
		/// </summary>
		public int ConventionId
		{
			get { return Model.Convention; }
			set
			{
				if (Model.Convention == value) { return; }
				Model.Convention = value;
				OnPropertyChanged("ConventionId");
				DepreciationDataUtility.SetDirty(this, Model);
			}
		}

		/// <summary>
		/// The Recovery Period of the model
		/// </summary>
		public int RecoveryPeriod
		{
			get { return Model.RecoveryPeriod; }
			set
			{
				if (Model.RecoveryPeriod == value) { return; }
				Model.RecoveryPeriod = value;

				// Add the new recovery period if required
				AddRemoveCustomRecoveryPeriod();
				OnPropertyChanged("RecoveryPeriod");

				// Resizes a custom table to the new period, e.g. 5 segments and a period of 8 adds
				// 3, a period of 3 removes the last 2.
				UpdateSegmentsForRecoveryPeriod();
				UpdateCumulative();

				DepreciationDataUtility.SetDirty(this, Model);
			}
		}

		/// <summary>
		/// The Rate of Depreciation for this Depreciation Model.
		/// </summary>
		public double Rate
		{
			get { return Model.AnnualPercent; }
			set
			{
				// Values closer than double.Epsilon count as equal, so only an exact repeat is
				// ignored.
				if (Math.Abs(Model.AnnualPercent - value) < double.Epsilon) { return; }
				Model.AnnualPercent = value;
				OnPropertyChanged("Rate");
				DepreciationDataUtility.SetDirty(this, Model);
				UpdateRateEnabled();
			}
		}

		/// <summary>
		/// Whether or not this Depreciation Model should convert to straight line
		/// </summary>
		public bool ConvertToStraightline
		{
			get { return Model.ConvertToStraightLine; }
			set
			{
				if (Model.ConvertToStraightLine == value) { return; }
				Model.ConvertToStraightLine = value;
				OnPropertyChanged("ConvertToStraightline");
				DepreciationDataUtility.SetDirty(this, Model);
			}
		}

		/// <summary>
		/// Whether or not straight line enabled
		/// </summary>
		public bool StraightlineEnabled
		{
			get { return _straightlineEnabled; }
			set
			{
				if (_straightlineEnabled == value) { return; }
				_straightlineEnabled = value;
				OnPropertyChanged("StraightlineEnabled");
			}
		}

		/// <summary>
		/// Whether or not rate is enabled
		/// </summary>
		public bool RateEnabled
		{
			get { return _rateEnabled; }
			set
			{
				if (_rateEnabled == value) { return; }
				_rateEnabled = value;
				OnPropertyChanged("RateEnabled");
			}
		}

		/// <summary>
		/// Whether or not recover period is enabled
		/// </summary>
		public bool RecoveryPeriodEnabled
		{
			get { return _recoveryPeriodEnabled; }
			set
			{
				if (_recoveryPeriodEnabled == value) { return; }
				_recoveryPeriodEnabled = value;
				OnPropertyChanged("RecoveryPeriodEnabled");
			}
		}

		/// <summary>
		/// Whether or not this control is expanded
		/// </summary>
		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				if (_isExpanded == value) { return; }
				_isExpanded = value;
				OnPropertyChanged(IsExpandedPropertyName);
			}
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Disposes the object
		/// </summary>
		/// <param name="native">Whether or not this is called directly from Dispose or by the gc. true if called from Dispose, else false.</param>
		protected override void Dispose(bool native)
		{
			base.Dispose(native);
			foreach (var segment in Segments)
			{
				segment.Dispose();
			}
			// Unhooked before disposal so a late segment event cannot reach this disposed model.
			_segmentMonitor.PropertyChanged -= OnSegmentPropertyChanged;
			_segmentMonitor.Dispose();
		}
		#endregion

		#region Methods

		private void OnSegmentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only factor edits change the running total; dirty flags from a segment mark this
			// model dirty as well.
			if (e.PropertyName == "Factor")
			{
				UpdateCumulative();
			}
			else if (e.PropertyName == IsDirtyPropertyName)
			{
				DepreciationDataUtility.SetDirty(this, Model);
			}
		}

		/// <summary>
		/// Add a custom recovery period to the list if required
		/// </summary>
		private void AddRemoveCustomRecoveryPeriod()
		{
			// Remove user added periods that are no longer selected
			foreach (var period in RecoveryPeriods.Where(p => p.AddedByUser && p.Id != RecoveryPeriod).ToList())
			{
				RecoveryPeriods.Remove(period);
			}

			// If there is already a corresponding item in the list, we're done
			if (RecoveryPeriods.Any(p => p.Id == RecoveryPeriod))
			{
				return;
			}

			// Create a VM for the new recovery period
			var newRecoveryPeriod = new RecoveryPeriodViewModel
			{
				Id = RecoveryPeriod,
				Label = $"{RecoveryPeriod} Years",
				IsEnabled = true,
				AddedByUser = true
			};

			// Determine what index to insert this new item at
			var insertIndex = RecoveryPeriods.Count - 1;
			// A zero period goes first; a negative period not yet listed also falls through to the
			// larger-entry search.
			if (RecoveryPeriod == 0)
			{
				// A zero period goes first
				insertIndex = 0;
			}
			else
			{
				// Assumes the list is sorted by id, so the first larger id marks the ordered
				// insertion point, e.g. 12 before 15.
				var period = RecoveryPeriods.FirstOrDefault(p => RecoveryPeriod < p.Id);
				if (period != null)
				{
					// Insert the new period before the greater period
					insertIndex = RecoveryPeriods.IndexOf(period);
				}
			}

			// Add the new period to the list
			if (insertIndex >= 0)
			{
				RecoveryPeriods.Insert(insertIndex, newRecoveryPeriod);
			}
		}

		/// <summary>
		/// Syncs the item source for recovery periods list
		/// </summary>
		private void SyncRecoveryPeriodList()
		{
			// If the Optional recovery period was selected, then find the option for -1 and enable it
			var optionalRecoveryPeriod = RecoveryPeriods.FirstOrDefault(p => p.Id == -1);
			if (optionalRecoveryPeriod != null)
			{
				// -1 is the optional period and may only be picked under the Rate method.
				optionalRecoveryPeriod.IsEnabled = (DepreciationMethodId == (int)DepreciationMethodTypes.Rate);
			}

			// Nonresidential real property does not have a recovery period
			RecoveryPeriodEnabled = DepreciationMethodId != (int)DepreciationMethodTypes.Nonresidential;

			// If this in a state is not allowed (e.g. recovery period == -1, and the method is not rate), then change to 1
			if (DepreciationMethodId != (int)DepreciationMethodTypes.Rate &&
				DepreciationMethodId != (int)DepreciationMethodTypes.Nonresidential &&
				RecoveryPeriod == -1)
			{
				// Goes through the property setter, so the segments, cumulative values and dirty
				// flag update as well.
				RecoveryPeriod = 1;
			}
		}

		/// <summary>
		/// Straight-line conversion is offered only for methods other than Custom and StraightLine.
		/// </summary>
		private void UpdateStraightlineEnabled()
		{
			StraightlineEnabled = DepreciationMethodId != (int)DepreciationMethodTypes.Custom &&
								  DepreciationMethodId != (int)DepreciationMethodTypes.StraightLine;
		}

		private void UpdateRateEnabled()
		{
			RateEnabled = DepreciationMethodId == (int) DepreciationMethodTypes.Rate;
		}

		private void UpdateSegmentsForCustomTable()
		{
			// If we're a custom method, then build a special segment list. 
			if (DepreciationMethodId == (int) DepreciationMethodTypes.Custom)
			{
				// Written to the model directly to skip the setter; the caller refreshes segments
				// and cumulative values itself.
				Model.RecoveryPeriod = 7; // go to custom period 7
				OnPropertyChanged("RecoveryPeriod");

				UpdateSegmentsForRecoveryPeriod();
				// Add more segments to the list if required
				IsExpanded = true;

				// We're done here
				return;
			}

			// Otherwise, wipe out the segment list
			DepreciationViewModel.DepreciationModelsData.DeleteAllSegmentsFromDepreciationModel(this);
			IsExpanded = false;
		}

		private void UpdateSegmentsForRecoveryPeriod()
		{
			// For Custom depreciation methods, we need to add or remove segments to/from the model to match the recovery period
			if (DepreciationMethodId != (int) DepreciationMethodTypes.Custom) { return; }
			
			// If the recovery period is greater than the number of segments, add the required number of segments
			var count = Segments.Count;
			// An empty table gets one segment per year of the recovery period.
			if (count == 0 || count < RecoveryPeriod)
			{
				var numToAdd = count == 0 ? RecoveryPeriod : RecoveryPeriod - count;
				for (var i = 0; i < numToAdd; i++)
				{
					DepreciationViewModel.DepreciationModelsData.AddSegmentToDepreciationModel(this);
				}
			}
			// If the recovery period is less than the number of segments, remove the required segments
			else
			{
				// Walks backwards so each deletion leaves the indexes still to visit unchanged;
				// stops at index RecoveryPeriod, keeping that many segments.
				for (var i = Segments.Count - 1; i >= RecoveryPeriod; i--)
				{
					var segment = Segments[i];
					DepreciationViewModel.DepreciationModelsData.DeleteSegmentFromDepreciationModel(this, segment);
				}
			}
			
		}

		/// <summary>
		/// Updates the cumulative by using the sum of the previous row and this factor
		/// </summary>
		private void UpdateCumulative()
		{
			// Running total, e.g. factors 0.2, 0.3, 0.5 give cumulatives 0.2, 0.5, 1.0; the last
			// value above 1 blocks closing.
			var cumulative = 0d;
			foreach (var segment in Segments)
			{
				segment.Cumulative = segment.Factor + cumulative;
				cumulative = segment.Cumulative;
			}
		}

		#endregion

	}
}
