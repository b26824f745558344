using System;
using System.Collections;
using System.Windows.Data;
using System.Globalization;

using PRIVARA.Graphics;
using PRIVARA.Resources.Properties;

namespace PRIVARA.Graphics
{
	/// <remarks>
	/// Given a SelectionChanged event run on a ListBox <see cref="TitleLineCl"/>',
	/// this sifts out the <see cref="TitleLineCl.TokenLabel"/> as a string
	/// for making the section's label.
	/// <para />
	/// Part of the experimental conversion to adapt the <see cref="TitleEditor4.SelectedTitleLine"/>
	/// to a label (or lack of label) on the grouping label.
	/// </remarks>
	public class GraphTitleLabelConverter : IValueConverter
	{
		/// <summary>
		/// A list with exactly one item is treated like a single title line; an empty list or an
		/// unrecognized value falls into size 0.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			int size = 0;
			object titleLineLabel = null;
			if(value is IList)
			{
				IList theList = (IList)value;
				size = theList.Count;
				if(size == 1)
				{
					// Only a one-item list keeps its item; lists of two or more report a count
					// rather than a label.
					titleLineLabel = theList[0];
				}
			}
			else if(value is TitleLineCl || value is GraphTitleLinesCl)
			{
				// A bare title object counts as one selection without being wrapped in a list.
				size = 1;
				titleLineLabel = value;
			}

			switch(size)
			{
				case 0:
				{
					return UIResources.NothingSelected;
				}
				case 1:
				{
					// Product count object.  We convert just its TokenLabel.
					string toReturn;
					if(titleLineLabel is TitleLineCl)
					{
						toReturn = ((TitleLineCl)titleLineLabel).TokenLabel;
					}
					else if(titleLineLabel is GraphTitleLinesCl)
					{
						toReturn = ((GraphTitleLinesCl)titleLineLabel).TitleLabel;
					}
					else
					{
						// Reached when a one-item list holds something that is neither title type.
						toReturn = UIResources.ProductCountLabel;
					}
					return toReturn;
				}
				default:
				{
					// The count comes first, as in "3 " followed by the products label; it uses
					// the current culture rather than the culture argument.
					return String.Format("{0} {1}", size, UIResources.ProductsCountLabel);
				}
			}
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The binding is one-way; a label cannot be turned back into a selection.
			throw new NotSupportedException();
		}
	}
}
