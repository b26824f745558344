/*
 * Replaces every #dbName# placeholder in SQL text with RptDbName, or with PhdReports when
 * RptDbName is null or empty.
 */
using System;
using System.Data.SqlClient;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Rpt
{
public static class ReportDbNameCl
{
	public static string RptDbName;
	public const string DefaultName = "PhdReports";

	public static string replaceDbName(string sqlCode)
	{
		string retSql;

		if(RptDbName == null || RptDbName == string.Empty)
		{
			// For example, with no name set, "SELECT * FROM #dbName#.dbo.T" becomes "SELECT * FROM
			// PhdReports.dbo.T".
			retSql = sqlCode.Replace(OldDbNameReference, DefaultName);
		}
		else
		{
			retSql = sqlCode.Replace(OldDbNameReference, RptDbName);
		}

		return retSql;
	}

	private const string OldDbNameReference = "#dbName#";
}
}
