/*
 * Turns a WPF binding value into the products title text: "nothing selected", one product's label,
 * or a count followed by a plural label. The value can be a list of selected items or a single
 * CorpProductCl; any other value, null included, counts as nothing selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
	public class ProductTitleLabelConverter : IValueConverter
	{
		#region Implementation of IValueConverter

		public object Convert ( object value, Type targetType, object parameter, CultureInfo culture )
		{
			var numSelected = 0;
			object item = null;

			// A list supplies the count, and its item is kept only when it holds exactly one
			// entry.
			if ( value is IList )
			{
				var selectedItems = ( IList )value;
				numSelected = selectedItems.Count;

				if ( numSelected == 1 )
				{
					item = selectedItems[0];
				}
			}
			else if ( value is CorpProductCl )
			{
				numSelected = 1;
				item = value;
			}

			switch ( numSelected )
			{
				case 0:
					return UIResources.NothingSelected;

				case 1:
					// A single item that is not a CorpProductCl, such as a one-entry list holding
					// another type, falls back to ProductCountLabel.
					return ( item is CorpProductCl ) ? (( CorpProductCl ) item).Label : UIResources.ProductCountLabel;

				default:
					// For example, three selected items give "3 " followed by ProductsCountLabel.
					return $"{numSelected} {UIResources.ProductsCountLabel}";
			}
		}

		public object ConvertBack ( object value, Type targetType, object parameter, CultureInfo culture )
		{
			// The conversion is one-way, and converting back throws.
			throw new NotImplementedException();
		}

		#endregion
	}
}
