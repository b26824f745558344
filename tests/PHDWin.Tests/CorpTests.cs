using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.Runtime.Serialization;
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

        // A currency row's constructor asks WPF whether it runs in the designer, which Mono lacks.
        private static CorpCurrencyCl Currency(string label)
        {
            var row = (CorpCurrencyCl)FormatterServices.GetUninitializedObject(typeof(CorpCurrencyCl));
            GC.SuppressFinalize(row);
            row.IsNotifying = true;
            typeof(CorpCurrencyCl).GetField("_workStruc", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(row, new CorpCurrencyStruc { CorpCurrencyId = 4, Label = label });
            return row;
        }

        [Fact]
        public void CurrencyEdit_IsAChangeAndTheSavedRowThatReplacesItTakesOverItsHandler()
        {
            var edits = new List<string>();
            var list = new SortableObservableCollection<CorpCurrencyCl>();
            // As CorpCurrencyViewModel.Load hooks its save handler.
            list.AddHandler((s, e) => { if (e.PropertyName != "Dirty") edits.Add(e.PropertyName); });
            var euro = Currency("Euro");
            list.Add(euro);

            euro.Label = "Euros";
            Assert.Equal(RecordStatus.Change, euro.Dirty);

            // As CorpCurrencyViewModel.Save puts the row setById returns in place of the edited one.
            list[0] = Currency("Euros");
            euro.Prefix = "K";
            list[0].Symbol = "E";

            Assert.Equal(new[] { "Label", "Symbol" }, edits);
        }
    }
}
