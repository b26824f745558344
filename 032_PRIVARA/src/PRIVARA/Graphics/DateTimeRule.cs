/*
 * Validates bound input as a date and time, failing with the DateTimeRequired message when the
 * text is empty or will not parse.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace PRIVARA.Graphics
{
    using PRIVARA.Graphics.Properties;

  public class DateTimeRule : ValidationRule
  {

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      String s = Convert.ToString(value);

      //Make sure user typed in something
      if (String.IsNullOrEmpty(s))
      {
        return new ValidationResult(false, Resources.DateTimeRequired);
      }

      DateTime dt;
      // This TryParse overload uses the current thread culture, not the cultureInfo argument.
      if(!DateTime.TryParse(s, out dt))
      {
        return new ValidationResult(false, Resources.DateTimeRequired);
      }
      //Success
      return ValidationResult.ValidResult;
    }
  }
}
