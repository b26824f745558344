/*
 * Holds nine link-date label strings with one static position slot each. The labels are internal
 * compile-time constants. The Pos fields are mutable statics that start at 0 and hold one value
 * for the whole process, so any code that stores positions here changes them for every reader.
 */
using System;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
	public static class CorpLinkDateConst
	{
		internal const String LinkDateIdLbl = "LinkDateId";
		internal const String CaseCaseIdLbl = "CaseCaseId";
		internal const String LinkDateLbl = "LinkDate";
		internal const String LinkTypeLbl = "LinkType";
		internal const String OffsetLbl = "Offset";
		internal const String ProductIdLbl = "ProductId";
		internal const String LinkSegmentLbl = "LinkSegment";
		internal const String CumValLbl = "CumVal";
		internal const String typeOfLbl = "typeOf";
		internal static int LinkDateIdPos;
		internal static int CaseCaseIdPos;
		internal static int LinkDatePos;
		internal static int LinkTypePos;
		internal static int OffsetPos;
		internal static int ProductIdPos;
		internal static int LinkSegmentPos;
		internal static int CumValPos;
		internal static int typeOfPos;
	}
}
