/*
 * Saves a sort or filter item as an add, modify, delete or rename.
 */
namespace PRIVARA.PhdSql.CaseList {
  internal interface ISaveSortFilter<t> {
    void Save(t struc, SortFilterOperation operation);
    void Save(t sortOrder, string newGroupLabel, string newLabel, SortFilterOperation operation);
  }
}
