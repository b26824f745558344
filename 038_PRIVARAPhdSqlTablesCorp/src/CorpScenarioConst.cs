/*
 * Four scenario label strings with a static position slot each; the labels are internal
 * compile-time constants, while the slots are shared mutable statics that start at 0.
 */
using System;

using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
	public static class CorpScenarioConst
	{
		internal const String CorpScenarioIdLbl = "CorpScenarioId";
		internal const String LabelLbl = "Label";
		internal const String AbbrLbl = "Abbr";
		internal const String DoNotDeleteLbl = "DoNotDelete";
		internal static int CorpScenarioIdPos;
		internal static int LabelPos;
		internal static int AbbrPos;
		internal static int DoNotDeletePos;
	}
}
