#region using

using PRIVARA.Constants;
using PRIVARA.Core.Extensions;


#endregion

namespace PRIVARA.Controls.Windows.Handlers
{
  public static class AddControlHandler
  {
    /// <summary>
    /// Convert an object to double.
    /// </summary>
    /// <param name="value">Object to convert.</param>
    /// <returns>double value.</returns>
    public static double ToDoubleSafe(this object value)
    {
      // Double and int values pass straight through, anything else is parsed from its text, and
      // text that does not parse gives 0.
      if (value is double)
        return (double)value;
      if (value is int)
        return (int)value;
      double resultValue;
      if (double.TryParse(value.ToString(), out resultValue))
        return resultValue;
      return default(double);
    }
  }
}
