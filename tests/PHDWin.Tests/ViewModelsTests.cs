using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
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

        private static CorpScenarioQualifierLinkCl QualifierLink(int scenario, int type, int sequence) =>
            new CorpScenarioQualifierLinkCl(new CorpScenarioQualifierLinkStruc { CorpScenarioId = scenario, CorpQualifierTypeId = type, QualifierSequence = sequence });

        [Fact]
        public void QualifierTypeSortComparer_OrdersByScenarioThenTypeThenHighestSequenceFirst()
        {
            var links = new List<CorpScenarioQualifierLinkCl>
            {
                QualifierLink(2, 1, 1), QualifierLink(1, 2, 1), QualifierLink(1, 1, 1), QualifierLink(1, 1, 3), null,
            };

            links.Sort(new CorpQualifierTypeSortComparer());

            Assert.Null(links[0]);
            Assert.Equal(new[] { (1, 1, 3), (1, 1, 1), (1, 2, 1), (2, 1, 1) },
                links.Skip(1).Select(l => (l.CorpScenarioId, l.CorpQualifierTypeId, l.QualifierSequence)));
        }

        [Fact]
        public void CopyLinkDate_KeepsTheCurrentCaseDropRestriction()
        {
            var ownershipLink = new CorpLinkDateCl { DisallowCurrentCaseDrop = true };

            Assert.True(CorpLinkDateCl.CopyLinkDate(ownershipLink).DisallowCurrentCaseDrop);
        }

        [Fact]
        public void SortableObservableCollection_InsertedRowReportsItsLaterEditsToTheListsPropertyHandler()
        {
            // As a case list (CaseInvestmentViewModel(CurrentCaseCl.ListChanged)) attaches the case's handler.
            var changed = new List<string>();
            var rows = new SortableObservableCollection<CorpLinkDateCl>();
            rows.AddPropertyHandler((sender, e) => changed.Add(e.PropertyName));
            var inserted = new CorpLinkDateCl();
            rows.Insert(0, inserted);

            inserted.DisallowCurrentCaseDrop = true;

            Assert.Contains("DisallowCurrentCaseDrop", changed);
        }

        [Fact]
        public void NewEcl_CurrentCaseHandlerTypeJoinsTheGraphsHandlerAndTakesTheEnginesStatus()
        {
            // CurrentCaseCl can't be built under Mono: its _onNewEcl delegate type is read, as its Instance getter registers it.
            var caseType = typeof(CurrentCaseCl).GetField("_onNewEcl", BindingFlags.NonPublic | BindingFlags.Instance).FieldType;
            var reached = new List<string>();
            Func<object, EventArgs, bool> caseHandler = (s, e) => { reached.Add("case"); return true; };
            Func<object, PhdEventArgs<EcoStatusStruct>, bool> graphHandler = (s, e) => { reached.Add("graph " + ((EcoStatusStruct)e.Data).IROR); return true; };
            using (var lcl = new localEventCl())
            {
                lcl.addEventItem("NewECL", Delegate.CreateDelegate(caseType, caseHandler.Target, caseHandler.Method));
                lcl.addEventItem("NewECL", graphHandler);
                PhdEventMgrCl.EventManager.Fire("NewECL", this, new PhdEventArgs<EcoStatusStruct>("From EcoEngine", new EcoStatusStruct { IROR = 12 }));
            }
            Assert.Equal(new[] { "case", "graph 12" }, reached);
        }
    }
}
