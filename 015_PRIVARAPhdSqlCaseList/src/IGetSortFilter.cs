/*
 * Reads sort or filter items: all of them, or one matching a given item.
 */
using System.Collections.Generic;

namespace PRIVARA.PhdSql.CaseList {
  internal interface IGetSortFilter<t> {
    IEnumerable<t> GetAll();
    t Get(t itemToFind);
  }
}
