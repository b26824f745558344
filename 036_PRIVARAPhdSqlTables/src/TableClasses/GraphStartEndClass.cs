/*
 * Pairs a graph id with its start and end settings, held as a GraphStartEndStruc.
 */
using System.Data.SqlClient;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using Common = PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.TableClasses
{
    internal class GraphStartEndClass
    {
        public int GraphId { get; set; }
        public GraphStartEndStruc GraphStartEndStrucObj { get; set; }
    }
}
