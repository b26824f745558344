/*
 * Holds a database object's schema, name and type as plain settable properties, with no logic of
 * its own.
 */
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;

namespace PRIVARA.PhdSql.SmoAccess
{
    public class PhdSmoObjects
    {

        public string schemaName { get; set; }
        public string ObjectName { get; set; }
        public string ObjectType { get; set; }
        public PhdSmoObjects()
        { }
    }
}
