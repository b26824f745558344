/*
 * Validates bound input as a number. Parsing is tried first with the binding's culture and then
 * with the current culture, and NumericRequired is returned if neither works.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace PRIVARA.Graphics
{
    using PRIVARA.Graphics.Properties;

  public class NumericRule : ValidationRule
  {

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      // A value that is not a string becomes null here and so fails as empty.
      var val = value as string;
      //Make sure user typed in something
      if (string.IsNullOrEmpty(val))
      {
        return new ValidationResult(false, Resources.NumericRequired);
      }

      double db;

      var result =double.TryParse(val, System.Globalization.NumberStyles.Number, cultureInfo.NumberFormat, out db);
      if(!result)
      {
        //try to convert with culture NumberFormat
        try
        {
          var dblToConvert = System.Convert.ToDouble(val);
          result = true;
          db = dblToConvert;
        }
        catch
        {
          return new ValidationResult(false, Resources.NumericRequired);
        }
      }

      if(!result)
      {
        return new ValidationResult(false, Resources.NumericRequired);
      }
      //Success
      return ValidationResult.ValidResult;
    }
  }
}
