#region Imports
using System.Linq;
using System.Windows;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Reports;
#endregion

namespace PRIVARA.Controls {
	public partial class UcCaseGroups : IDisposableComponent {
		#region constructor

		public UcCaseGroups() {
			InitializeComponent();
			DataContext = ReportViewModel.Instance;
			SetupHowItWorksAdorners();
		}
		#endregion constructor

		public void Dispose() {
			// Removes the delete-confirmation behavior by name when the panel is disposed.
			InteractionService.RemoveBehavior("DeleteGroupConfirmation");

			DataContext = null;
		}

		#region how it works adorner
		private void HiwButtonClick(object sender, RoutedEventArgs e) {
			var hiwClient = DataContext as IHowItWorks;
			if (hiwClient != null) {
				// Setting HiwVisibility to null is how the button toggles help on the shared view
				// model.
				hiwClient.HiwVisibility = null;
			}
		}

		private void SetupHowItWorksAdorners() {
		}

		#endregion //how it works adorner

		private void XamDataGridLoaded(object sender, RoutedEventArgs e) {
			var grid = (XamDataGrid)sender;
			// Selection is made only when nothing is already selected, so a selection restored
			// before load is kept. Records.Last() would throw on an empty grid, hence the count
			// check.
			if (grid != null && grid.SelectedItems.Records.Count < 1 && grid.Records.Count > 0) {
				// grab the last record, which will be system-generated, 
				// and select its last child rcord
				var lastRecord = (DataRecord)grid.Records.Last();
				// ChildRecords is empty on these records, so only ViewableChildRecords can reach
				// the nested group.
				if (lastRecord.ViewableChildRecords.Count > 0) {
					// behold, the hackiest code in PRIVARA's history!
					// because the system-generated groupby records aren't actual groupby records AT ALL--the 
					// ChildRecords is empty but the ViewableChildRecords is not--we have to actually 
					// drop down another level and access the 
					// children of the last group by record 
					var lastChildRecord = lastRecord.ViewableChildRecords.Last() as ExpandableFieldRecord;
					if (lastChildRecord != null && lastChildRecord.ChildRecords.Any()) {
						// finally, after all that, we can actually select the last data record in our 
						// system-generated group by record
						var record = lastChildRecord.ChildRecords.Last() as DataRecord;
						// The last child may not be a DataRecord, in which case nothing is
						// selected.
						if (record != null) {
							record.IsSelected = true;
						}
					}

				}
			}
		}
	}
}
