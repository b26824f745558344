/*
 * Orders DeckSetStruc values by Label alone, ignoring case, so CorpDeckSet can sort and
 * binary-search its list by label.
 */
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Compares deck sets by label.
    /// </summary>
    public class deckSetByLabel : IComparer<DeckSetStruc>
    {
        public int Compare(DeckSetStruc ls, DeckSetStruc rs)
        {
            return string.Compare(ls.Label, rs.Label, true);
        }
    }
}
