/*
 * Cut-off settings control that, outside the designer, binds to the shared current-case instance
 * and captions six check boxes with a product label and its base unit under the case's unit
 * convention; Dispose drops that binding.
 */
using System;
using System.Windows;
using System.ComponentModel;
using PRIVARA.ViewModels;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Controls
{
	/// <summary>UcCutOffs.xaml 的交互逻辑</summary>
	public partial class UcCutOffs : FormBuilderClass
	{
		public UcCutOffs()
		{
			InitializeComponent();
			// In design mode it stops here, so the designer never reads the current-case instance
			// or product lookups.
			if (DesignerProperties.GetIsInDesignMode(this))
				return;
			DataContext = CurrentCaseCl.Instance;
			// Gas, water and oil rate use the rate format, while BHP, FTP and oil cut use the
			// plain one; captions are set only here.
			GasCheckBox.Content = string.Format(UIResources.CutOff_ProductRate, ProductsFunc.ProductLabel((Int32)e_Prod.Gas), 
				ProductsFunc.BaseUnitLabel(CurrentCaseCl.Instance.CorpConventionId, (Int32)e_Prod.Gas));
			WaterCheckBox.Content = string.Format(UIResources.CutOff_ProductRate, ProductsFunc.ProductLabel((Int32)e_Prod.Water),
				ProductsFunc.BaseUnitLabel(CurrentCaseCl.Instance.CorpConventionId, (Int32)e_Prod.Water));
			BhpCheckBox.Content = string.Format(UIResources.CutOff_Product, ProductsFunc.ProductLabel((Int32)e_Prod.BHP_Z),
				ProductsFunc.BaseUnitLabel(CurrentCaseCl.Instance.CorpConventionId, (Int32)e_Prod.BHP_Z));
			FtpCheckBox.Content = string.Format(UIResources.CutOff_Product, ProductsFunc.ProductLabel((Int32)e_Prod.FTP),
				ProductsFunc.BaseUnitLabel(CurrentCaseCl.Instance.CorpConventionId, (Int32)e_Prod.FTP));
			OilRateCheckBox.Content = string.Format(UIResources.CutOff_ProductRate, ProductsFunc.ProductLabel((Int32)e_Prod.Oil),
				ProductsFunc.BaseUnitLabel(CurrentCaseCl.Instance.CorpConventionId, (Int32)e_Prod.Oil));
			OilCutCheckBox.Content = string.Format(UIResources.CutOff_Product, ProductsFunc.ProductLabel((Int32)e_Prod.OilCut),
				ProductsFunc.BaseUnitLabel(CurrentCaseCl.Instance.CorpConventionId, (Int32)e_Prod.OilCut));
		}

		public override void Dispose()
		{
			// Clearing DataContext releases this control's bindings to the shared current-case
			// instance.
			DataContext = null;
		}
	}
}
