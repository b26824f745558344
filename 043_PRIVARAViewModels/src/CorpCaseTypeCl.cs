/*
 * Wraps one stored corporate case type record and exposes its id, label and default flag
 * read-only. LoadList refills a list with one wrapper per record from the case type store, and
 * Compare orders wrappers by label.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One corporate case sub type (Corp.CorpCaseType row).
    /// </summary>
    public class CorpCaseTypeCl : PhdBaseCl<CorpCaseTypeCl>, IComparer<CorpCaseTypeCl>
    {
        private readonly CorpCaseTypeStruc _workStruc;

        public CorpCaseTypeCl() { }

        public CorpCaseTypeCl(CorpCaseTypeStruc struc)
        {
            _workStruc = struc;
        }

        public int CorpCaseTypeId => _workStruc.CorpCaseTypeId;

        public string Label => _workStruc.Label;

        public bool IsDefault => _workStruc.IsDefault;

        /// <summary>
        /// Ordinal comparison does no case or culture folding, so "Zeta" sorts before "alpha". A
        /// null item or null label sorts before any label.
        /// </summary>
        public int Compare(CorpCaseTypeCl x, CorpCaseTypeCl y)
        {
            return string.Compare(x?.Label, y?.Label, StringComparison.Ordinal);
        }

        public override void LoadList(SortableObservableCollection<CorpCaseTypeCl> pList)
        {
            // Clearing first makes a reload replace the list rather than append to it.
            pList.Clear();
            foreach (CorpCaseTypeStruc struc in CorpCaseTypeClass.CorpCaseTypeClassInstance.getAll())
            {
                pList.Add(new CorpCaseTypeCl(struc));
            }
        }
    }
}
