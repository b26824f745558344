/*
 * A serializable set of plain properties that holds one link date's settings: its date and link
 * types, hard date, mask, text, current-case flags, offset, product, segment and cumulative value.
 * It has no logic of its own.
 */
using System;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels
{
    [Serializable]
    public class CorpLinkDateClSerializable
    {
        public LinkDateType LinkDateType { get; set; }
        public Link_DatesEnum LinkType { get; set; }
        public string DateTimeMask { get; set; }
        public DateTime HardDate { get; set; }
        public string LinkText { get; set; }
        public bool CaseDefaultsToCurrentCase { get; set; }
        public bool DisallowCurrentCaseDrop { get; set; }
        public int Offset { get; set; }
        public int ProductId { get; set; }
        public int LinkSegment { get; set; }
        public double CumVal { get; set; }
    }
}
