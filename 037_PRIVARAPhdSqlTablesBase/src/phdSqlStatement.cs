/*
 * Holds a table id, a type name and SQL text as three string properties.
 */
using System;

namespace PRIVARA.PhdSql.Tables.Base
{

    internal struct phdSqlStatement
    {
        public String TableId { get; set; }
        public String TypeOf { get; set; }
        public String SqlCode { get; set; }
    }

}
