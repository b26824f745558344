using PRIVARA.Core;
using Properties = PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Depreciation
{
	/// <summary>
	/// The view model for a single <see cref="PurposeConfigurationViewModel"/>
	/// </summary>
	public class PurposeConfigurationViewModel : PhdBaseViewModel
	{
		#region Fields

		/// <summary>
		/// The name for the <see cref="PurposeLabel"/> proeprty
		/// </summary>
		public const string PurposeLabelPropertyName = "PurposeLabel";
		/// <summary>
		/// Only the label raises change notifications; id and column names are expected to be set
		/// once.
		/// </summary>
		private string _purposeLabel;
		#endregion

		#region Static Members

		/// <summary>
		/// The label for the INTANGIBLE column
		/// </summary>
		public static string IntangibleLabel { get { return Properties.UIResources.DepreciationPurposesIntangible; } }

		/// <summary>
		/// The label for the TANGIBLE column
		/// </summary>
		public static string TangibleLabel { get { return Properties.UIResources.DepreciationPurposesTangible; } }

		#endregion

		#region Properties

		/// <summary>
		/// The unique identifier for the purpose
		/// </summary>
		public int PurposeId { get; set; }

		/// <summary>
		/// The column name of this purpose
		/// </summary>
		public string IntangibleColumnName { get; set; }

		/// <summary>
		/// The column name of this purpose
		/// </summary>
		public string TangibleColumnName { get; set; }

		/// <summary>
		/// The label for the Purpose
		/// </summary>
		public string PurposeLabel
		{
			get { return _purposeLabel; }
			set
			{
				if (_purposeLabel == value) { return; }
				_purposeLabel = value;
				OnPropertyChanged(PurposeLabelPropertyName);
			}
		}

		#endregion


	}
}
