/*
 * Orders static variables by label ignoring case, so "alpha" comes before "Beta". If either item
 * is not a CorpStaticVariableCl, the result is -1.
 */
using System;
using System.Collections;

namespace PRIVARA.ViewModels
{
	using PhdSql.Tables.Corp;

	public class SortStaticVariableByLabel : IComparer
	{
		public int Compare(object x, object y)
		{
			if (!(x is CorpStaticVariableCl) || !(y is CorpStaticVariableCl))
			{
				return -1;
			}
			return (((CorpStaticVariableCl)x).Label.ToUpper().CompareTo(((CorpStaticVariableCl)y).Label.ToUpper()));
		}
	}
}
