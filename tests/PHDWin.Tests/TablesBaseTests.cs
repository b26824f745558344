/*
 * Tests how phdBaseListCl raises events and keeps the rows it deletes, and how schemaChangedCl
 * answers lookups from canned schema-log rows. The list test registers handlers on the shared
 * PhdEventMgrCl.EventManager under the added, changed and deleted event names of the row type. It
 * then records which list operations reach those handlers.
 */
using System;
using System.Collections.Generic;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using Xunit;

namespace PHDWin.Tests
{
    public struct ListRuleRowStruc : IComparable<ListRuleRowStruc>
    {
        public int Id;
        public string Label;
        /// <summary>
        /// Order depends on Id only, and Label takes no part in comparisons.
        /// </summary>
        public int CompareTo(ListRuleRowStruc other) => Id.CompareTo(other.Id);
    }

    public class TablesBaseTests
    {
        [Fact]
        public void PhdBaseList_FiresItsEventsUnlessSwitchedOffAndKeepsWhatItDeletes()
        {
            var fired = new List<string>();
            var mgr = PhdEventMgrCl.EventManager;
            mgr.addEventListner("ListRuleRowListAdded", (Delegate)new EventHandler<PhdDbEventArgs<ListRuleRowStruc>>((s, e) =>
            {
                fired.Add("add " + e.DbData.Id);
                // The handler writes the altered row back to e.DbData. The later DeletedList
                // assertion shows the list kept this altered copy of row 1.
                var row = e.DbData; row.Label = "from handler"; e.DbData = row;
            }));
            mgr.addEventListner("ListRuleRowListChanged", (Delegate)new EventHandler<PhdDbEventArgs<ListRuleRowStruc>>((s, e) => fired.Add("change " + e.DbData.Id)));
            mgr.addEventListner("ListRuleRowListDeleted", (Delegate)new EventHandler<PhdDbEventArgs<ListRuleRowStruc>>((s, e) => fired.Add("delete " + e.DbData.Id)));

            var list = new phdBaseListCl<ListRuleRowStruc> { NoDuplicates = true };
            list.Add(new ListRuleRowStruc { Id = 1 });
            // AddFromRead raises no added event, and neither does Add once AddEventsOff is set. So
            // row 1 is the only add reported.
            list.AddFromRead(new ListRuleRowStruc { Id = 2 });
            list.AddEventsOff = true;
            list.Add(new ListRuleRowStruc { Id = 3 });
            list[1] = new ListRuleRowStruc { Id = 2, Label = "x" };
            list.ChangeEventsOff = true;
            // With ChangeEventsOff set, this second assignment is silent. RemoveAt still reports
            // the delete of row 1.
            list[1] = new ListRuleRowStruc { Id = 2, Label = "y" };
            list.RemoveAt(0);

            Assert.Equal(new[] { "add 1", "change 2", "delete 1" }, fired);
            Assert.Equal("from handler", list.DeletedList[0].Label);
            Assert.True(list.ListDirty);
            // With NoDuplicates set, adding a second row with Id 3 throws.
            Assert.Throws<Exception>(() => list.Add(new ListRuleRowStruc { Id = 3 }));

            // RemoveAll moves the remaining rows, Ids 2 and 3, after the already deleted row 1,
            // giving 1, 2, 3. fired keeps its 3 entries, so this call reaches no handler.
            list.RemoveAll();
            Assert.Empty(list);
            Assert.Equal(new[] { 1, 2, 3 }, list.DeletedList.ConvertAll(r => r.Id));
            Assert.Equal(3, fired.Count);
        }

        [Fact]
        public void SchemaChangedList_FindsLoggedTablesAndViewsWhateverTheLogOrder()
        {
            // corp.schemaChangeLog rows: objectFullName, scratchTable, EventLabel, in no set order.
            var ado = new TablesTests.RowsAdo(new[]
            {
                new object[] { "dbo.zScratch", true, "CREATE_TABLE" },
                new object[] { "dbo.zView", false, "CREATE_VIEW" },
                new object[] { "dbo.aUser", false, "CREATE_TABLE" },
                new object[] { "dbo.aView", false, "CREATE_VIEW" },
                new object[] { "dbo.bUser", false, "CREATE_TABLE" },
                new object[] { "dbo.bView", false, "CREATE_VIEW" },
            });
            // The canned rows reach schemaChangedCl as an IPhdAdo through the proxy. Tables and
            // views are interleaved to show the lookups do not depend on log order.
            var changed = new schemaChangedCl((PRIVARA.PhdSql.Framework.Dal.IPhdAdo)ado.GetTransparentProxy());
            changed.loadChangedList("");

            // Logged tables are excluded from the transfer whether they are scratch tables or not.
            // An unlogged table such as dbo.Cases is included, and a logged view is found.
            Assert.False(changed.includetableTransOut("dbo.zScratch", true));
            Assert.False(changed.includetableTransOut("dbo.aUser", false));
            Assert.True(changed.includetableTransOut("dbo.Cases", false));
            Assert.True(changed.findViewObject("dbo.zView"));
        }
    }
}
