using System;
using System.Collections;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels;
using Xunit;

namespace PHDWin.Tests
{
    public class ViewModelsTests
    {
        private static CorpLinkDateCl Link(Link_DatesEnum type, int year) =>
            new CorpLinkDateCl(new CorpLinkDateStruc { LinkType = type, LinkDate = new DateTime(year, 1, 1) });

        [Fact]
        public void LinkDateSmartComparer_PutsNullThenCaseStartThenHardDatesInDateOrder()
        {
            var late = Link(Link_DatesEnum.Link_Hard, 2020);
            var early = Link(Link_DatesEnum.Link_Hard, 2010);
            var start = Link(Link_DatesEnum.Link_Start, 2030);
            var list = new ArrayList { late, null, start, early };

            list.Sort(new CorpLinkDateSmartComparer());

            Assert.Equal(new object[] { null, start, early, late }, list.ToArray());
            Assert.Equal(0, new CorpLinkDateSmartComparer().Compare(start, Link(Link_DatesEnum.Link_Start, 1999)));
        }
    }
}
