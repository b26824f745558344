/*
 * Picks the parent or child tree search template for an element by the element's name; ConvertBack
 * throws, so bindings must be one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIVARA.Controls.SearchTreeControl
{
    public class TemplateConverter : IValueConverter
    {
		//-------------------------------------------------------
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            // Non-element values yield null, which gives no template.
            if(!(value is FrameworkElement))
                return null;
			// TryFindResource searches the element's resources, its ancestors and then application
			// resources, returning null if the key is missing.
			return((value as FrameworkElement).TryFindResource((value as FrameworkElement).Name == "ParentPresenter" ? "TreeSearchControlParentTemplate" : "TreeSearchControlChildTemplate"));
		}
		//-------------------------------------------------------
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
            throw new NotImplementedException();
		}
	}
}
