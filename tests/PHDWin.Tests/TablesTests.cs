using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using PRIVARA.PhdSql.Tables.CurrentCase;
using Xunit;

namespace PHDWin.Tests
{
    public class TablesTests
    {
        private static readonly DateTime Jan1 = new DateTime(2020, 1, 1), Jan31 = new DateTime(2020, 1, 31), Mar1 = new DateTime(2020, 3, 1);

        // The grid's columns and dates are read by stored procedures; here the empty grid they build
        // (Date, Oil, RecordStatus, OilStatus, OrigDate) is set on the internal members by reflection.
        private static ProductionTables Grid()
        {
            var grid = new ProductionTables();
            var table = new DataTable("DailyHistory");
            table.Columns.Add("Date", typeof(DateTime));
            table.PrimaryKey = new[] { table.Columns[0] };
            table.Columns.Add("Oil", typeof(double));
            table.Columns.Add(new DataColumn("RecordStatus", typeof(int)) { DefaultValue = 0 });
            table.Columns.Add(new DataColumn("OilStatus", typeof(int)) { DefaultValue = 0 });
            table.Columns.Add("OrigDate", typeof(DateTime));
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(ProductionTables).GetField("productionTable", hidden).SetValue(grid, table);
            typeof(ProductionTables).GetField("historyDates", hidden).SetValue(grid, new List<ProductionDates>());
            typeof(ProductionTables).GetField("recordStatusIndex", hidden).SetValue(grid, 2);
            var oil = new ProductionColumns { ColumnLabel = "Oil" };
            typeof(ProductionColumns).GetProperty("ColumnIndex").SetValue(oil, 1);
            typeof(ProductionColumns).GetProperty("StatusIndex").SetValue(oil, 3);
            grid.DisplayList = new List<ProductionColumns> { new ProductionColumns { ColumnLabel = "Date" }, oil };
            return grid;
        }

        [Fact]
        public void NewRow_AddsEachDateOnceAsAnInsertInDateOrder()
        {
            var grid = Grid();
            var row = grid.NewRow(Mar1);
            grid.NewRow(Jan1);
            grid.NewRow(Jan31);

            Assert.Null(grid.NewRow(Jan31));
            Assert.Equal(new[] { Jan1, Jan31, Mar1 }, row.Table.Rows.Cast<DataRow>().Select(r => r.Field<DateTime>("Date")));
            Assert.Equal(Mar1, row.Field<DateTime>("OrigDate"));
            Assert.Equal(1, row.Field<int>("RecordStatus"));
        }

        [Fact]
        public void FindNearestDate_FindsTheDateOrTheRowOfTheClosestDateWithTiesGoingEarlier()
        {
            var grid = Grid();
            foreach (var d in new[] { Jan1, Jan31, Mar1 }) grid.NewRow(d);
            int Nearest(DateTime d, bool found) { Assert.Equal(found, grid.FindNearestDate(d, out int ndx)); return ndx; }

            Assert.Equal(1, Nearest(Jan31, true));
            Assert.Equal(1, Nearest(new DateTime(2020, 2, 10), false));
            Assert.Equal(2, Nearest(new DateTime(2020, 2, 20), false));
            Assert.Equal(0, Nearest(new DateTime(2020, 1, 16), false));
            Assert.Equal(0, Nearest(new DateTime(2019, 6, 1), false));
            Assert.Equal(3, Nearest(new DateTime(2021, 6, 1), false));
        }

        [Fact]
        public void SetProductValue_MarksAnEmptyCellInsertedAndAFilledOneUpdatedUnlessStillAnInsert()
        {
            var grid = Grid();
            var row = grid.NewRow(Jan1);
            row.Table.AcceptChanges();

            grid.SetProductValue(0, "Oil", 5.0);
            Assert.Equal(1, row.Field<int>("OilStatus"));
            grid.SetProductValue(0, "Oil", 6.0);
            Assert.Equal(1, row.Field<int>("OilStatus"));

            row.SetField("OilStatus", 0);
            grid.SetProductValue(0, "Oil", 7.0);
            Assert.Equal(2, row.Field<int>("OilStatus"));
            Assert.Equal(7.0, row.Field<double>("Oil"));
            grid.SetProductValue(0, "Oil", 8.0, isForecastCell: true);
            Assert.Equal(1, row.Field<int>("OilStatus"));
            grid.deleteProduct(0, "Oil");
            Assert.Equal(3, row.Field<int>("OilStatus"));
        }
    }
}
