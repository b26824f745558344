using System;
using System.Globalization;
using System.Windows.Data;

namespace PRIVARA.Behaviors.CaseList
{
   /// <summary>
   /// One-way converter for showing case labels in the grid.
   /// </summary>
   public class CaseLabelConverter : IValueConverter
   {
      /// <summary>
      /// Trims the incoming case string
      /// </summary>
      /// <param name="value">The Case Type string</param>
      /// <param name="targetType">The target type</param>
      /// <param name="parameter">The converter parameter</param>
      /// <param name="culture">The culture</param>
      /// <returns>Trimmed Case Type string</returns>
      public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
      {
         // Non-string values, including null, pass through unchanged so the binding still shows
         // them.
         if( !( value is string caseType ) )
         {
            return value;
         }
         // Removes leading and trailing whitespace, for example padding stored with the label.
         return caseType.Trim();
      }

      /// <summary>
      /// Reverse conversion is not supported
      /// </summary>
      /// <param name="value">The value</param>
      /// <param name="targetType">The target type</param>
      /// <param name="parameter">The converter parameter</param>
      /// <param name="culture">The culture</param>
      /// <returns>Nothing, we don't do this here</returns>
      public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
      {
         // Bindings using this converter must be one-way; a two-way binding would throw when the
         // value is written back.
         throw new NotImplementedException( "Reverse conversion of Case Types is not allowed" );
      }
   }
}
