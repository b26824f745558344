using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels.Depreciation.Data;
using Properties = PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Depreciation
{
	/// <summary>
	/// The view model for a single <see cref="CorpInvestmentCatStruc"/>
	/// </summary>
	public class InvestmentCategoryViewModel : PhdBaseViewModel
	{
		#region Constructor
		/// <summary>
		/// The default constructor for a <see cref="InvestmentCategoryViewModel"/>. Calls the customized constructor.
		/// </summary>
		public InvestmentCategoryViewModel() : this(null)
		{
		}

		/// <summary>
		/// Customized constructor to build the view model from the passed in <param name="model"/>
		/// </summary>
		/// <param name="model">The <see cref="CorpInvestmentCatStruc"/> to build this view model around</param>
		public InvestmentCategoryViewModel(CorpInvestmentCatStruc model)
		{
			// Create a new model if required
			if (model == null)
			{
				// Get the first item in the report category and use it as initial condition
				var initialReportCategory = DepreciationViewModel.ReportCategoriesData.GetFirstReportCategory() ??
											new ReportCategoryViewModel();
				// -5 is the id given to new records here, with INSERTED status, before they are
				// saved.
				model = new CorpInvestmentCatStruc
				{
					Status = RecordStatus.Insert,
					InvestmentCatId = -5,
					ReportCategoryId = initialReportCategory.ReportCategoryId,
					ReportCategoryLabel = initialReportCategory.Label
				};
			}

			Model = model;
		}
		#endregion

		#region Properties

		/// <summary>
		/// The underlying investment category
		/// </summary>
		public CorpInvestmentCatStruc Model { get; private set; }

		/// <summary>
		/// Whether or not this investment category is in use
		/// </summary>
		public bool IsInUse
		{
			get { return DepreciationDataUtility.ConvertIntToBool(Model.InUse); }
			set
			{
				// Always raises the change but never marks the record dirty, so in-use changes
				// alone are not saved.
				Model.InUse = DepreciationDataUtility.ConvertBoolToInt(value);
				OnPropertyChanged("IsInUse");
			}
		}

		/// <summary>
		/// The id of the report category this investment category is assigned to
		/// </summary>
		public int ReportCategoryId
		{
			get { return Model.ReportCategoryId; }
			set
			{
				if (Model.ReportCategoryId == value) { return; }
				Model.ReportCategoryId = value;
				// Throws if no report category has this id.
				Model.ReportCategoryLabel = DepreciationViewModel.ReportCategoriesData.GetReportCategoryById(value).Label;
				OnPropertyChanged("ReportCategoryId");
				DepreciationDataUtility.SetDirty(this, Model);
			}
		}

		/// <summary>
		/// The label for the investment category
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
		/// Whether or not to Runs After Ecl
		/// </summary>
		public bool RunAfterEcl
		{
			get { return DepreciationDataUtility.ConvertIntToBool(Model.RunAfterEcl); }
			set
			{
				var intValue = DepreciationDataUtility.ConvertBoolToInt(value);
				if (Model.RunAfterEcl == intValue) { return; }
				Model.RunAfterEcl = intValue;
				OnPropertyChanged("RunAfterEcl");
				DepreciationDataUtility.SetDirty(this, Model);
			}
		}
		#endregion
	}
}
