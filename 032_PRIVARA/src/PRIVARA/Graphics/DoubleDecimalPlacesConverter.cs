/*
 * Formats double axis-limit values as text and parses them back. The number of decimal places is
 * looked up by reflection from a singleton whose type name is set in Source and whose property
 * name is given as the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PRIVARA.Graphics
{
  /// <summary>
  /// Converter for MinimumValue and MaximumValue properties on Axis Limits windows
  /// </summary>
  [ValueConversion(typeof(double), typeof(string))]
  public class DoubleDecimalPlacesConverter : MarkupExtension, IValueConverter
  {
    public String Source { get; set; }

    public override Object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }

    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
      if (value is double)
      {
        var doubleValue = (double)value;
        if (Math.Abs(doubleValue) < Double.Epsilon) return "0";

        //If the value is too small or too big, do not do the rounding
        if (Math.Abs(Math.Log10(Math.Abs(doubleValue))) > 7)
          return doubleValue.ToString("G8", CultureInfo.InvariantCulture);

        int places = GetPlaces(parameter as string);
        // With 2 places, 0.001 has |log10| = 3 > 2, so it prints as "0.001" in G8 instead of
        // rounding to "0". The same check sends 500 (log10 ≈ 2.7) to G8.
        if(places > 0 && Math.Abs(Math.Log10(Math.Abs(doubleValue))) > places)
          return doubleValue.ToString("G8", CultureInfo.InvariantCulture);

        // Rounded output uses the invariant culture, and ConvertBack parses with the invariant
        // culture.
        return Math.Round(doubleValue, places).ToString(CultureInfo.InvariantCulture);
      }
      return "";
    }

    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
      var outValue = 0.0;
      try
      {
        var strValue = value as String;
        if (!String.IsNullOrWhiteSpace(strValue))
        {
          // Parsing uses the invariant culture with thousands separators allowed. Text that is
          // empty or does not parse yields 0.0, and a nonzero result is rounded to the same places
          // as Convert.
          if (Double.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out outValue))
          {
            if (Math.Abs(outValue) > Double.Epsilon)
            {
              int places = GetPlaces(parameter as string);
              outValue = Math.Round(outValue, places);
            }
          }
        }
      }
      catch
      {
        outValue = 0.0;
      }
      return outValue;
    }

    /// <summary>
    /// Returns 0 whenever any step fails: no parameter or Source, a type Type.GetType cannot
    /// resolve, no public static Instance, no such property, or a value that is not an int.
    /// </summary>
    private int GetPlaces(String propertyName)
    {
      if (String.IsNullOrEmpty(propertyName) || String.IsNullOrEmpty(Source)) return 0;

      Type t = Type.GetType(Source);
      if (t == null) return 0;

      var prop = t.GetProperty("Instance", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly);
      if (prop == null) return 0;

      var val = prop.GetValue(null, null);
      if (val == null) return 0;

      var prop2 = t.GetProperty(propertyName);
      if (prop2 == null) return 0;

      var val2 = prop2.GetValue(val, null);
      if (!(val2 is int)) return 0;

      return (int) val2;
    }
  }
}
