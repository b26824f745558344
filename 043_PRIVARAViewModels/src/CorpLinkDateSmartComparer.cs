/*
 * An untyped comparer that orders link dates for sorting. Missing entries come first, then start
 * links, then hard links by their date, then every other link by its text. For example, a start
 * link, a later hard date, an earlier hard date and an offset link sort as start, earlier hard,
 * later hard, offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.ViewModels
{
    public class CorpLinkDateSmartComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var linkDateX = x as CorpLinkDateCl;
            var linkDateY = y as CorpLinkDateCl;

            // The `as` casts make any argument that is not a CorpLinkDateCl count as null, so such
            // objects sort ahead of real link dates.
            if (linkDateX == null || linkDateY == null)
            {
                if (linkDateX == null && linkDateY == null)
                {
                    return 0;
                }    
                
                return linkDateX == null
                    ? -1
                    : 1;
            }

            if (linkDateX.LinkType == Link_DatesEnum.Link_Start && linkDateY.LinkType == Link_DatesEnum.Link_Start)
            {
                return 0;
            }

            if (linkDateX.LinkType == Link_DatesEnum.Link_Start
                && linkDateY.LinkType != Link_DatesEnum.Link_Start)
            {
                return -1;
            }

            if (linkDateX.LinkType != Link_DatesEnum.Link_Start
                && linkDateY.LinkType == Link_DatesEnum.Link_Start)
            {
                return 1;
            }

            // This is reached only when neither side is a start link, so two hard links are
            // ordered by their fixed dates.
            if (linkDateX.LinkType == Link_DatesEnum.Link_Hard
                && linkDateY.LinkType == Link_DatesEnum.Link_Hard)
            {
                return linkDateX.HardDate.CompareTo(linkDateY.HardDate);
            }

            if (linkDateX.LinkType == Link_DatesEnum.Link_Hard
                && linkDateY.LinkType != Link_DatesEnum.Link_Hard)
            {
                return -1;
            }

            if (linkDateX.LinkType != Link_DatesEnum.Link_Hard
                && linkDateY.LinkType == Link_DatesEnum.Link_Hard)
            {
                return 1;
            }


            // Neither side is a start or hard link here, so their order comes from a
            // case-insensitive compare of their ToString text.
            return string.Compare(linkDateX.ToString(), linkDateY.ToString(), StringComparison.OrdinalIgnoreCase);

        }
    }
}
