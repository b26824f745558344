/*
 * Declares a callback type taking case rows, a scenario id and a record status action.
 */
using System.Data;
using EcoIface;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.CaseList.ReportGroups
{
    public delegate void addToCache(DataRow[] rows, int scenId, RecordStatus action);
}
