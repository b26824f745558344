/*
 * Orders ModelDeckTypesStruc items by ModelDeckLabel, ignoring case, for sorts that take an
 * IComparer.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public class ModelDeckLblSort: IComparer<ModelDeckTypesStruc>
    {
        public int Compare(ModelDeckTypesStruc ls, ModelDeckTypesStruc rs)
        {
            // A null label sorts before any non-null label.
            return String.Compare(ls.ModelDeckLabel, rs.ModelDeckLabel, true);
        }

    }
}
