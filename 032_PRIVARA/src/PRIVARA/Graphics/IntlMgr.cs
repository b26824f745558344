using System.Globalization;

namespace PRIVARA.Graphics
	{
	public static class IntlMgr {

		private static DateTimeFormatInfo dtfi	= new DateTimeFormatInfo();

		/// <summary>ShortMonth</summary>
		/// <param name="i">Month number as returned from the "DateTime" function</param>
		/// <returns>Three letter month name</returns>
		static public string ShortMonth(
									int				i
									)
			{
			// Month 0 is treated as December, so 0 gives the same name as 12.
			if(i==0) i=12;
			// Anything outside 1 to 12 returns "???" instead of throwing.
			if (i >= 1 && i <= 12)   return dtfi.GetAbbreviatedMonthName(i);
			else					 return "???";
			}//ShortMonth
		}//IntlMgr

	}//Namespace
