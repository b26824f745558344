/*
 * Checks Corp table classes and view-model rows. DALs are created against a TCP address on port 1.
 * A call that reaches the server is expected to throw, and the SQL and command it built are then
 * read back. Other tests load rows straight into WorkList, or swap in an IPhdAdo proxy (IudAdo)
 * that counts the rows each insert, update or delete call sends, and put the real DAL back in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels;
using Xunit;

namespace PHDWin.Tests
{
    public class CorpTests
    {
        [Fact]
        public void GetByPk_OfARangeOfIds_SelectsBetweenBothBoundsWithParameters()
        {
            phdSqlDalCl.CreatePhdSqlDal("corp-tests", new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var bitmaps = CorpBitmapsClass.CorpBitmapsClassNewInstance("corp-tests");

            // The read is expected to throw once it tries the server; by then the command text and
            // parameters are built.
            Assert.ThrowsAny<Exception>(() => bitmaps.getByPk(new CorpBitmapsStruc { CorpBitMapId = 3 }, new CorpBitmapsStruc { CorpBitMapId = 9 }));

            var cmd = (SqlCommand)bitmaps.PhdAdoClass.Command;
            // SqlStr is non-public, so it is read by reflection from the generic base table type.
            var sql = (string)typeof(phdSqlBaseTable<CorpBitmapsStruc>).GetProperty("SqlStr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bitmaps);
            Assert.StartsWith("select CorpBitMapId, Label", sql);
            // Both bounds are inclusive, and each has its own parameter, prefixed with start or
            // end.
            Assert.EndsWith("from Corp.Bitmaps where ( (CorpBitMapId >=  @startCorpBitMapId) and (CorpBitMapId <=  @endCorpBitMapId) ) order by Label", sql);
            Assert.Equal(3, cmd.Parameters["startCorpBitMapId"].Value);
            Assert.Equal(9, cmd.Parameters["endCorpBitMapId"].Value);
        }

        [Fact]
        public void InvestmentCatGetByLabel_NotInTheList_SelectsTheStoredUnderscoredLabel()
        {
            // The class's singleton is built on first use and needs a default DAL; no connection is opened.
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            phdSqlDalCl.CreatePhdSqlDal("corp-tests", new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var cats = CorpInvestmentCatClass.CorpInvestmentCatClassNewInstance("corp-tests");

            Assert.ThrowsAny<Exception>(() => cats.getByLabel("Drilling Costs"));

            var cmd = (SqlCommand)cats.PhdAdoClass.Command;
            Assert.StartsWith("select ic.InvestmentCatId, ic.Label,", cmd.CommandText);
            Assert.EndsWith("and ic.Label = @inLabel;", cmd.CommandText);
            // The space in "Drilling Costs" is sent as an underscore.
            Assert.Equal("Drilling_Costs", cmd.Parameters["inLabel"].Value);
        }

        [Fact]
        public void CorpProduct_SortsByIdAloneButEqualsComparesItsFields()
        {
            var oil = new CorpProductStruc { CorpProductId = 3, Label = "Oil" };
            var gas = new CorpProductStruc { CorpProductId = 3, Label = "Gas" };

            // CompareTo looks only at the id, so two products with id 3 sort as equal while Equals
            // still tells them apart by label.
            Assert.Equal(0, oil.CompareTo(gas));
            Assert.False(oil.Equals(gas));
            Assert.True(oil.Equals(new CorpProductStruc { CorpProductId = 3, Label = "Oil" }));
        }

        [Fact]
        public void UnitByBaseAndScale_IsTheUnitOfThatBaseAndScale()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            phdSqlDalCl.CreatePhdSqlDal("corp-tests", new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var units = CorpUnitClass.CorpUnitClassNewInstance("corp-tests");
            // AddFromRead loads rows as if they had been read, so no query runs.
            units.WorkList.AddFromRead(new CorpUnitStruc { CorpUnitId = 1, Label = "Mcf", CorpBaseUnitId = 2, Scale = 1000 });
            units.WorkList.AddFromRead(new CorpUnitStruc { CorpUnitId = 2, Label = "bbl", CorpBaseUnitId = 1, Scale = 1 });
            units.WorkList.AddFromRead(new CorpUnitStruc { CorpUnitId = 3, Label = "cf", CorpBaseUnitId = 2, Scale = 1 });

            // Only id 1 has both base 2 and scale 1000. Id 3 shares the base but has scale 1, and
            // id 2 shares neither.
            var found = units.getByBaseAndScale(new CorpUnitStruc { CorpBaseUnitId = 2, Scale = 1000 });

            Assert.Equal("Mcf", Assert.Single(found).Label);
        }

        [Fact]
        public void RsvCategory_InsertedAndEditedBeforeTheSave_IsStillInserted()
        {
            var added = (CorpRsvCategoryCl)new CorpRsvCategoryStruc { RsvCategoryId = -1, Label = string.Empty, Abbr = string.Empty, RsvCatSortNumber = 4, Status = RecordStatus.Insert };

            added.Label = "Probable";

            // An edit keeps an Insert row marked Insert, so the row is still inserted rather than
            // updated.
            Assert.Equal(RecordStatus.Insert, added.Dirty);
            added.Dirty = RecordStatus.Clean;
            added.Abbr = "PB";
            // Once the row is Clean, an edit marks it Change.
            Assert.Equal(RecordStatus.Change, added.Dirty);
        }

        [Fact]
        public void ListRow_ReplacedBySavedRow_HandsTheListsHandlerOn()
        {
            var edited = new List<object>();
            var list = new SortableObservableCollection<CorpRsvCategoryCl>();
            // As CorpCurrencyViewModel.Load hooks its save handler, and Save puts the row setById returns in place of the edited one.
            list.AddHandler((s, e) => edited.Add(s));
            var replaced = (CorpRsvCategoryCl)new CorpRsvCategoryStruc { RsvCategoryId = 4, Label = "Proved", Abbr = "P" };
            list.Add(replaced);
            var saved = (CorpRsvCategoryCl)new CorpRsvCategoryStruc { RsvCategoryId = 4, Label = "Proved", Abbr = "P" };
            // Putting a row in place through the indexer is expected to move the list's handler
            // from the old row to the new one.
            list[0] = saved;

            replaced.Label = "Old";
            saved.Label = "New";

            Assert.DoesNotContain(replaced, edited);
            Assert.Contains(saved, edited);
        }

        // An ado stand-in that keeps the work table it is given and notes how many rows each IUD
        // call sends; its connection counts as open, so nothing is opened.
        internal class IudAdo : RealProxy
        {
            /// <summary>
            /// Holds the work table's row count at each call whose name starts with IUD_Table.
            /// </summary>
            public readonly List<int> SentRows = new List<int>();
            private DataTable _table;

            public IudAdo() : base(typeof(IPhdAdo)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var returns = ((MethodInfo)call.MethodBase).ReturnType;
                // Every call gets a default result first. get_State reports Open, the work table
                // passed in is kept and handed back, and ExecuteNonQueryOut gives 7 as the new id
                // when an int is asked for.
                object result = returns.IsValueType && returns != typeof(void) ? Activator.CreateInstance(returns) : null;
                if (call.MethodName == "get_State") result = ConnectionState.Open;
                else if (call.MethodName == "set_WorkTable") _table = (DataTable)call.InArgs[0];
                else if (call.MethodName == "get_WorkTable") result = _table;
                else if (call.MethodName.StartsWith("IUD_Table")) SentRows.Add(_table.Rows.Count);
                else if (call.MethodName == "get_Command") result = new SqlCommand();
                else if (call.MethodName == "ExecuteNonQueryOut" && returns == typeof(int)) result = 7;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void IdCodes_SavedTwice_SendAnAddedRowOnce()
        {
            phdSqlDalCl.CreatePhdSqlDal(new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            phdSqlDalCl.CreatePhdSqlDal("corp-tests", new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var idCodes = CorpIdCodesClass.CorpIdCodesClassNewInstance("corp-tests");
            var dal = idCodes.PhdAdoClass;
            var ado = new IudAdo();
            // The original DAL is kept so the finally block can put it back even if setAll throws.
            idCodes.PhdAdoClass = (IPhdAdo)ado.GetTransparentProxy();
            var added = new CorpIdCodesStruc();
            added.Clear();
            added.Label = "Area";
            added.Status = RecordStatus.Insert;
            idCodes.WorkList.AddFromRead(added);

            // CorpIdCodesCl.Save calls setAll once for each edited row.
            try
            {
                idCodes.setAll();
                idCodes.setAll();
            }
            finally
            {
                idCodes.PhdAdoClass = dal;
            }

            // The first save sends the one added row and the second sends none, so an inserted row
            // is not sent a second time.
            Assert.Equal(new[] { 1, 0 }, ado.SentRows);
        }

        [Fact]
        public void Bitmap_MarkedInsert_IsSavedWithItsNewId()
        {
            // GraphImageHelper.SetMemoryStream marks a new picture Insert and saves it with setById.
            phdSqlDalCl.CreatePhdSqlDal("corp-tests", new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var bitmaps = CorpBitmapsClass.CorpBitmapsClassNewInstance("corp-tests");
            var dal = bitmaps.PhdAdoClass;
            bitmaps.PhdAdoClass = (IPhdAdo)new IudAdo().GetTransparentProxy();
            CorpBitmapsStruc saved;
            try
            {
                // The row is marked Insert, so setById inserts it and takes its id from
                // ExecuteNonQueryOut.
                saved = bitmaps.setById(new CorpBitmapsStruc { Label = "Logo", Image = new byte[] { 1 }, NumberBytes = 1, Status = RecordStatus.Insert });
            }
            finally
            {
                bitmaps.PhdAdoClass = dal;
            }

            // 7 is the value IudAdo returns for ExecuteNonQueryOut.
            Assert.Equal(7, saved.CorpBitMapId);
        }

        [Fact]
        public void ReportScenarioRow_BuiltFromAReadScenario_HoldsThatScenario()
        {
            // SelectScenarioCl's conversion checks the scenario against null with ==, as LoadList
            // does for each scenario read for the report's scenario list.
            var read = new ScenarioStruc { CorpScenarioId = 5, Label = "Base", Abbr = "B", settings = new ScenarioSettingsStruc() };

            // The explicit conversion builds the row; the expected Id comes from CorpScenarioId,
            // and Model is the very object that was read.
            var row = (PRIVARA.ViewModels.ViewModels.Reports.SelectScenarioCl)read;

            Assert.Equal(5, row.Id);
            Assert.Same(read, row.Model);
        }
    }
}
