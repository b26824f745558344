/*
 * Binds a form control to the shared current case and marks it with the HasReserves qualifier
 * type. No event is registered here, so Dispose has only the DataContext to release.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
	/// <summary>
	/// Default style for base year forecast - $caserszcategory identifier autofilled                                                                                                     //$Caserszcategory01, $Caserszcategory02, $Caserszcategory03, $Caserszcategory04
	/// </summary>
	public partial class UcCaseRsvClass : FormBuilderClass, IPhdComponent
	{
		#region Construction and Destruction
		public UcCaseRsvClass()
		{
			InitializeComponent();

			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			DataContext = CurrentCaseCl.Instance;
			// The value is the int form of the enum, set through FiscalFormEx's QualifierTypeId
			// property.
			SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)CorpQualifierTypeEnum.HasReserves);
		}

		public override void Dispose()
		{
			DataContext = null;
		}
		#endregion //Construction and Destruction
	}
}
