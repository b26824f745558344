/*
 * Converts any object to int or double through its ToString text, and yields -1 when the value is
 * null or the text does not parse.
 */
namespace PRIVARA.ViewModels.IncRec
{
    public static class IncRecHelper
    {
        public static int GetInt(object value)
        {
            if (value == null) return -1;
            return int.TryParse(value.ToString(), out int n) ? n : -1;
        }

        public static double GetDouble(object value)
        {
            if (value == null) return -1;
            return double.TryParse(value.ToString(), out double n) ? n : -1;
        }
    }
}
