using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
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

            Assert.ThrowsAny<Exception>(() => bitmaps.getByPk(new CorpBitmapsStruc { CorpBitMapId = 3 }, new CorpBitmapsStruc { CorpBitMapId = 9 }));

            var cmd = (SqlCommand)bitmaps.PhdAdoClass.Command;
            var sql = (string)typeof(phdSqlBaseTable<CorpBitmapsStruc>).GetProperty("SqlStr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bitmaps);
            Assert.StartsWith("select CorpBitMapId, Label", sql);
            Assert.EndsWith("from Corp.Bitmaps where ( (CorpBitMapId >=  @startCorpBitMapId) and (CorpBitMapId <=  @endCorpBitMapId) ) order by Label", sql);
            Assert.Equal(3, cmd.Parameters["startCorpBitMapId"].Value);
            Assert.Equal(9, cmd.Parameters["endCorpBitMapId"].Value);
        }

        [Fact]
        public void CorpProduct_SortsByIdAloneButEqualsComparesItsFields()
        {
            var oil = new CorpProductStruc { CorpProductId = 3, Label = "Oil" };
            var gas = new CorpProductStruc { CorpProductId = 3, Label = "Gas" };

            Assert.Equal(0, oil.CompareTo(gas));
            Assert.False(oil.Equals(gas));
            Assert.True(oil.Equals(new CorpProductStruc { CorpProductId = 3, Label = "Oil" }));
        }

        [Fact]
        public void RsvCategory_InsertedAndEditedBeforeTheSave_IsStillInserted()
        {
            var added = (CorpRsvCategoryCl)new CorpRsvCategoryStruc { RsvCategoryId = -1, Label = string.Empty, Abbr = string.Empty, RsvCatSortNumber = 4, Status = RecordStatus.Insert };

            added.Label = "Probable";

            Assert.Equal(RecordStatus.Insert, added.Dirty);
            added.Dirty = RecordStatus.Clean;
            added.Abbr = "PB";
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
            list[0] = saved;

            replaced.Label = "Old";
            saved.Label = "New";

            Assert.DoesNotContain(replaced, edited);
            Assert.Contains(saved, edited);
        }
    }
}
