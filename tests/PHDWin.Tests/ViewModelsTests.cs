using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Flyout;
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

        [Fact]
        public void SortFieldReduce_KeepsEveryFieldUpToTheLimitWhenThereIsNoCaseNameField()
        {
            // As GroupEconomicsViewModel reduces the case list's sort order to three fields.
            var fields = new SortFieldViewModelCollection
            {
                new SortFieldViewModel { ColumnLabel = "Field", Sequence = 1 },
                new SortFieldViewModel { ColumnLabel = "Operator", Sequence = 2 },
                new SortFieldViewModel { ColumnLabel = "Reservoir", Sequence = 3 },
            };

            Assert.Equal(new[] { "Field", "Operator", "Reservoir" }, fields.Reduce(3).Select(f => f.ColumnLabel));
        }

        [Fact]
        public void ProductionDateValidator_HourStepPastMidnightMovesToTheNextDayAtMidnight()
        {
            // Daily editor stepping by the hour, as the grid editor validates a clashing 23:00 reading.
            var validator = new ProductionDateValidator(PRIVARA.GlobalEditor.GridOptions.DailyData, null)
            {
                AlsoIncrementDecrementTime = true,
                Date = new DateTime(2024, 1, 1),
                Time = new TimeSpan(23, 0, 0)
            };

            validator.IncrementDate();

            Assert.Equal(new DateTime(2024, 1, 2), validator.Date);
            Assert.Equal(TimeSpan.Zero, validator.Time);
        }

        [Fact]
        public void DataRowSearch_WholeWordSearchFindsACaseNameHoldingAPlusSign()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            var row = table.Rows.Add("Smith A+B 1");
            var search = new DataRowSearchViewModel<CaseDataRowViewModel>(null, null)
            {
                Data = new ObservableCollection<CaseDataRowViewModel> { new CaseDataRowViewModel(row, "Name", "Class", "CaseId", "Filtered") },
                Enabled = true
            };
            search.SelectedSearchColumn = new KeyValuePair<int, string>(1, "Name");
            search.MatchWholeWord = true;

            search.SearchString = "A+B";

            Assert.Equal(1, search.ResultCount);
        }
    }
}
